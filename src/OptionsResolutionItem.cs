/*
 * One entry in the resolution list. It stores a resolution and a fullscreen flag and labels itself
 * with the resolution text, adding a localized windowed suffix when not fullscreen. When chosen,
 * it applies both through Screen.SetResolution.
 */
using UnityEngine;
using TMPro;
using I2.Loc;

public class OptionsResolutionItem : MonoBehaviour
{
	public TextMeshProUGUI m_text;

	private	Resolution	m_resolution;
	private	bool		m_fullScreen;

	public void SetValues(Resolution res, bool fullscreen)
	{
		m_resolution = res;
		m_fullScreen = fullscreen;

		if (fullscreen)
		{
			m_text.text = m_resolution.ToString();
		}
		else
		{
			string suffix = " (" + LocalizationManager.GetTermTranslation("UI_OPTIONS_WINDOWED") + ")";
			m_text.text = m_resolution.ToString() + suffix;
		}
	}

	public void UI_Select()
	{
		AudioManager.Instance.PlayUISelect();
		Screen.SetResolution(m_resolution.width, m_resolution.height, m_fullScreen);
	}

	public void SFX_Navigation()
	{
		AudioManager.Instance.PlayUINavigation();
	}
}
