// Stand-in for the Mixer interactivity plug-in (Microsoft.Mixer): not the real plug-in; just what the game code calls.
namespace Microsoft.Mixer
{
	/// <summary>
	/// Named by _InternalButtonState; nothing reads its counts, and no button ever reports here.
	/// </summary>
	internal struct _InternalButtonCountState
	{
	}
}
