using System.Collections.Generic;
using Microsoft.Mixer;
using UnityEngine;

public static class LiveStreamMixer {

	// Where a sign-in that the service granted is kept between runs.
	const string LOGIN_INFO_KEY = "LiveStreamMixerLogin";

	// The cache that text typed into the shout text box goes to; null while there is no text box.
	public static LiveStreamMsgCache MSG_CACHE;

	static LiveStreamHealth health = LiveStreamHealth.Ok;

	public static List<LiveStreamMixerOp> make_op_list() {
		return new List<LiveStreamMixerOp>();
	}

	public static LiveStreamConnectResult init() {
		var result = LiveStreamConnectResult.Ok;
		if (!LiveStream.internet_online()) {
			result = LiveStreamConnectResult.NoInternet;
		}
		else if (InteractivityManager.SingletonInstance.Initialize()) {
			health = LiveStreamHealth.Ok;
		}
		else {
			health = LiveStreamHealth.CriticalFailure;
			result = LiveStreamConnectResult.ServiceUnsupported;
		}
		return result;
	}

	public static InteractivityState get_state() {
		return InteractivityManager.SingletonInstance.InteractivityState;
	}

	public static LiveStreamHealth get_health() {
		return health;
	}

	public static LiveStreamMixerAuthInfo get_auth_info() {
		var info = new LiveStreamMixerAuthInfo();
		info.code = InteractivityManager.SingletonInstance.ShortCode;
		info.short_url = "mixer.com/go";
		info.long_url = "https://mixer.com/go";
		info.auto_url = "https://mixer.com/go?code=" + info.code;
		return info;
	}

	public static void push_create_button_op(List<LiveStreamMixerOp> ops, string control_id, LiveStreamMixerPos pos, LiveStreamMixerButton button) {
		var op = new LiveStreamMixerOp();
		op.type = LiveStreamMixerOpType.CreateButton;
		op.control_id = control_id;
		op.pos = pos;
		op.button = button;
		ops.Add(op);
	}

	public static void push_create_text_box_op(List<LiveStreamMixerOp> ops, string control_id, LiveStreamMixerPos pos, LiveStreamMixerTextBox text_box) {
		var op = new LiveStreamMixerOp();
		op.type = LiveStreamMixerOpType.CreateTextBox;
		op.control_id = control_id;
		op.pos = pos;
		op.text_box = text_box;
		ops.Add(op);
	}

	public static void push_delete_control_op(List<LiveStreamMixerOp> ops, string control_id) {
		var op = new LiveStreamMixerOp();
		op.type = LiveStreamMixerOpType.DeleteControl;
		op.control_id = control_id;
		ops.Add(op);
	}

	public static void execute_ops(List<LiveStreamMixerOp> ops) {
		// Controls live on the board of an interactive session; the manager offers no call to
		// build them and never reaches one here, so queued ops have nothing to act on.
		ops.Clear();
	}

	public static bool has_login_info() {
		return !string.IsNullOrEmpty(PlayerPrefs.GetString(LOGIN_INFO_KEY, string.Empty));
	}

	public static void clear_login_info() {
		PlayerPrefs.DeleteKey(LOGIN_INFO_KEY);
		PlayerPrefs.Save();
	}
}
