public enum P2Controls
{
	/// <summary>
	/// Disabled is 0, the default; Controller2 stays last, where Options wraps the cycle.
	/// </summary>
	Disabled,
	Mouse,
	Controller1,
	Controller2
}
