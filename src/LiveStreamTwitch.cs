/*
 * Reads Twitch chat as an anonymous viewer over a plain IRC TCP connection and feeds its lines
 * into a LiveStreamData. connect builds the client and starts an asynchronous connect; update is
 * then polled and never blocks. It reopens after the reconnect delay, sends the login once the
 * connect task succeeds, reads only what is available, splits the decoded text into lines and
 * passes each line to receive_line. close and open both reset the per-connection flags.
 * receive_line answers pings, confirms the join and sends channel messages to the chat cache, the
 * vote and the shout cache.
 */
using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Text;

public static class LiveStreamTwitch {

	// The chat server; a test points these at a listener on this machine.
	public static string server_host = "irc.chat.twitch.tv";
	/// <summary>
	/// 6667 is the unencrypted IRC port, so the traffic is plain text.
	/// </summary>
	public static int server_port = 6667;

	// With no join confirmed after this long the channel most likely doesn't exist.
	public const double JOIN_TIMEOUT_SECS = 10.0;
	/// <summary>
	/// Seconds before reopening after a failed or dropped connection; closing because the client
	/// went offline, or through client_disconnect, uses 0.
	/// </summary>
	public const double RECONNECT_DELAY_SECS = 5.0;

	public static LiveStreamTwitchClient connect(string channel) {
		var client = new LiveStreamTwitchClient();
		client.channel_name = channel;
		// Anonymous viewers log in as justinfan with any number; their password is not checked.
		client.nick = "justinfan" + new System.Random().Next(10000, 100000);
		// Validity starts as Unknown only for a well-formed name; the join timeout, a JOIN echo or
		// a 403/479 reply settles it later.
		client.channel_validity = is_channel_name_valid(channel) ? LiveStreamChannelValidity.Unknown : LiveStreamChannelValidity.LikelyInvalid;
		client.read_bytes = new byte[4096];
		// Sized with GetMaxCharCount so that one full 4096-byte read always fits once decoded.
		client.read_chars = new char[Encoding.UTF8.GetMaxCharCount(client.read_bytes.Length)];
		client.decoder = Encoding.UTF8.GetDecoder();
		client.line = new StringBuilder();
		client.timer = new Stopwatch();
		// Only starts connecting; the returned client is not yet connected or logged in.
		open(client);
		return client;
	}

	public static void client_disconnect(LiveStreamTwitchClient client) {
		if (client != null) {
			// With a delay of 0, the next update made while online reopens the connection straight
			// away.
			close(client, 0.0);
		}
	}

	public static void update(LiveStreamData live_stream, LiveStreamTwitchClient client, bool online) {
		// A null tcp_client means closed; the timer then counts from the close and is compared
		// with reconnect_delay.
		if (client.tcp_client == null) {
			if (online && client.timer.Elapsed.TotalSeconds >= client.reconnect_delay) {
				open(client);
			}
			return;
		}
		if (!online) {
			close(client, 0.0);
			return;
		}
		// Checked before the connect task finishes as well, since the timer counts from open.
		if (!client.joined && client.channel_validity == LiveStreamChannelValidity.Unknown && client.timer.Elapsed.TotalSeconds >= JOIN_TIMEOUT_SECS) {
			client.channel_validity = LiveStreamChannelValidity.LikelyInvalid;
		}
		// The connect runs across frames; until it ends there is nothing to send or read.
		if (!client.connect_task.IsCompleted) {
			return;
		}
		if (!client.connect_task.IsCompletedSuccessfully) {
			UnityEngine.Debug.LogWarning("Twitch: can't reach the chat server " + server_host + ":" + server_port);
			close(client, RECONNECT_DELAY_SECS);
			return;
		}
		try {
			if (!client.logged_in) {
				// The login goes out once per connection; open and close reset logged_in for the
				// next one.
				client.logged_in = true;
				send(client, "PASS anonymous");
				send(client, "NICK " + client.nick);
				// A name that can't be a channel is never sent, so it can't smuggle in a command.
				if (is_channel_name_valid(client.channel_name)) {
					send(client, "JOIN #" + client.channel_name.ToLowerInvariant());
				}
			}
			var socket = client.tcp_client.Client;
			while (client.tcp_client != null && client.tcp_client.Available > 0) {
				// Reading at most Available bytes keeps Read from blocking the frame.
				int byte_count = client.tcp_client.GetStream().Read(client.read_bytes, 0, Math.Min(client.tcp_client.Available, client.read_bytes.Length));
				// The decoder is stateful, so a UTF-8 character split across two reads is
				// completed on the next one.
				int char_count = client.decoder.GetChars(client.read_bytes, 0, byte_count, client.read_chars, 0);
				for (int i = 0; i < char_count; i++) {
					char c = client.read_chars[i];
					if (c == '\n') {
						// For example, "PING :tmi.twitch.tv\r\n" yields "PING :tmi.twitch.tv";
						// blank lines are dropped.
						var text = client.line.ToString().TrimEnd('\r');
						client.line.Length = 0;
						if (text.Length > 0) {
							receive_line(live_stream, client, text);
						}
					}
					else {
						client.line.Append(c);
					}
					if (client.tcp_client == null) {
						break;
					}
				}
			}
			// Readable with nothing to read: the server has closed the connection.
			if (client.tcp_client != null && socket.Poll(0, SelectMode.SelectRead) && client.tcp_client.Available == 0) {
				UnityEngine.Debug.LogWarning("Twitch: the chat server closed the connection");
				close(client, RECONNECT_DELAY_SECS);
			}
		}
		catch (Exception e) {
			UnityEngine.Debug.LogWarning("Twitch: connection lost: " + e.Message);
			// Any socket error closes the client and arms the reconnect delay rather than throwing
			// to the caller.
			close(client, RECONNECT_DELAY_SECS);
		}
	}

	static bool is_channel_name_valid(string channel) {
		// A name of 1 to 25 ASCII letters, digits or underscores passes; anything else fails.
		bool valid = !string.IsNullOrEmpty(channel) && channel.Length <= 25;
		if (valid) {
			foreach (char c in channel) {
				if (!((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '_')) {
					valid = false;
					break;
				}
			}
		}
		return valid;
	}

	static void open(LiveStreamTwitchClient client) {
		client.tcp_client = new TcpClient();
		client.connect_task = client.tcp_client.ConnectAsync(server_host, server_port);
		client.logged_in = false;
		client.joined = false;
		// Resetting the decoder and the line buffer keeps bytes from an earlier connection out of
		// the new lines.
		client.decoder.Reset();
		client.line.Length = 0;
		client.timer.Restart();
	}

	static void close(LiveStreamTwitchClient client, double reconnect_delay) {
		if (client.tcp_client != null) {
			client.tcp_client.Close();
			client.tcp_client = null;
		}
		client.connect_task = null;
		client.logged_in = false;
		client.joined = false;
		client.reconnect_delay = reconnect_delay;
		// Restarted so that reconnect_delay counts from this close.
		client.timer.Restart();
	}

	static void send(LiveStreamTwitchClient client, string text) {
		// IRC lines end in CR LF.
		var bytes = Encoding.UTF8.GetBytes(text + "\r\n");
		client.tcp_client.GetStream().Write(bytes, 0, bytes.Length);
	}

	// One line of the chat protocol: [:prefix] COMMAND params [:trailing]
	static void receive_line(LiveStreamData live_stream, LiveStreamTwitchClient client, string text) {
		int pos = 0;
		string sender = string.Empty;
		if (pos < text.Length && text[pos] == ':') {
			int end = text.IndexOf(' ', pos);
			if (end < 0) {
				return;
			}
			// For ":viewer!viewer@host PRIVMSG #chan :hi", sender becomes "viewer" and pos moves
			// past the first space.
			sender = text.Substring(pos + 1, end - pos - 1);
			int bang = sender.IndexOf('!');
			if (bang >= 0) {
				sender = sender.Substring(0, bang);
			}
			pos = end + 1;
		}
		string trailing = null;
		// The trailing parameter starts at the first " :" after the prefix, so it may hold spaces
		// and colons.
		int trailing_pos = text.IndexOf(" :", pos);
		string middle = trailing_pos >= 0 ? text.Substring(pos, trailing_pos - pos) : text.Substring(pos);
		if (trailing_pos >= 0) {
			trailing = text.Substring(trailing_pos + 2);
		}
		var args = middle.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (args.Length == 0) {
			return;
		}
		string command = args[0].ToUpperInvariant();
		// With no middle parameter, first falls back to the trailing text, as in "JOIN :#chan".
		string first = args.Length > 1 ? args[1] : trailing;
		string channel = "#" + client.channel_name.ToLowerInvariant();
		switch (command) {
			case "PING":
				// The reply echoes the ping's token.
				send(client, "PONG :" + (trailing ?? first ?? string.Empty));
				break;
			case "JOIN":
				// Only the echo of this client's own join to its own channel counts.
				if (string.Equals(sender, client.nick, StringComparison.OrdinalIgnoreCase) && string.Equals(first, channel, StringComparison.OrdinalIgnoreCase)) {
					mark_joined(client);
				}
				break;
			case "403": // No such channel.
			case "479": // Illegal channel name.
				client.channel_validity = LiveStreamChannelValidity.LikelyInvalid;
				break;
			case "PRIVMSG":
				// Messages to any other channel, or with no text, are ignored.
				if (trailing != null && string.Equals(first, channel, StringComparison.OrdinalIgnoreCase)) {
					receive_chat(live_stream, sender, trailing);
				}
				break;
		}
	}

	static void mark_joined(LiveStreamTwitchClient client) {
		if (!client.joined) {
			client.joined = true;
			client.channel_validity = LiveStreamChannelValidity.Valid;
			UnityEngine.Debug.Log("Twitch: joined #" + client.channel_name);
		}
	}

	static void receive_chat(LiveStreamData live_stream, string user, string text) {
		if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(text)) {
			return;
		}
		// Each chat line is cached first, whether or not it is also a vote or a shout.
		LiveStream.cache_msg(live_stream.chat_msg_cache, user, text, null);
		var command = text.Trim();
		var vote = live_stream.vote;
		if (vote != null) {
			// The first id that matches the trimmed text, ignoring case, gives the option index;
			// later ids are not checked.
			for (uint i = 0; i < vote.twitch_ids.Length; i++) {
				if (string.Equals(command, vote.twitch_ids[i], StringComparison.OrdinalIgnoreCase)) {
					LiveStream.TryUserVote(live_stream, vote, user, i);
					break;
				}
			}
		}
		// While the game waits for a shout, any chat line that isn't a command can be it.
		if (live_stream.text_box_enabled && !command.StartsWith("!")) {
			LiveStream.cache_msg(live_stream.shout_msg_cache, user, text, null);
		}
	}
}
