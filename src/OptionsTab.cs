/*
 * One tab in the options menu. SetInteractive shows or hides it and takes hidden tabs out of the
 * layout, and SetSelected toggles its highlight child. Choosing the tab forwards its panel type to
 * the Options singleton. Under a controller, moving the selection onto a tab switches the tab and
 * its panel on. With mouse and keyboard, only a click does, and the selection is then cleared.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using DG.Tweening;
using Rewired;
using I2.Loc;

public class OptionsTab : MonoBehaviour, ISelectHandler
{
	[Space(5)]
	[Header("Settings")]
	public Options.OptionPanelType m_panelType;

	[Space(5)]
	[Header("Debug")]
	[SerializeField]
	private bool m_interactive;

	private CanvasGroup m_canvasGroup;
	private Image m_selectedImage;
	private bool m_doneSetup;
	private LayoutElement m_layoutElement;

	// Start is called before the first frame update
	private void Start()
    {}

	private void Update()
    {}

	// Called on first attempt to set the view's state
	private void Setup()
	{
		// The lookup is lazy, so SetInteractive and SetSelected work whichever is called first,
		// even before Start.
		if (m_doneSetup) return;

		m_canvasGroup = GetComponent<CanvasGroup>();
		m_selectedImage = transform.Find("Selected").GetComponent<Image>();
		m_layoutElement = GetComponent<LayoutElement>();

		m_doneSetup = true;
	}

	public void SetInteractive(bool Interactive)
	{
		Setup();
		m_canvasGroup.alpha = Interactive  ? 1.0f : 0.0f; 
		m_canvasGroup.interactable = Interactive;
		m_canvasGroup.blocksRaycasts = Interactive;
		m_interactive = Interactive;
		// Hidden tabs are ignored by the layout group, so the visible ones close up without gaps.
		m_layoutElement.ignoreLayout = !Interactive;
	}

	public void SetSelected(bool Selected)
	{
		Setup();
		m_selectedImage.gameObject.SetActive(Selected);
	}

	public void Button_TabSelected()
	{
		if (!m_interactive)
			return;

		Options.Instance.TabSelected(m_panelType);

		// Go back to null to prevent odd behaviour
		if (ControlContextManager.Instance.UsingMouseAndKeyboard)
			EventSystem.current.SetSelectedGameObject(null);
	}

	public void OnSelect(BaseEventData eventData)
	{
		Debug.Log(gameObject.name + " Selected");
		
		if (!ControlContextManager.Instance.UsingMouseAndKeyboard)
		{
			Options.Instance.SwitchOnTab(m_panelType);
			Options.Instance.SwitchOnPanel(m_panelType);

			if (AudioManager.Instance)
				AudioManager.Instance.PlayUINavigation();
		}
		else
		{
			if (AudioManager.Instance)
				AudioManager.Instance.PlayUISelect();
		}
	}

	public void SFX_Navigation()
	{
		if (AudioManager.Instance)
			AudioManager.Instance.PlayUINavigation();
	}
}
