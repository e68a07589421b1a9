/*
 * Shows a modal closeup for one enemy type. Open fills in the kill count, description term and
 * name, places and scales the enemy holder, and starts Spine animations on either the first
 * skeleton graphic or all of them. The panel then fades in like the other closeups. Renaming goes
 * through NameEntry: Button_Rename turns the panel off and hands control over, and
 * NicknameEntryFinished stores or clears the nickname, refreshes the listing that opened the panel
 * and this panel, then turns the panel back on. The _active flag blocks Back and Rename while name
 * entry is running or the panel is closed.
 */
using DG.Tweening;
using I2.Loc;
using Rewired;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Menus;

[System.Serializable]
public class HandbookEnemyCloseUpPositionData
{
	/// <summary>
	/// The defaults place the enemy holder with no offset at unit scale.
	/// </summary>
	public Vector2 position = Vector2.zero;
	public Vector2 scale = Vector2.one;
}

public class HandbookEnemyCloseup : MonoBehaviour
{
	[Header("Handles")]
	public GameObject _defaultStartObject;
	public ControlContextButtonBar _buttonBar;
	public TextMeshProUGUI _nameText;
	public TextMeshProUGUI _originalNameText;
	public Localize _descriptionText;
	public TextMeshProUGUI _killsText;
	public SkeletonGraphic[] _visuals;
	public RectTransform _enemyHolder;
	public NameEntry _nameEntry;

	private CanvasGroup _canvasGroup;
	private GameObject _previousButton;
	private string _nickname;
	private EnemyTypeData _typeData;
	private HandbookEnemyListing _listing;
	private bool _active;
	private Player _player;
	private Image m_image;
	private float m_backgroundAlpha;
	/// <summary>
	/// Holds the name as last displayed; it becomes the starting text for name entry.
	/// </summary>
	private string m_currentDisplayName;
	private Animator m_animator;
	private Scrollbar m_scrollBar;

	void Start()
	{
		_canvasGroup = GetComponent<CanvasGroup>();
		// Unlike the other closeups, this one starts fully transparent. Open sets the alpha to 1
		// and LeaveFinished sets it back to 0.
		_canvasGroup.alpha = 0.0f;

		// Caches the first Scrollbar under this object, which Open resets each time.
		m_scrollBar = GetComponentInChildren<Scrollbar>();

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

	public void Open(HandbookEnemyListing listing, GameObject button, EnemyTypeData TypeData, SkeletonDataAsset SkeletonData, string InitialSkin, string InitialAnim, HandbookEnemyCloseUpPositionData PositionData, bool Group)
	{
		_listing = listing;
		_previousButton = button;
		_typeData = TypeData;
		// Kills are looked up by the enemy type's text ID string.
		int enemyKilled = StatManager.Instance.GetEnemyKilled(TypeData.GetTextID());
		_killsText.text = enemyKilled.ToString();
		_descriptionText.Term = TypeData.GetTextID() + "_DESCRIPTION";

		// Must come after _typeData is assigned, since the nickname lookup reads it.
		UpdateNicknameDisplay();

		_enemyHolder.localPosition = PositionData.position;
		_enemyHolder.localScale = PositionData.scale;

		for (int i = 0; i < _visuals.Length; i++)
		{
			// Index 0 is always shown and the others only for a group. With three visuals and
			// Group false, only _visuals[0] is enabled.
			if (i == 0 || Group == true)
			{
				// Enable
				_visuals[i].enabled = true;
				// Setup our actual skel graphic
				_visuals[i].skeletonDataAsset = SkeletonData;
				_visuals[i].initialSkinName = InitialSkin;
				// Reinitializes so the newly assigned data asset and skin take effect before the
				// animation is queued.
				_visuals[i].Initialize(true);
				// Set the starting animation
				Spine.TrackEntry entry = _visuals[i].AnimationState.AddAnimation(0, InitialAnim, true, 0.0f);
				// Seek offset in case there are multiple particles
				entry.TrackTime = UnityEngine.Random.Range(0.0f, entry.AnimationTime);
				entry.TimeScale = UnityEngine.Random.Range(0.9f, 1.1f);
			}
			else
			{
				_visuals[i].enabled = false;
			}
		}

		DOTween.Kill(m_image, false);
		m_image.DOFade(m_backgroundAlpha, 0.5f);

		m_animator.Play("InfoPopupIn");		
		_buttonBar.SetInteractive(true);

		_canvasGroup.interactable = true;
		_canvasGroup.blocksRaycasts = true;
		_canvasGroup.alpha = 1.0f;

		// Resets the description scroll position for every opened enemy.
		m_scrollBar.value = 1.0f;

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

		_active = false;

		Menus.Handbook.Instance.CloseModal();
	}

	public void NicknameEntryFinished()
	{
		// Check to see if we entered and don't do anything stupid
		if (_nameEntry.EnteredText == null ||
				_nameEntry.EnteredText == string.Empty ||
				_nameEntry.EnteredText == " " ||
				_nameEntry.TextEntryWasValid == false)
		{
			// Clear out any existing nickname
			EnemyManager.Instance.SetEnemyNickname(_typeData.type, string.Empty);
		}
		else if (_nameEntry.EnteredText == LocalizationManager.GetTranslation(_typeData.GetTextID()))
		{
			// If same as original name, don't choose a nickname
			EnemyManager.Instance.SetEnemyNickname(_typeData.type, string.Empty);
		}
		else
		{
			// Set up new nickname
			EnemyManager.Instance.SetEnemyNickname(_typeData.type, _nameEntry.EnteredText);		
		}

		// Update
		_listing.UpdateNickname();
		// The listing is refreshed first, then this panel, so both show the same name.
		UpdateNicknameDisplay();

		// Restores the input that Button_Rename turned off before handing over to name entry.
		_active = true;
		_buttonBar.SetInteractive(true);
	}

	public void Button_Back()
	{
		if (_active == false) { return; }

		Close();
	}

	public void Button_Rename()
	{
		if (_active == false) { return; }

		// Deactivating here makes Back and Rename ignored until NicknameEntryFinished runs.
		_active = false;
		_buttonBar.SetInteractive(false);

		// NicknameEntryFinished is passed as the callback, and the name currently shown becomes
		// the starting text.
		_nameEntry.SwitchOn(NicknameEntryFinished, 14, m_currentDisplayName);
	}

	public void LeaveFinished()
	{
		
		// Returns to the zero alpha set in Start, keeping the panel hidden until the next Open.
		_canvasGroup.alpha = 0.0f;
	}

	private void UpdateNicknameDisplay()
	{
		_nickname = EnemyManager.Instance.GetEnemyNickname(_typeData.type);
		// An empty nickname means none is set. Otherwise the nickname becomes the title and the
		// original translated name fills the "aka" line's format string.
		if (_nickname != string.Empty)
		{
			_originalNameText.text = string.Format(LocalizationManager.GetTranslation("UI_HANDBOOK_ENEMY_AKA"), LocalizationManager.GetTranslation(_typeData.GetTextID()));
			_originalNameText.gameObject.SetActive(true);
			_nameText.text = _nickname;
		}
		else
		{
			_nameText.text = LocalizationManager.GetTranslation(_typeData.GetTextID());
			_originalNameText.gameObject.SetActive(false);
		}
		// Cached after either branch, so renaming starts from exactly what is displayed.
		m_currentDisplayName = _nameText.text;
	}
}
