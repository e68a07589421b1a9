/*
 * Mixer interactivity enums for control properties, event kinds, participant and interactivity
 * states and logging, plus internal per-control input state and property metadata.
 */
namespace Microsoft.Mixer
{
	public enum InteractiveControlProperty
	{
		Text,
		BackgroundColor,
		BackgroundImage,
		TextColor,
		TextSize,
		BorderColor,
		FocusColor,
		AccentColor
	}

	public enum InteractiveEventType
	{
		Unknown,
		Error,
		InteractivityStateChanged,
		ParticipantStateChanged,
		Button,
		Joystick,
		MouseButton,
		Coordinates,
		TextInput
	}

	public enum InteractiveParticipantState
	{
		Joined,
		InputDisabled,
		Left
	}

	public enum InteractivityState
	{
		/// <summary>
		/// NotInitialized is 0, the value a default state holds.
		/// </summary>
		NotInitialized,
		Initializing,
		ShortCodeRequired,
		Initialized,
		InteractivityDisabled,
		InteractivityPending,
		InteractivityEnabled
	}

	public enum LoggingLevel
	{
		None,
		Minimal,
		Verbose
	}

	/// <summary>
	/// Tracks down, pressed and up flags per button, with a separate count state.
	/// </summary>
	internal struct _InternalButtonState
	{
		internal bool IsDown;
		internal bool IsPressed;
		internal bool IsUp;
		internal _InternalButtonCountState ButtonCountState;
	}

	/// <summary>
	/// Holds one value slot per primitive kind next to a type tag taken from the enum below.
	/// </summary>
	internal struct _InternalControlPropertyMetaData
	{
		public object objectValue;
		public bool boolValue;
		public double numberValue;
		public string stringValue;
		public _KnownControlPropertyPrimitiveTypes type;
	}

	internal struct _InternalJoystickState
	{
		internal double X;
		internal double Y;
		internal int countOfUniqueJoystickInputs;
	}

	/// <summary>
	/// Adds a Next copy of each flag beside the current down, pressed and up flags.
	/// </summary>
	internal struct _InternalMouseButtonState
	{
		internal bool IsDown;
		internal bool IsPressed;
		internal bool IsUp;
		internal bool NextIsDown;
		internal bool NextIsPressed;
		internal bool NextIsUp;
	}

	internal enum _KnownControlPropertyPrimitiveTypes
	{
		Unknown,
		Boolean,
		Number,
		String
	}
}
