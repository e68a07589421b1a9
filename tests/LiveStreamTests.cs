/*
 * Tests the game's live-stream chat link against a loopback TCP server that plays the chat
 * service: it accepts the client, splits what it receives into lines, and sends server lines back.
 * PumpUntil runs engine frames and server polls in turn until a condition holds, so every wait in
 * the tests goes through it. JoinAs answers a login with welcome, join and end-of-names replies,
 * then waits for the manager to report Connected. Chat sends a channel message as a given user.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

public class LiveStreamTests
{
	// Plays the chat server's side on 127.0.0.1; the client under test is the game's own link.
	internal class FakeChatServer : IDisposable
	{
		/// <summary>
		/// Port 0 lets the system pick a free port, which Port reads back from the bound endpoint.
		/// </summary>
		readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
		TcpClient _client;
		/// <summary>
		/// Holds received text after the last newline until the rest of that line arrives.
		/// </summary>
		readonly StringBuilder _partial = new StringBuilder();
		public readonly List<string> Lines = new List<string>();
		public int Port { get { return ((IPEndPoint)_listener.LocalEndpoint).Port; } }
		public int Connections;

		public FakeChatServer() { _listener.Start(); }

		public void Poll()
		{
			// A new connection replaces the old one, drops its unfinished text and bumps
			// Connections, which JoinAs uses to tell a fresh login from the earlier one.
			if (_listener.Pending())
			{
				_client?.Close();
				_client = _listener.AcceptTcpClient();
				_partial.Clear();
				Connections++;
			}
			while (_client != null && _client.Available > 0)
			{
				var bytes = new byte[_client.Available];
				int count = _client.GetStream().Read(bytes, 0, bytes.Length);
				_partial.Append(Encoding.UTF8.GetString(bytes, 0, count));
				string text = _partial.ToString();
				int end;
				// For example, buffered "PASS x\r\nNI" adds "PASS x" to Lines and keeps "NI" for
				// the next read.
				while ((end = text.IndexOf('\n')) >= 0)
				{
					Lines.Add(text.Substring(0, end).TrimEnd('\r'));
					text = text.Substring(end + 1);
				}
				_partial.Clear().Append(text);
			}
		}

		public void Send(string line)
		{
			// Needs an accepted client; before the first Poll that accepts, _client is null.
			var bytes = Encoding.UTF8.GetBytes(line + "\r\n");
			_client.GetStream().Write(bytes, 0, bytes.Length);
		}

		public void Dispose() { _client?.Close(); _listener.Stop(); }
	}

	internal static void PumpUntil(FakeChatServer server, Func<bool> done)
	{
		var clock = Stopwatch.StartNew();
		while (!done())
		{
			// Fails the test once ten seconds pass without the condition holding.
			Assert.True(clock.Elapsed.TotalSeconds < 10, "timed out");
			EngineLoop.RunFrame();
			server.Poll();
			// The short sleep gives socket data time to arrive between frames.
			System.Threading.Thread.Sleep(2);
		}
	}

	internal static string JoinAs(FakeChatServer server, int connection)
	{
		// The nick is read from the most recent NICK line, and Lines is cleared so later checks
		// only see what follows the join.
		PumpUntil(server, () => server.Connections == connection && server.Lines.Contains("JOIN #testchan"));
		string nick = server.Lines.FindLast(l => l.StartsWith("NICK ")).Substring(5);
		server.Lines.Clear();
		server.Send(":tmi.twitch.tv 001 " + nick + " :Welcome");
		server.Send(":" + nick + "!" + nick + "@" + nick + ".tmi.twitch.tv JOIN #testchan");
		server.Send(":" + nick + ".tmi.twitch.tv 366 " + nick + " #testchan :End of /NAMES list");
		PumpUntil(server, () => LiveStreamManager.GetState().connection == LiveStreamConnection.Connected);
		return nick;
	}

	internal static void Chat(FakeChatServer server, string user, string text)
	{
		server.Send(":" + user + "!" + user + "@" + user + ".tmi.twitch.tv PRIVMSG #testchan :" + text);
	}

	[Fact]
	public void TwitchChatJoinsCachesMessagesAndCountsOneVoteAViewer()
	{
		EngineLoop.Reset();
		using (var server = new FakeChatServer())
		{
			LiveStreamTwitch.server_host = "127.0.0.1";
			LiveStreamTwitch.server_port = server.Port;
			LiveStreamManager.Init();

			Assert.Equal(LiveStreamConnectResult.InvalidChannel, LiveStreamManager.ConnectTwitch(""));
			Assert.Equal(LiveStreamConnectResult.Ok, LiveStreamManager.ConnectTwitch("testchan"));
			Assert.Equal(LiveStreamConnection.Connecting, LiveStreamManager.GetState().connection);
			// WaitForLogin waits for at least three login lines; one must be the anonymous
			// password.
			Assert.Contains("PASS anonymous", new List<string>(WaitForLogin(server)));
			JoinAs(server, 1);
			Assert.Equal(LiveStreamChannelValidity.Valid, LiveStreamManager.GetStream().twitch.channel_validity);
			Assert.Equal("testchan", LiveStreamManager.GetTwitchChannelName());

			// Starting a vote clears the link, which logs in again.
			var vote = LiveStream.make_vote(new[] { "A", "B", "C" }, 3, 0);
			LiveStreamManager.StartVote(vote);
			// The second connection is the login that follows the vote's start.
			JoinAs(server, 2);

			Chat(server, "alice", "hello");
			Chat(server, "alice", "!vote #2");
			Chat(server, "bob", "!vote #2");
			Chat(server, "alice", "!vote #2");
			Chat(server, "alice", "!vote #1");
			server.Send("PING :tmi.twitch.tv");
			// The PONG answers a PING sent after the chat lines, so waiting for it means those
			// lines were handled before the asserts.
			PumpUntil(server, () => server.Lines.Contains("PONG :tmi.twitch.tv"));

			// Alice's first vote and Bob's both go to option 2; Alice's repeat and her switch to
			// option 1 are not counted.
			Assert.Equal(new uint[] { 0, 2, 0 }, vote.results);
			var cache = LiveStreamManager.GetChatMsgCache();
			// All five chat lines are cached, the vote commands included.
			Assert.Equal(5u, cache.msg_count);
			var first = LiveStream.get_msg(cache, 0);
			Assert.Equal("alice", first.user);
			Assert.Equal("hello", first.text);

			LiveStreamManager.Disconnect();
			Assert.Equal(LiveStreamService.None, LiveStreamManager.GetState().service);
		}
	}

	static List<string> WaitForLogin(FakeChatServer server)
	{
		PumpUntil(server, () => server.Lines.Count >= 3);
		return new List<string>(server.Lines);
	}

	[Fact]
	public void MixerCanNotBeReachedSoItNeverConnects()
	{
		EngineLoop.Reset();
		LiveStreamManager.Init();
		Assert.NotEqual(LiveStreamConnectResult.Ok, LiveStreamManager.ConnectMixer());
		// A few frames pass to show no service appears later.
		EngineLoop.Run(3);
		Assert.Equal(LiveStreamService.None, LiveStreamManager.GetState().service);
		Assert.False(LiveStreamManager.IsStreaming());
	}
}
