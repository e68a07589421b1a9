/*
 * Shows one options panel through its CanvasGroup in one of three states: fully visible and
 * interactive, dimmed to 40% and inert, or hidden. When it becomes interactive while a controller
 * is in use, it selects a default object at the end of the frame. From then on, Update keeps that
 * default in step with the player's last selection, so reopening the panel returns to the same
 * item.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using I2.Loc;

public class OptionsPanel : MonoBehaviour
{
	[Space(5)]
	[Header("Settings")]
	public Options.OptionPanelType		m_panelType;
	public GameObject m_defaultStartObject;
	 
	[Space(5)]
	[Header("Debug")]
	[SerializeField]
	private bool m_interactive;

	private CanvasGroup m_canvasGroup;
	private bool m_doneSetup;

	[SerializeField]
	private bool m_selectedDefault;

	// Start is called before the first frame update
	private void Start()
    {}

	private void Update()
	{
		if (m_selectedDefault && m_interactive && !ControlContextManager.Instance.UsingMouseAndKeyboard)
		{
			if (EventSystem.current.currentSelectedGameObject != null)
				m_defaultStartObject = EventSystem.current.currentSelectedGameObject;
		}
	}

	// Called on first attempt to set the view's state
	private void Setup()
	{
		// Caching happens here rather than in Start, so SetVisible works even if it is called
		// before Start.
		if (m_doneSetup) return;

		m_doneSetup = true;

		m_canvasGroup = GetComponent<CanvasGroup>();
	}

	IEnumerator SelectDefaultObjectNextFrame() 
	{
		yield return new WaitForEndOfFrame();
		Debug.Log("Panel " + gameObject.name + " selecting object " + m_defaultStartObject.gameObject);
		EventSystem.current.SetSelectedGameObject(m_defaultStartObject);
		m_selectedDefault = true;
	}

	public void SetVisible(bool Visible, bool AndMakeItInteractive)
	{
		Setup();

		if (Visible)
		{
			if (AndMakeItInteractive)
				m_canvasGroup.alpha = 1.0f;
			else
				m_canvasGroup.alpha = 0.4f;
		}
		else
		{
			m_canvasGroup.alpha = 0.0f;
		}

		m_canvasGroup.interactable = Visible && AndMakeItInteractive;
		m_canvasGroup.blocksRaycasts = Visible && AndMakeItInteractive;

		m_interactive = Visible && AndMakeItInteractive;
		// Cleared so that Update does not record another panel's selection as this panel's default
		// before the coroutine has selected it.
		m_selectedDefault = false;

		if (Visible && AndMakeItInteractive && !ControlContextManager.Instance.UsingMouseAndKeyboard)
			StartCoroutine(SelectDefaultObjectNextFrame());
	}
}
