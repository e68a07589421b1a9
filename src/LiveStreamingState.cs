/*
 * Live-stream state: which service, how far the connection got, health, channel validity and
 * connect results, plus status text and chat messages with user, text, key and numeric id.
 */
using UnityEngine;

public enum LiveStreamService {
	None,
	Twitch,
	Mixer
}
public enum LiveStreamHealth {
	Ok,
	CriticalFailure
}
public enum LiveStreamConnection {
	ServiceNotConnected,
	Connecting,
	AuthRequired,
	Connected
}
public enum LiveStreamChannelValidity {
	Unknown,
	Valid,
	LikelyInvalid
}
public enum LiveStreamConnectResult {
	/// <summary>
	/// Ok is 0, so a default result reads as Ok.
	/// </summary>
	Ok,
	NoInternet,
	InvalidChannel,
	ServiceUnsupported
}
/// <summary>
/// A default state is ServiceNotConnected, None and Ok, because each field starts at 0.
/// </summary>
public struct LiveStreamState
{
	public LiveStreamConnection connection;
	public LiveStreamService    service;
	public LiveStreamHealth     health;
}
public struct LiveStreamStatus
{
	public string text;
	public bool   good;
}
public struct LiveStreamMsg
{
	public string user;
	public string text;
	public string key;
	public uint   id;
}
