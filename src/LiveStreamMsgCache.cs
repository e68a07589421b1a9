/// <summary>
/// Plain data for a cache of chat messages and its counters.
/// </summary>
public class LiveStreamMsgCache {
	public LiveStreamMsg[] msgs;
	public string mixer_control_id;
	public uint msg_idx;
	public uint msg_count;
	public uint id_next;
}
