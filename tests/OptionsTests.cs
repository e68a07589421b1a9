using System.Collections.Generic;
using System.Reflection;
using Rewired;
using TMPro;
using UnityEngine;
using Xunit;

public class OptionsTests
{
	[Fact]
	public void SecondPlayerControlsCycleThroughEveryValueAndBack()
	{
		EngineLoop.Reset();
		var options = new GameObject("Options").AddComponent<Options>();
		options._p2controls = new GameObject("P2").AddComponent<TextMeshProUGUI>();
		// The panel is open with the options staged, as SwitchOn leaves them.
		var saveOptions = new SaveOptions();
		typeof(Options).GetField("_saveOptions", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(options, saveOptions);
		typeof(Options).GetField("m_state", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(options, Options.OptionState.Panel);
		Assert.Equal(P2Controls.Disabled, saveOptions.m_P2Controls);

		var seen = new List<P2Controls>();
		for (int i = 0; i < 4; i++)
		{
			options.Button_SetP2Controls();
			seen.Add(saveOptions.m_P2Controls);
			Assert.Equal(saveOptions.m_P2Controls.ToString(), options._p2controls.text);
			// The mouse goes to the second player only while the option says so.
			Assert.Equal(saveOptions.m_P2Controls == P2Controls.Mouse, ReInput.players.GetPlayer(1).controllers.hasMouse);
		}
		Assert.Equal(new[] { P2Controls.Mouse, P2Controls.Controller1, P2Controls.Controller2, P2Controls.Disabled }, seen);
	}
}
