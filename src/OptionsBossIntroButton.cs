/*
 * Shows the boss-intro option's current setting by casting the integer to the setting enum and
 * pointing the Localize component at the matching term. Values outside the three cases leave the
 * term unchanged.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using I2.Loc;

public class OptionsBossIntroButton : MonoBehaviour
{
	public TextMeshProUGUI m_value;
	public Localize m_localise;

	public void UpdateValue(int value)
	{
		switch ((Options.BossIntroSetting) value)
		{
			case Options.BossIntroSetting.Off:
				m_localise.Term = "UI_OPTIONS_BOSSINTROS_OFF";
				break;

			case Options.BossIntroSetting.On:
				m_localise.Term = "UI_OPTIONS_BOSSINTROS_ON";
				break;

			case Options.BossIntroSetting.Once:
				m_localise.Term = "UI_OPTIONS_BOSSINTROS_ONCE";
				break;
		}
	}
}
