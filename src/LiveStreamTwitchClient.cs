using System.Diagnostics;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public class LiveStreamTwitchClient {
	public TcpClient tcp_client;
	public Task connect_task;
	public bool logged_in;
	public bool joined;
	public string channel_name;
	public string nick;
	public LiveStreamChannelValidity channel_validity;
	public bool run_in_background_restore;
	public byte[] read_bytes;
	public char[] read_chars;
	public Decoder decoder;
	public StringBuilder line;
	// Time since the last connection attempt or, while closed, since it closed.
	public Stopwatch timer;
	public double reconnect_delay;
}
