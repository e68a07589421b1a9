/*
 * Shows a modal closeup for one pickup, filled from play statistics. The description appears only
 * after the item has been used, the reclaim value only after it has been reclaimed, and the rarity
 * label and colour come from the pickup's rarity. The found count is the number collected. Fading,
 * animation, input gating and focus handling follow the same Open and Close pattern as the other
 * closeups, and Close tells the handbook that the modal is finished.
 */
using DG.Tweening;
using I2.Loc;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Menus;

public class HandbookItemCloseup : MonoBehaviour
{
	[Header("Handles")]
	public GameObject _defaultStartObject;
	public ControlContextButtonBar _buttonBar;
	public Localize _nameText;
	public Localize _descriptionText;
	public TextMeshProUGUI _valueText;
	public TextMeshProUGUI _foundText;
	public TextMeshProUGUI _rarityText;
	public Image _visual;
	public Image _visualOutline;

	[Header("Rarity Colours")]
	public Color[] _rarityColours;

	private CanvasGroup _canvasGroup;
	private GameObject _previousButton;
	private bool _active;
	private Player _player;

	// Visual
	private Image m_image;
	/// <summary>
	/// Authored background alpha, saved in Start so Open can fade back to it after the instant fade
	/// to zero.
	/// </summary>
	private float m_backgroundAlpha;
	private Animator m_animator;

	void Start()
	{
		_canvasGroup = GetComponent<CanvasGroup>();
		_canvasGroup.alpha = 1.0f;

		m_image = GetComponent<Image>();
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
		yield return new WaitForEndOfFrame();
		if (ControlContextManager.Instance.UsingMouseAndKeyboard == false)
		{
			EventSystem.current.SetSelectedGameObject(button);
		}
	}

	public void Open(GameObject button, PickupID ItemID, Sprite ItemSprite, Sprite OutlineSprite)
	{
		_previousButton = button;

		_nameText.Term = PickupManager.GetLocaleKey(ItemID);
		// An item that has never been used shows the generic unknown text instead of its
		// description.
		if (StatManager.Instance.GetItemUsed(ItemID) > 0)
		{
			_descriptionText.Term = PickupManager.GetLocaleKey(ItemID) + "_DESCRIPTION";
		}
		else
		{
			_descriptionText.Term = "UI_HANDBOOK_UNKNOWN";
		}

		// There are three outcomes. Never reclaimed shows the unknown text. Reclaimed with a value
		// above 0 shows the formatted money. Reclaimed with a value of 0 or less shows the "none"
		// text.
		if (StatManager.Instance.GetItemReclaimed(ItemID) > 0)
		{
			int Value = (PickupManager.Instance.GetPickupReclaimValue(ItemID));
			if (Value > 0)
			{
				_valueText.text = string.Format(LocalizationManager.GetTranslation("UI_HANDBOOK_ITEMS_RECLAIM"), AWUtils.FormatMoney(Value));
			}
			else
			{
				_valueText.text = string.Format(LocalizationManager.GetTranslation("UI_HANDBOOK_ITEMS_RECLAIM"), LocalizationManager.GetTranslation("UI_HANDBOOK_ITEMS_RECLAIM_NONE"));
			}
		}
		else
		{
			_valueText.text = string.Format(LocalizationManager.GetTranslation("UI_HANDBOOK_ITEMS_RECLAIM"), LocalizationManager.GetTranslation("UI_HANDBOOK_UNKNOWN"));
		}
		PickupRarity rarity = PickupManager.Instance.GetRarityForPickup(ItemID);
		// For a rarity named Rare, the key is "UI_ITEM_RARITY_RARE".
		_rarityText.text = LocalizationManager.GetTranslation("UI_ITEM_RARITY_" + rarity.ToString().ToUpper());
		_rarityText.color = _rarityColours[(int)rarity];
		_foundText.text = StatManager.Instance.GetItemCollected(ItemID).ToString();
		_visual.sprite = ItemSprite;
		_visualOutline.sprite = OutlineSprite;

		DOTween.Kill(m_image, false);
		// Kills any running close fade before fading the background back to its saved alpha.
		m_image.DOFade(m_backgroundAlpha, 0.5f);

		m_animator.Play("InfoPopupIn");
		_buttonBar.SetInteractive(true);

		_canvasGroup.interactable = true;
		_canvasGroup.blocksRaycasts = true;

		// Focus on back
		if (_defaultStartObject)
		{
			// Focus is deferred to the end of the frame and applied only for controller users.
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
		// Focus on close button
		StartCoroutine(SelectDefaultObjectNextFrame(_previousButton));

		// Clearing the flag makes Button_Back ignored until the next Open.
		_active = false;
		_buttonBar.SetInteractive(false);

		Menus.Handbook.Instance.CloseModal();
	}

	public void Button_Back()
	{
		// Back does nothing while the panel is closed.
		if (_active == false) { return; }

		Close();
	}

	public void LeaveFinished()
	{
		
	}
}
