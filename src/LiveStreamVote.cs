/// <summary>
/// Plain vote data; chat text matching a twitch_ids entry votes for that index.
/// </summary>
public class LiveStreamVote {
	public string[] options;
	public string[] twitch_ids;
	public string[] mixer_ids;
	public uint[] results;
	public uint cost;
}
