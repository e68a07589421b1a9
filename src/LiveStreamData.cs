/*
 * Plain holder for one live-stream session: the Twitch chat client, queued mixer ops, the chat and
 * shout caches, the current vote and its vote_users bookkeeping.
 */
using System.Collections.Generic;
using System.Text;

public class LiveStreamData {
	public LiveStreamTwitchClient twitch;
	public bool mixer_enabled;
	public List<LiveStreamMixerOp> mixer_op_list;
	public LiveStreamMsgCache chat_msg_cache;
	public LiveStreamMsgCache shout_msg_cache;
	public bool text_box_enabled;
	public LiveStreamVote vote;
	public string[] vote_users;
	public uint vote_user_count;
	public uint vote_user_idx;
	public StringBuilder debug_sb;
}
