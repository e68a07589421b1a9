/// <summary>
/// Office menu entries: Map (0), Challenges, Handbook, Gallery (3).
/// </summary>
public enum OfficeMenuItemID
{
	Map,
	Challenges,
	Handbook,
	Gallery
}
