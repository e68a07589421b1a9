/*
 * Drives one perk card on the level-up screen. Hover and selection events only pass the slot
 * number to LevelUpScreenHUD, and Select applies the highlighted or plain look. SetData fills text
 * and icon from a bonus and resets the card to its plain look; PlayerSelected, PlayerDidntSelect
 * or PunchIn play the end of a choice. Colours and icons come from the HUD singleton, which must
 * exist before Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using TMPro;
using I2.Loc;

public class LevelUpBonusItemSlot : MonoBehaviour, IPointerEnterHandler, ISelectHandler
{
    /// <summary>
    /// Shared duration for colour fades and the end-of-choice tweens.
    /// </summary>
    const float FADE_TIME = 0.5f;

    [Header("Handles")]
    public TextMeshProUGUI _title;
    public TextMeshProUGUI _description;
    public Image _voteCountBackground;
    public TextMeshProUGUI _voteCount;
    public TextMeshProUGUI _voteInstruction;
    public Image _icon;

    [Header("Values"), Space(5)]
    public int _slotNumber;

    /// Private Members
    Image _background;

    /// <summary>
    /// A negative perk keeps the negative background in both looks.
    /// </summary>
    bool _negative;
    /// <summary>
    /// Tracks the applied look so Select restarts tweens only on a real change.
    /// </summary>
    bool _selected = false;
    RectTransform _rectTransform;
    CanvasGroup _canvasGroup;

    void Start()
    {
        _background = GetComponent<Image>();
        _rectTransform = GetComponent<RectTransform>();
        _canvasGroup = GetComponent<CanvasGroup>();

        SwitchOff();
    }

    public void OnPointerEnter(PointerEventData _data)
    {
        LevelUpScreenHUD.Instance.HighlightSlot(_slotNumber);
    }

    public void OnSelect(BaseEventData _data)
    {
        LevelUpScreenHUD.Instance.SelectSlot(_slotNumber);
    }

    public void SetData(PlayerBonus Bonus)
    {
        // Keys come from the bonus ID in upper case, so an ID printing as Speed reads PERK_SPEED
        // and PERK_SPEED_DESCRIPTION.
        _title.text = LocalizationManager.GetTranslation("PERK_"+Bonus.ID.ToString().ToUpper());
        int count = BonusState.Instance.GetBonusUseCount(Bonus);
        // Passes count + 1, so a bonus used once shows level 2.
        if (count > 0) _title.text += " " + AWUtils.ToRoman(count + 1);
        _description.text = LocalizationManager.GetTranslation("PERK_" + Bonus.ID.ToString().ToUpper() + "_DESCRIPTION");
        _negative = Bonus.Negative;
        // The icon array is indexed by the category's integer value and needs one entry per
        // category.
        _icon.sprite = LevelUpScreenHUD.Instance._perkIcons[(int)Bonus.Category];

        _rectTransform.DOKill();
        // Zero-length tweens instantly undo any scale or fade left from a previous choice.
        _rectTransform.DOScale(Vector2.one, 0);

        if (!_canvasGroup)
        {
            _canvasGroup = GetComponent<CanvasGroup>();
        }
        _canvasGroup.DOKill();
        _canvasGroup.DOFade(1, 0);
        // PlayerSelected lifts the card out of parent CanvasGroup fading; this puts it back.
        _canvasGroup.ignoreParentGroups = false;

        // SwitchOff does not update _selected, so the flag is cleared here so that a later
        // Select(true) applies.
        SwitchOff();
        _selected = false;
    }
    public void Select(bool val)
    {
        if (_selected != val)
        {
            if (val)
            {
                SwitchOn();
            }
            else
            {
                SwitchOff();
            }

            _selected = val;
        }
    }

    public void ButtonClicked()
    {
        LevelUpScreenHUD.Instance.SelectSlot(_slotNumber);
    }

    public void PlayerDidntSelect()
    {
        _rectTransform.DOKill();
        _rectTransform.DOScale(Vector2.zero, FADE_TIME);
    }
    public void PlayerSelected()
    {
        _rectTransform.DOKill();
        _rectTransform.DOLocalMove(Vector2.zero, FADE_TIME);
        // Moves the chosen card to its parent's centre at 1.4 times size, with ignoreParentGroups
        // keeping its alpha independent of parent groups.
        _rectTransform.DOScale(1.4f, FADE_TIME);

        _canvasGroup.ignoreParentGroups = true;
    }

    public void PunchIn()
    {
        _rectTransform.DOKill();
        // The card flies to the player's body centre over 0.5 s while swelling to twice size in
        // 0.1 s; PunchInStage2 then shrinks it over 0.4 s, so both finish together.
        _rectTransform.DOMove(PlayerControls.Instance.CentreBody, FADE_TIME);
        _rectTransform.DOScale(2, 0.1f).SetEase(Ease.OutCubic).OnComplete(PunchInStage2);
    }

    void PunchInStage2()
    {
        _rectTransform.DOScale(Vector2.zero, 0.4f).SetEase(Ease.InQuad);
    }

    void SwitchOn()
    {
        // Killing tweens on every target stops a still-running SwitchOff from overriding these
        // colours.
        _background.DOKill();
        _icon.DOKill();
        _title.DOKill();
        _description.DOKill();
        _rectTransform.DOKill();

        if (!_negative) _background.DOColor(LevelUpScreenHUD.Instance._backgroundSelected, FADE_TIME);
        else _background.DOColor(LevelUpScreenHUD.Instance._backgroundNegative, FADE_TIME);
        _icon.DOColor(LevelUpScreenHUD.Instance._iconSelected, FADE_TIME);
        _title.DOColor(LevelUpScreenHUD.Instance._textSelected,FADE_TIME);
        _description.DOColor(LevelUpScreenHUD.Instance._textSelected, FADE_TIME);
        _rectTransform.DOScale(Vector2.one * 1.1f, 1.0f).SetEase(Ease.OutElastic);
    }
    void SwitchOff()
    {
        _background.DOKill();
        _icon.DOKill();
        _title.DOKill();
        _description.DOKill();
        _rectTransform.DOKill();

        if(!_negative) _background.DOColor(LevelUpScreenHUD.Instance._backgroundDeselected, FADE_TIME);
        else _background.DOColor(LevelUpScreenHUD.Instance._backgroundNegative, FADE_TIME);
        _icon.DOColor(LevelUpScreenHUD.Instance._iconDeselected,FADE_TIME);
        _title.DOColor(LevelUpScreenHUD.Instance._textDeselected, FADE_TIME);
        _description.DOColor(LevelUpScreenHUD.Instance._textDeselected, FADE_TIME);
        _rectTransform.DOScale(Vector2.one, 1.0f).SetEase(Ease.OutElastic);
    }
}
