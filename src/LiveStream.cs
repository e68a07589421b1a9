using System.Text;
using Microsoft.Mixer;

public static class LiveStream {

	public const bool IS_TWITCH_SUPPORTED = true;
	public const bool IS_MIXER_SUPPORTED = true;
	public const bool IS_ANY_SERVICE_SUPPORTED = true;

	public static bool internet_online() {
		bool online = true;
		return online;
	}

	public static LiveStreamMsgCache make_msg_cache(uint count_max, string mixer_control_id) {
		var cache = new LiveStreamMsgCache();
		cache.msgs = new LiveStreamMsg[count_max];
		cache.mixer_control_id = mixer_control_id;
		return cache;
	}

	public static void clear_msg_cache(LiveStreamMsgCache cache) {
		cache.msg_idx = 0;
		cache.msg_count = 0;
	}

	public static void cache_msg(LiveStreamMsgCache cache, string user, string text, string key) {
		var i = cache.msg_idx++;
		if (cache.msg_idx >= cache.msgs.Length) {
			cache.msg_idx = 0;
		}
		if (cache.msg_count < cache.msgs.Length) {
			cache.msg_count++;
		}
		ref var msg = ref cache.msgs[i];
		msg = new LiveStreamMsg();
		msg.user = user;
		msg.text = text;
		msg.key = key;
		var next_id = ++cache.id_next;
		msg.id = next_id;
	}

	public static LiveStreamMsg get_msg(LiveStreamMsgCache cache, uint i) {
		i = (i + cache.msg_idx) % cache.msg_count;
		return cache.msgs[i];
	}

	public static bool is_msg_valid(LiveStreamMsg msg) {
		return msg.id != 0;
	}

	public static void mark_msg_as_used(LiveStreamMsg msg) {
		if (!string.IsNullOrEmpty(msg.key)) {
			Microsoft.Mixer.InteractivityManager.SingletonInstance.CaptureTransaction(msg.key);
		}
	}

	public static uint next_pow2(uint x) {
		uint msb = 1;
		for (uint i = 1; i < 32; i++) {
			if ((x & (1 << (int)i)) > 0) {
				msb = i;
			}
		}
		uint pow2_minus_1 = (1U << (int)msb) - 1;
		uint pow2 = (x + pow2_minus_1) & ~pow2_minus_1;
		return pow2;
	}

	public static LiveStreamData make() {
		var data = new LiveStreamData();
		data.mixer_op_list = LiveStreamMixer.make_op_list();
		data.chat_msg_cache = make_msg_cache(32, "ChatMessage");
		data.shout_msg_cache = make_msg_cache(32, "ShoutMessage");
		data.vote_users = new string[4096]; // Maximum viewers that can vote.
		data.debug_sb = new StringBuilder();
		return data;
	}

	public static LiveStreamState get_state(LiveStreamData live_stream) {
		var state = new LiveStreamState();
		var twitch = live_stream.twitch;
		if (twitch != null) {
			state.service = LiveStreamService.Twitch;
			if (twitch.tcp_client != null) {
				if (twitch.joined) {
					state.connection = LiveStreamConnection.Connected;
				}
				else {
					state.connection = LiveStreamConnection.Connecting;
				}
			}
			else {
				state.connection = LiveStreamConnection.ServiceNotConnected;
			}
		}
		else if (live_stream.mixer_enabled) {
			state.service = LiveStreamService.Mixer;
			state.health = LiveStreamMixer.get_health();
			if (state.health == LiveStreamHealth.Ok) {
				var mixer_state = LiveStreamMixer.get_state();
				switch (mixer_state) {
					case Microsoft.Mixer.InteractivityState.NotInitialized: state.connection = LiveStreamConnection.ServiceNotConnected; break;
					case Microsoft.Mixer.InteractivityState.Initializing: state.connection = LiveStreamConnection.Connecting; break;
					case Microsoft.Mixer.InteractivityState.ShortCodeRequired: state.connection = LiveStreamConnection.AuthRequired; break;
					case Microsoft.Mixer.InteractivityState.Initialized: state.connection = LiveStreamConnection.Connecting; break;
					case Microsoft.Mixer.InteractivityState.InteractivityDisabled: state.connection = LiveStreamConnection.ServiceNotConnected; break;
					case Microsoft.Mixer.InteractivityState.InteractivityPending: state.connection = LiveStreamConnection.Connecting; break;
					case Microsoft.Mixer.InteractivityState.InteractivityEnabled: state.connection = LiveStreamConnection.Connected; break;
				}
			}
		}
		return state;
	}

	public static void disconnect(LiveStreamData live_stream) {
		if (live_stream != null) {
			set_text_box_enabled(live_stream, false, 0);
			end_vote(live_stream, live_stream.vote);
			if (live_stream.twitch != null) {
				LiveStreamTwitch.client_disconnect(live_stream.twitch);
#if !UNITY_STANDALONE_LINUX
				UnityEngine.Application.runInBackground = live_stream.twitch.run_in_background_restore;
#endif
				live_stream.twitch = null;
			}
			live_stream.mixer_enabled = false;
			clear_msg_cache(live_stream.chat_msg_cache);
			clear_msg_cache(live_stream.shout_msg_cache);
			live_stream.debug_sb.Length = 0;
		}
	}

	public static LiveStreamConnectResult connect_twitch(LiveStreamData live_stream, string channel_name) {
		disconnect(live_stream);
		var result = LiveStreamConnectResult.InvalidChannel;
		if (!string.IsNullOrEmpty(channel_name)) {
			live_stream.twitch = LiveStreamTwitch.connect(channel_name);
#if !UNITY_STANDALONE_LINUX
			live_stream.twitch.run_in_background_restore = UnityEngine.Application.runInBackground;
			UnityEngine.Application.runInBackground = true;
#endif
			result = LiveStreamConnectResult.Ok;
		}
		return result;
	}

	public static LiveStreamConnectResult connect_mixer(LiveStreamData live_stream) {
		disconnect(live_stream);
		var result = LiveStreamMixer.init();
		if (result == LiveStreamConnectResult.Ok) {
			live_stream.mixer_enabled = true;
		}
		return result;
	}

	public static void update(LiveStreamData live_stream, float dt, bool online) {
		LiveStreamMixer.execute_ops(live_stream.mixer_op_list);
		if (live_stream.twitch != null) {
			// Twitch
			LiveStreamTwitch.update(live_stream, live_stream.twitch, online);
		}
		else if (live_stream.mixer_enabled) {
			// Mixer
			var vote = live_stream.vote;
			if (vote != null) {
				for (uint i = 0; i < vote.mixer_ids.Length; i++) {
					if (vote.cost > 0) {
						string vote_option;
						string tx_key;
						Microsoft.Mixer.InteractivityManager.GetButtonTransactionInfo(vote.mixer_ids[i], out vote_option, out tx_key);
						if (!string.IsNullOrEmpty(vote_option) && !string.IsNullOrEmpty(tx_key)) {
							if (TryUserVote(live_stream, vote, vote_option, i)) {
								Microsoft.Mixer.InteractivityManager.SingletonInstance.CaptureTransaction(tx_key);
							}
						}
					}
					string user;
					Microsoft.Mixer.InteractivityManager.GetButtonUserInfo(vote.mixer_ids[i], out user);
					if (!string.IsNullOrEmpty(user)) {
						TryUserVote(live_stream, vote, user, i);
					}
				}
			}
		}
	}

	public static void set_text_box_enabled(LiveStreamData live_stream, bool enabled, uint cost) {
		var stream_state = get_state(live_stream).service;
		if (stream_state != LiveStreamService.None) {
			if (live_stream.text_box_enabled != enabled) {
				if (live_stream.mixer_enabled) {
					var cache = live_stream.shout_msg_cache;
					if (enabled) {
						uint WIDTH = 40;
						var pos = new LiveStreamMixerPos();
						pos.x = ((80u - WIDTH) / 2);
						pos.y = 4;
						pos.width = WIDTH;
						pos.height = 16;
						var text_box = new LiveStreamMixerTextBox();
						text_box.placeholder = "Say something";
						text_box.submit_text = "Shout";
						text_box.has_submit = true;
						text_box.multiline = true;
						text_box.cost = cost;
						LiveStreamMixer.push_create_text_box_op(live_stream.mixer_op_list, cache.mixer_control_id, pos, text_box);
						clear_msg_cache(cache);
						LiveStreamMixer.MSG_CACHE = cache;
					}
					else {
						LiveStreamMixer.push_delete_control_op(live_stream.mixer_op_list, cache.mixer_control_id);
						LiveStreamMixer.MSG_CACHE = null;
					}
				}
				live_stream.text_box_enabled = enabled;
			}
		}
	}

	public static LiveStreamVote make_vote(string[] options, uint option_count, uint cost) {
		LiveStreamVote vote = null;
		if (option_count > 0) {
			vote = new LiveStreamVote();
			vote.options = new string[option_count];
			for (uint i = 0; i < option_count; i++) {
				vote.options[i] = options[i];
			}
			vote.twitch_ids = new string[option_count];
			for (uint i = 0; i < option_count; i++) {
				vote.twitch_ids[i] = "!vote #" + (i + 1);
			}
			vote.mixer_ids = new string[option_count];
			for (uint i = 0; i < option_count; i++) {
				vote.mixer_ids[i] = "Vote" + vote.options[i];
			}
			vote.results = new uint[option_count];
			vote.cost = cost;
		}
		return vote;
	}

	public static bool is_vote_active(LiveStreamData live_stream, LiveStreamVote vote) {
		bool is_active = false;
		if (vote != null) {
			if (live_stream.vote == vote) {
				is_active = true;
			}
		}
		return is_active;
	}

	public static void end_vote(LiveStreamData live_stream, LiveStreamVote vote) {
		if (is_vote_active(live_stream, vote)) {
			if (live_stream.mixer_enabled) {
				for (uint i = 0; i < vote.options.Length; i++) {
					LiveStreamMixer.push_delete_control_op(live_stream.mixer_op_list, vote.mixer_ids[i]);
				}
			}
			live_stream.vote = null;
		}
	}

	public static void start_vote(LiveStreamData live_stream, LiveStreamVote vote) {
		if (!is_vote_active(live_stream, vote)) {
			end_vote(live_stream, live_stream.vote);
		}
		if (vote != null) {
			// Clear existing state
			if(LiveStreamManager.GetState().service == LiveStreamService.Twitch) {
				LiveStreamTwitch.client_disconnect(live_stream.twitch);
			}
			live_stream.vote = vote;
			live_stream.vote_user_count = 0;
			live_stream.vote_user_idx = 0;
			for (uint i = 0; i < vote.results.Length; i++) {
				vote.results[i] = 0;
			}
			if (live_stream.mixer_enabled) {
				// Make buttons
				uint option_count = (uint)vote.options.Length;
				uint MIN_PADDING = 0, MAX_SIZE = 12;
				uint button_margin = (option_count - 1) * MIN_PADDING;
				uint width = (80u - button_margin) / option_count;
				if (width > MAX_SIZE) {
					width = MAX_SIZE;
				}
				uint button_width = option_count * width + button_margin;
				uint x = (80u - button_width) / 2;
				for (uint i = 0; i < vote.options.Length; i++) {
					var pos = new LiveStreamMixerPos();
					pos.x = x;
					pos.y = 0;
					pos.width = width;
					pos.height = 4;
					var button = new LiveStreamMixerButton();
					button.text = "Vote " + vote.options[i];
					button.cost = vote.cost;
					LiveStreamMixer.push_create_button_op(live_stream.mixer_op_list, vote.mixer_ids[i], pos, button);
					x += width + MIN_PADDING;
				}
			}
		}
	}

	public static bool TryUserVote(LiveStreamData live_stream, LiveStreamVote vote, string user, uint option_idx) {
		bool accepted = false;
		if (option_idx < vote.results.Length && !string.IsNullOrEmpty(user)) {
			bool user_has_voted = false;
			for (uint i = 0; i < live_stream.vote_user_count; i++) {
				if (live_stream.vote_users[i] == user) {
					user_has_voted = true;
					break;
				}
			}
			if(!user_has_voted) {
				vote.results[option_idx]++;
				uint idx = live_stream.vote_user_idx++;
				if (live_stream.vote_user_idx >= live_stream.vote_users.Length) {
					live_stream.vote_user_idx = 0;
				}
				if (live_stream.vote_user_count < live_stream.vote_users.Length) {
					live_stream.vote_user_count++;
				}
				live_stream.vote_users[idx] = user;
				accepted = true;
			}
		}
		return accepted;
	}

	public static LiveStreamStatus MakeStatus(string text, bool good) {
		LiveStreamStatus status = new LiveStreamStatus();
		status.text = text;
		status.good = good;
		return status;
	}

	public static LiveStreamStatus GetStatus(LiveStreamData live_stream) {
		LiveStreamStatus status = MakeStatus(I2.Loc.LocalizationManager.GetTranslation("UI_STREAMING_STATUS_UNKNOWN"), false);
		if (live_stream != null) {
			var state = LiveStream.get_state(live_stream);
			var twitch = live_stream.twitch;
			if (twitch != null) {
				switch(state.connection) {
					case LiveStreamConnection.ServiceNotConnected:
						status = MakeStatus(I2.Loc.LocalizationManager.GetTranslation("UI_STREAMING_STATUS_TWITCH_NO_CONNECTION"), false);
						break;
					case LiveStreamConnection.Connecting:
						if (twitch.channel_validity != LiveStreamChannelValidity.LikelyInvalid) {
							status = MakeStatus(string.Format(I2.Loc.LocalizationManager.GetTranslation("UI_STREAMING_STATUS_TWITCH_JOINING"), twitch.channel_name), true);
						} else {
							status = MakeStatus(I2.Loc.LocalizationManager.GetTranslation("UI_STREAMING_STATUS_TWITCH_INVALID_CHANNEL"), false);
						}
						break;
					case LiveStreamConnection.Connected:
						status = MakeStatus(string.Format(I2.Loc.LocalizationManager.GetTranslation("UI_STREAMING_STATUS_TWITCH_CONNECTED"), twitch.channel_name), true);
						break;
				}
			}
			else if (live_stream.mixer_enabled) {
				var health = LiveStreamMixer.get_health();
				if (health == LiveStreamHealth.Ok) {
					var mixer_state = LiveStreamMixer.get_state();
					switch (mixer_state) {
						case Microsoft.Mixer.InteractivityState.NotInitialized: status = MakeStatus(I2.Loc.LocalizationManager.GetTranslation("UI_STREAMING_STATUS_MIXER_INITIALISING"), true); break;
						case Microsoft.Mixer.InteractivityState.Initializing: status = MakeStatus(I2.Loc.LocalizationManager.GetTranslation("UI_STREAMING_STATUS_MIXER_INITIALISING"), true); break;
						case Microsoft.Mixer.InteractivityState.ShortCodeRequired: {
							var auth_info = LiveStreamMixer.get_auth_info();
							status = MakeStatus(string.Format(I2.Loc.LocalizationManager.GetTranslation("UI_STREAMING_STATUS_MIXER_AUTHORISE"), auth_info.code, auth_info.short_url), true);
							break;
						}
						case Microsoft.Mixer.InteractivityState.Initialized: status = MakeStatus(I2.Loc.LocalizationManager.GetTranslation("UI_STREAMING_STATUS_MIXER_INITIALISED"), true); break;
						case Microsoft.Mixer.InteractivityState.InteractivityDisabled: status = MakeStatus(I2.Loc.LocalizationManager.GetTranslation("UI_STREAMING_STATUS_MIXER_UNAVAILABLE"), false); break;
						case Microsoft.Mixer.InteractivityState.InteractivityPending: status = MakeStatus(I2.Loc.LocalizationManager.GetTranslation("UI_STREAMING_STATUS_MIXER_PENDING"), true); break;
						case Microsoft.Mixer.InteractivityState.InteractivityEnabled: status = MakeStatus(I2.Loc.LocalizationManager.GetTranslation("UI_STREAMING_STATUS_MIXER_CONNECTED"), true); break;
					}
				} else {
					status = MakeStatus(I2.Loc.LocalizationManager.GetTranslation("UI_STREAMING_STATUS_MIXER_UNAVAILABLE"), false);
				}
			}
			else {
				status = MakeStatus(I2.Loc.LocalizationManager.GetTranslation("UI_STREAMING_STATUS_READY"), true);
			}
		}
		else {
			status = MakeStatus(I2.Loc.LocalizationManager.GetTranslation("UI_STREAMING_STATUS_READY"), true);
		}
		return status;
	}
}
