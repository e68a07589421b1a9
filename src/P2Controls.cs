public enum P2Controls
{
	/// <summary>
	/// Controller2 is 0, so it, not Controller1, is the default.
	/// </summary>
	Controller2,
	Mouse,
	Controller1
}
