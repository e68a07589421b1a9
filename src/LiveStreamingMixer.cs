/// <summary>
/// Describes operations on interactive Mixer controls. Each op has a type, a control id and a
/// position, and it carries the button, text box and label settings whatever its type. Positions
/// and costs are unsigned, so they are never negative. The auth info holds a code and three URLs.
/// </summary>
public enum LiveStreamMixerOpType {
	CreateButton,
	CreateTextBox,
	CreateLabel,
	DeleteControl
}
public struct LiveStreamMixerAuthInfo
{
	public string code;
	public string short_url;
	public string long_url;
	public string auto_url;
}
public struct LiveStreamMixerPos
{
	public uint x;
	public uint y;
	public uint width;
	public uint height;
}
public struct LiveStreamMixerButton
{
	public string text;
	public uint   cost;
}
public struct LiveStreamMixerTextBox
{
	public string placeholder;
	public string submit_text;
	public bool   has_submit;
	public bool   multiline;
	public uint   cost;
}
public struct LiveStreamMixerLabel
{
	public string text;
	public bool   bold;
}
public struct LiveStreamMixerOp
{
	public LiveStreamMixerOpType  type;
	public string                 control_id;
	public LiveStreamMixerPos     pos;
	public LiveStreamMixerButton  button;
	public LiveStreamMixerTextBox text_box;
	public LiveStreamMixerLabel   label;
}
