/*
 * Shows a modal text-entry dialog, collects one typed name and reports back through a callback.
 * SwitchOn stores the callback, resets the fields, and fades and pops the dialog in. It also turns
 * off player 0's keyboard maps so that typing does not drive game actions. The input field's
 * end-edit and value-changed events call UI_NameEntryFinished and UI_ValueChanged.
 * UI_NameEntryFinished records the text and whether it is valid, then closes the dialog through
 * SwitchOff before it invokes the callback. SwitchOff restores the keyboard maps only if SwitchOn
 * found at least one of them enabled.
 */
using DG.Tweening;
using I2.Loc;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Rewired;

public class NameEntry : MonoBehaviour
{
    public Transform m_dialogue;
    public TMP_InputField m_inputField;
    public TextMeshProUGUI m_characterLimit;
    public TextMeshProUGUI m_placeholder;
    public TextMeshProUGUI m_prefilledText;
    public string EnteredText { get; private set; }
    public bool TextEntryWasValid { get; private set; }
    private CanvasGroup m_canvasGroup;
    /// <summary>
    /// Set on each SwitchOn and invoked once the name is finished; it is not null-checked before
    /// the call.
    /// </summary>
    private OnNameEntryCompleteEvent m_onComplete;
    [Header("Debug")]
    [SerializeField] private string m_lastValue;
    private Player m_player;
    /// <summary>
    /// True only when SwitchOn disabled at least one enabled keyboard map, so SwitchOff knows
    /// whether to turn them back on.
    /// </summary>
    [SerializeField] private bool m_disabledKeyboard = false;

    private void Start()
    {
        ///// CHARACTER NAME ENTRY /////
        m_canvasGroup = GetComponent<CanvasGroup>();
        // Starts fully hidden and unclickable; SwitchOn is the only place that makes the dialog
        // interactable again.
        m_canvasGroup.alpha = 0;
        m_canvasGroup.blocksRaycasts = false;
        m_canvasGroup.interactable = false;
        this.gameObject.SetActive(false);
    }

    public void SwitchOn(OnNameEntryCompleteEvent OnComplete, int CharacterLimit, string PlaceholderText)
    {
        this.gameObject.SetActive(true);
        m_onComplete = OnComplete;
        // The translated text is a format string whose {0} receives the limit, so a limit of 12
        // fills in "12".
        m_characterLimit.text = string.Format(LocalizationManager.GetTranslation("UI_CHARACTER_LIMIT"), CharacterLimit);
        m_inputField.characterLimit = CharacterLimit;
        m_placeholder.text = PlaceholderText;
        m_prefilledText.text = string.Empty;
        m_inputField.text = string.Empty;
        // Reset to empty so the first typed character counts as growth and plays a typing sound.
        m_lastValue = m_prefilledText.text;

        // Kills any running fade first so a half-finished fade-out cannot fight the new fade-in.
        m_canvasGroup.DOKill();
        m_canvasGroup.DOFade(1, 0.5f);
        m_canvasGroup.blocksRaycasts = true;
        m_canvasGroup.interactable = true;
        m_dialogue.localScale = Vector3.zero;
        m_dialogue.DOKill();
        // The input field is only activated when the elastic pop-in completes, so typing starts
        // after the animation.
        m_dialogue.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutElastic).OnComplete(TurnOnTextField);

        m_disabledKeyboard = false;
        // Player 0 is fetched lazily and kept; if ReInput has no players yet the keyboard is left
        // untouched.
        if (m_player == null && ReInput.players != null)
        {
            m_player = ReInput.players.GetPlayer(0);
        }
        if (m_player != null)
        {
            foreach (ControllerMap map in m_player.controllers.maps.GetAllMaps(ControllerType.Keyboard))
            {
                if (map.enabled)
                {
                    m_disabledKeyboard = true;
                }
                // Every keyboard map is disabled, whether or not it was enabled before.
                map.enabled = false;
            }
        }
        
        if (AudioManager.Instance)
        {
           AudioManager.Instance.PlayTypingOpen();
        }
    }

    public void SwitchOff()
    {
        if (m_disabledKeyboard && m_player != null)
        {
            foreach (ControllerMap map in m_player.controllers.maps.GetAllMaps(ControllerType.Keyboard))
            {
                // Re-enables every keyboard map, including any that were already off when SwitchOn
                // ran.
                map.enabled = true;
            }
        }
        m_disabledKeyboard = false;
        
        m_canvasGroup.DOKill();
        m_canvasGroup.DOFade(0, 0.5f);
        m_dialogue.DOKill();
        m_dialogue.DOScale(Vector3.zero, 0.5f);
        m_canvasGroup.blocksRaycasts = false;
        m_canvasGroup.interactable = false;
        this.gameObject.SetActive(false);
    }

    public void UI_NameEntryFinished(string Name)
    {
        // Ignores end-edit events while the dialog is not interactable, which covers the time
        // before SwitchOn and after SwitchOff.
        if (!m_canvasGroup.interactable)
        {
            return;
        }

        Debug.Log("Name entered was : '" + Name + "' length: " + Name.Length);

        // Any non-empty name, spaces only included, counts as valid; empty text sets this to
        // false.
        TextEntryWasValid = true;

        if (String.IsNullOrEmpty(Name))
        {
            TextEntryWasValid = false;
        }
        if (Name == string.Empty)
        {
            TextEntryWasValid = false;
        }
        if (Name.Length == 0)
        {
            TextEntryWasValid = false;
        }

        EnteredText = Name;

        if (AudioManager.Instance)
        {
           AudioManager.Instance.PlayTypingEnd();
        }

        // Closing comes before the callback, so the callback sees EnteredText set, the dialog
        // inactive and the keyboard maps restored.
        SwitchOff();
        m_onComplete.Invoke();
    }

    public void UI_ValueChanged(string NewValue)
    {   
        if (AudioManager.Instance)
        {
            // Picks a sound from the length change: shorter plays delete, longer plays space or a
            // normal key by its last character ("ab" to "ab " plays space). An equal length plays
            // nothing.
            if (NewValue.Length < m_lastValue.Length)
            {
                AudioManager.Instance.PlayTypingDelete();
            }
            else if (NewValue.Length > m_lastValue.Length)
            {
                if (NewValue.Substring(NewValue.Length - 1) == " ")
                {
                    AudioManager.Instance.PlayTypingSpace();
                }
                else
                {
                    AudioManager.Instance.PlayTyping();
                }
            }
        }

        m_lastValue = NewValue;
    }
    
    private void TurnOnTextField()
    {
        m_inputField.ActivateInputField();
    }

    /// <summary>
    /// Parameterless callback; the result is read afterwards from EnteredText and
    /// TextEntryWasValid.
    /// </summary>
    public delegate void OnNameEntryCompleteEvent();
}
