/*
 * Shows a modal closeup panel for one achievement in the handbook. Open sets the name and
 * description localization terms from the achievement enum and builds a comma-separated list of
 * the pickups that need that achievement. It then fades in the background, plays the in-animation
 * and enables input. Close reverses those steps, hands focus back to the listing button that
 * opened the panel, and tells the handbook the modal has closed. Start must run before Open or
 * Close, because it caches the CanvasGroup, Image and Animator that both of them use.
 */
using DG.Tweening;
using I2.Loc;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Menus;

public class HandbookAchievementCloseup : MonoBehaviour
{
	[Header("Handles")]
	public GameObject _defaultStartObject;
	public ControlContextButtonBar _buttonBar;
	public Localize _nameText;
	public Localize _descriptionText;
	public TextMeshProUGUI _unlocksText;
	public Image _visual;

	private CanvasGroup _canvasGroup;
	private GameObject _previousButton;
	private bool _active;
	private Player _player;
	private Image m_image;
	private float m_backgroundAlpha;
	private Animator m_animator;

	void Start()
	{
		_canvasGroup = GetComponent<CanvasGroup>();
		_canvasGroup.alpha = 1.0f;

		m_image = GetComponent<Image>();
		// The authored background alpha is captured before the instant fade to zero, so Open can
		// fade back to the same value.
		m_backgroundAlpha = m_image.color.a;
		m_image.DOFade(0.0f, 0.0f);
		m_animator = GetComponent<Animator>();
		m_animator.Play("InfoPopupOffScreen");

		_canvasGroup.interactable = false;
		_canvasGroup.blocksRaycasts = false;

		_buttonBar.SetInteractive(false);
		_active = false;
	}

	System.Collections.IEnumerator SelectDefaultObjectNextFrame(GameObject button)
	{
		// Selection waits until the end of the frame and is only set for controller users; mouse
		// and keyboard users keep whatever selection they had.
		yield return new WaitForEndOfFrame();
		if (ControlContextManager.Instance.UsingMouseAndKeyboard == false)
		{
			EventSystem.current.SetSelectedGameObject(button);
		}
	}

	public void Open(GameObject button, AchievementNames achievementName, Sprite image)
	{
		_previousButton = button;

		// Set some basics
		_nameText.Term = "ACHIEVEMENT_" + achievementName.ToString().ToUpper();
		// For an enum value named Foo, the terms become "ACHIEVEMENT_FOO" and
		// "ACHIEVEMENT_FOO_DESCRIPTION".
		_descriptionText.Term = "ACHIEVEMENT_" + achievementName.ToString().ToUpper() + "_DESCRIPTION";
		_visual.sprite = image;

		// Get list of unlocked pickups and append the strings to a list
		string fullString = LocalizationManager.GetTranslation("UI_UNLOCK") + ": ";
		// numberFound counts the matches and also decides when a separator is needed. Two matching
		// pickups A and B give "<UI_UNLOCK translation>: A, B".
		int numberFound = 0;

		foreach(PickupData pickup in PickupManager.Instance._pickups)
		{
			if(pickup.MustHaveAchievement &&
				pickup.AchievementRequirement == achievementName)
			{
				if(numberFound > 0)
				{
					fullString += ", ";
				}
				fullString += LocalizationManager.GetTranslation(PickupManager.GetLocaleKey(pickup.ID));
				numberFound++;
			}
		}

		// Show that somehow oh dear
		if(numberFound > 0)
		{
			// With no matching pickups, the line is hidden so the bare prefix never shows.
			_unlocksText.text = fullString;
			_unlocksText.enabled = true;
		}
		else
		{
			_unlocksText.enabled = false;
		}

		// Pending tweens on the image are killed first, so an unfinished close fade cannot fight
		// this open fade.
		DOTween.Kill(m_image, false);
		m_image.DOFade(m_backgroundAlpha, 0.5f);

		m_animator.Play("InfoPopupIn");
		_buttonBar.SetInteractive(true);

		_canvasGroup.interactable = true;
		_canvasGroup.blocksRaycasts = true;

		// Focus on back
		if (_defaultStartObject)
		{
			StartCoroutine(SelectDefaultObjectNextFrame(_defaultStartObject));
		}
		else
		{
			EventSystem.current.SetSelectedGameObject(null);
		}

		_active = true;
	}

	public void Close()
	{
		_canvasGroup.interactable = false;
		_canvasGroup.blocksRaycasts = false;

		DOTween.Kill(m_image, false);
		m_image.DOFade(0.0f, 0.5f);

		m_animator.Play("InfoPopupOut");		
		_buttonBar.SetInteractive(false);

		// Focus on close button
		StartCoroutine(SelectDefaultObjectNextFrame(_previousButton));

		// Clearing the flag makes later Button_Back presses do nothing until the next Open.
		_active = false;

		Menus.Handbook.Instance.CloseModal();
	}

	public void Button_Back()
	{
		// Back is ignored while the panel is closed.
		if (_active == false) { return; }

		Close();
	}

	public void LeaveFinished()
	{
		
	}
}
