/*
 * A Unity component kept as a single static instance that owns one LiveStreamData and gives the
 * rest of the game static entry points that forward to LiveStream. Init must run before anything
 * else. Until it does, each static call either does nothing or returns a default:
 * ServiceUnsupported, an empty name, a null cache or stream, a fresh state, or an empty message.
 * Once per frame, Update drives LiveStream.update and watches the connection state to open the
 * Mixer authorisation link. The shout helpers turn an options index into a rate in seconds.
 */
using UnityEngine;

public class LiveStreamManager : MonoBehaviour {

	public const LiveStreamShoutRate SHOUT_RATE_DEFAULT = LiveStreamShoutRate._1min;
	public const uint SHOUT_COST = 50;

	public static LiveStreamManager inst;
	[System.NonSerialized] public LiveStreamData liveStream;
	[System.NonSerialized] public bool linkOpened;

	/// <summary>
	/// Online is always passed as true. linkOpened is cleared whenever the state is not
	/// AuthRequired, so a later authorisation request opens the link again.
	/// </summary>
	public void Update() {
		LiveStream.update(liveStream, Time.unscaledDeltaTime, true);

		var state = LiveStream.get_state(liveStream);
		if (state.connection == LiveStreamConnection.AuthRequired) {
			if (state.service == LiveStreamService.Mixer && !linkOpened) {
				Application.OpenURL(LiveStreamMixer.get_auth_info().auto_url);
				linkOpened = true;
			}
		} else {
			linkOpened = false;
		}
	}

	public static void Init() {
		if (inst == null) {
			var gameObj = new GameObject("LiveStreamManager");
			// The object survives scene loads, so the connection and its caches persist. The inst
			// check makes repeated Init calls do nothing.
			DontDestroyOnLoad(gameObj);
			inst = (LiveStreamManager)gameObj.AddComponent(typeof(LiveStreamManager));
			inst.liveStream = LiveStream.make();
		}
	}

	public static LiveStreamConnectResult ConnectTwitch(string channelName) {
		var result = LiveStreamConnectResult.ServiceUnsupported;
		if (inst != null) {
			result = LiveStream.connect_twitch(inst.liveStream, channelName);
		}
		return result;
	}

	public static string GetTwitchChannelName() {
		var name = string.Empty;
		if (inst != null) {
			var state = LiveStream.get_state(inst.liveStream);
			if (state.service == LiveStreamService.Twitch) {
				// This only runs when get_state reports Twitch, which it does only when twitch is
				// non-null.
				name = inst.liveStream.twitch.channel_name;
			}
		}
		return name;
	}

	public static LiveStreamConnectResult ConnectMixer() {
		var result = LiveStreamConnectResult.ServiceUnsupported;
		if (inst != null) {
			result = LiveStream.connect_mixer(inst.liveStream);
		}
		return result;
	}

	public static void Disconnect() {
		if (inst != null) {
			LiveStream.disconnect(inst.liveStream);
		}
	}

	public static LiveStreamData GetStream() {
		LiveStreamData stream = null;
		if (inst != null) {
			stream = inst.liveStream;
		}
		return stream;
	}

	public static LiveStreamState GetState() {
		var state = new LiveStreamState();
		if (inst != null) {
			state = LiveStream.get_state(inst.liveStream);
		}
		return state;
	}

	public static LiveStreamStatus GetStatus() {
		LiveStreamData stream = null;
		if (inst != null) {
			stream = inst.liveStream;
		}
		return LiveStream.GetStatus(stream);
	}

	public static bool IsStreaming() {
		bool isStreaming = false;
		if (inst != null) {
			var state = LiveStream.get_state(inst.liveStream);
			// Only service and health are checked, so a service that is still connecting or
			// awaiting authorisation already counts as streaming.
			if (state.service != LiveStreamService.None && state.health == LiveStreamHealth.Ok) {
				isStreaming = true;
			}
		}
		return isStreaming;
	}

	public static void SetShoutTextBoxEnabled(bool enabled) {
		if (inst != null) {
			LiveStream.set_text_box_enabled(inst.liveStream, enabled, SHOUT_COST);
		}
	}

	public static LiveStreamMsgCache GetChatMsgCache() {
		LiveStreamMsgCache cache = null;
		if (inst != null) {
			cache = inst.liveStream.chat_msg_cache;
		}
		return cache;
	}

	public static LiveStreamMsgCache GetShoutMsgCache() {
		LiveStreamMsgCache cache = null;
		if (inst != null) {
			cache = inst.liveStream.shout_msg_cache;
		}
		return cache;
	}

	public static LiveStreamMsg GetMostRecentShout() {
		var msg = new LiveStreamMsg();
		if (inst != null) {
			var cache = inst.liveStream.shout_msg_cache;
			// The empty check avoids a modulo by zero in get_msg. With no messages, the result is
			// a default message whose id of 0 fails is_msg_valid.
			if (cache.msg_count > 0) {
				// get_msg offsets by msg_idx and wraps by msg_count, so msg_count - 1 is the
				// newest message. With 3 messages, msg_idx is 3 and (2+3)%3 gives slot 2. With a
				// full 32-slot cache and msg_idx 5, (31+5)%32 gives slot 4, the last slot written.
				msg = LiveStream.get_msg(cache, cache.msg_count - 1);
			}
		}
		return msg;
	}

	public static bool IsVoteActive(LiveStreamVote vote) {
		bool isActive = false;
		if (inst != null) {
			isActive = LiveStream.is_vote_active(inst.liveStream, vote);
		}
		return isActive;
	}

	public static void StartVote(LiveStreamVote vote) {
		if (inst != null && vote != null) {
			LiveStream.start_vote(inst.liveStream, vote);
		}
	}

	public static void EndVote(LiveStreamVote vote) {
		if (inst != null && vote != null) {
			LiveStream.end_vote(inst.liveStream, vote);
		}
	}


	public static string[] GetShoutOptionNames() {
		return new string[] {
			"UI_OPTIONS_STREAM_SHOUT_30_SECS",
			"UI_OPTIONS_STREAM_SHOUT_1_MIN",
			"UI_OPTIONS_STREAM_SHOUT_5_MINS",
			"UI_OPTIONS_STREAM_SHOUT_15_MINS",
		};
	}

	public static bool IsShoutRateIndexValid(int index) {
		bool isValid = false;
		// The four valid indices match the four names in GetShoutOptionNames.
		if (index >= 0 && index < 4) {
			isValid = true;
		}
		return isValid;
	}

	public static int GetShoutRateValue(int index) {
		LiveStreamShoutRate rate = LiveStreamShoutRate._1min;
		if (IsShoutRateIndexValid(index)) {
			// The index is cast straight to the enum. An invalid index such as 7 keeps _1min, and
			// any value the switch does not list also stays at 60 seconds.
			rate = (LiveStreamShoutRate)index;
		}

		int rateSecs = 60;
		switch (rate) {
			case LiveStreamShoutRate._30secs: rateSecs = 30; break;
			case LiveStreamShoutRate._1min: rateSecs = 60; break;
			case LiveStreamShoutRate._5mins: rateSecs = 300; break;
			case LiveStreamShoutRate._15mins: rateSecs = 900; break;
			default: break;
		}

		return rateSecs;
	}
}
