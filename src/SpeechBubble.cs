/*
 * Shows a speech bubble that follows a target in world space and supplies its localised lines.
 * SetUp fills in the text and colour, restarts the pop-in scale and fade-out tweens, and stores a
 * target plus offset. LateUpdate keeps the bubble on that target until the fade ends and SwitchOff
 * deactivates it. GetRandomSpeech maps a speech type to a key prefix and picks one numbered
 * variant at random through I2 Localization.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SpeechBubble : MonoBehaviour
{
    [Header("Handles")]
    public TextMeshProUGUI myText;
    public Image m_bubble;
    public Image m_arrow;
    private Transform targetTransform;
    private Vector2 myOffset;

    /// <summary>
    /// The counts in the trailing comments match the Max passed for each case in GetRandomSpeech.
    /// </summary>
    public enum SpeechType
    {
        ST_PlayerPromoted,          //6x
        ST_PlayerDamaged,           //6x
        ST_PlayerNewItem,           //5x
        ST_PlayerNewEnemy,          //5x
        ST_GhostCaptured,           //6x
        ST_HostageRescued,     //7x (use custom environment e.g. street, mansion, hospital)
        ST_Clippy,                  //5x
        ST_PlayerHarshLanguage,     //3x
        ST_PlayerBossReaction,      //1x
        ST_BerylSpawn,              //4x
        ST_BerylDespawn,            //3x
        ST_BerylCatch,              //3x
        ST_BerylEscape,             //4x
        ST_AssistantLaugh
    }

    /// <summary>
    /// Seconds a bubble lasts: shown for 5 s, then a 0.5 s fade.
    /// </summary>
    public const float SpeechTime = 5.5f;

    private CanvasGroup myCanvasGroup;
    private RectTransform myRectTransform;

    /// <summary>
    /// LateUpdate runs after every Update, so the bubble is placed after its target has moved that
    /// frame.
    /// </summary>
    private void LateUpdate()
    {
        UpdatePos();
    }

    public void SetUp(Transform Target, Vector2 Offset, string Text, Color Colour)
    {
        targetTransform = Target;
        myOffset = Offset;
        myText.text = Text;
        if (!myCanvasGroup) { myCanvasGroup = GetComponent<CanvasGroup>(); }
        // Killing earlier tweens lets the bubble be set up again mid-fade. The alpha snaps to 1,
        // then fades to 0 over 0.5 s after a 5 s delay, which matches SpeechTime, and the object
        // is then deactivated through SwitchOff.
        myCanvasGroup.DOKill();
        myCanvasGroup.DOFade(1f, 0f);
        myCanvasGroup.DOFade(0f, 0.5f).SetDelay(5f).OnComplete(SwitchOff);

        if (!myRectTransform) { myRectTransform = GetComponent<RectTransform>(); }
        myRectTransform.DOKill();
        // The bubble starts at a tenth of full size and bounces each axis back to 1 over one
        // second.
        myRectTransform.localScale = new Vector2(0.1f, 0.1f);
        myRectTransform.DOScaleX(1f, 1f).SetEase(Ease.OutBounce);
        myRectTransform.DOScaleY(1f, 1f).SetEase(Ease.OutBounce);

        m_bubble.color = Colour;
        m_bubble.DOFade(0.76f, 0f);
        // The arrow copies the bubble's colour so both pieces match.
        m_arrow.color = m_bubble.color;

        // Places the bubble at once rather than waiting for the next LateUpdate.
        UpdatePos();
    }

    public void SwitchOff()
    {
        gameObject.SetActive(false);
    }

    public static string GetRandomSpeech(SpeechType Speech)
    {
        switch (Speech)
        {
            case SpeechType.ST_PlayerPromoted:
                return GetTranslatedRandomKey(6, "SP_P_PROMO_");

            case SpeechType.ST_PlayerNewItem:
                return GetTranslatedRandomKey(5, "SP_P_ITEM_");

            case SpeechType.ST_PlayerNewEnemy:
                return GetTranslatedRandomKey(5, "SP_P_ENEMY_");

            case SpeechType.ST_PlayerDamaged:
                return GetTranslatedRandomKey(6, "SP_P_HURT_");

            case SpeechType.ST_GhostCaptured:
                return GetTranslatedRandomKey(6, "SP_P_CATCH_");

            case SpeechType.ST_HostageRescued:
                // The key includes the job's environment in upper case, so an environment value X
                // gives SP_H_RESCUE_X_ followed by two digits.
                return GetTranslatedRandomKey(7, "SP_H_RESCUE_" + GameGlobals.Instance.SharedState.GameSetup.jobParams.Environment.ToString().ToUpper() + "_");

            case SpeechType.ST_Clippy:
                return GetTranslatedRandomKey(5, "SP_CLIPPY_");

            case SpeechType.ST_PlayerHarshLanguage:
                return GetTranslatedRandomKey(3, "SP_HARSH_");

            case SpeechType.ST_PlayerBossReaction:
                // This case always uses one fixed line from the new-enemy set instead of a random
                // one.
                return I2.Loc.LocalizationManager.GetTranslation("SP_P_ENEMY_02");

            case SpeechType.ST_BerylSpawn:
                return GetTranslatedRandomKey(4, "SP_B_SPAWN_");

            case SpeechType.ST_BerylDespawn:
                return GetTranslatedRandomKey(3, "SP_B_DESPAWN_");

            case SpeechType.ST_BerylCatch:
                return GetTranslatedRandomKey(3, "SP_B_CATCH_");

            case SpeechType.ST_BerylEscape:
                return GetTranslatedRandomKey(4, "SP_B_ESCAPE_");

            // Any type without a case, such as ST_AssistantLaugh, returns this fixed text.
            default:
                return "blah blah blah blah";
        }
    }

    private void UpdatePos()
    {
        // The RectTransform is fetched lazily here too, since LateUpdate can run before SetUp ever
        // has.
        if (!myRectTransform) { myRectTransform = GetComponent<RectTransform>(); }

        // With no target, or a destroyed one, the bubble stays where it last was.
        if(targetTransform)
        {
            myRectTransform.position = targetTransform.position + (Vector3)myOffset;
        }
    }

    /// <summary>
    /// Random.Range with ints excludes Max, so Max 6 gives 0 to 5. Formatting with 00 turns
    /// SP_P_HURT_ plus 3 into the key SP_P_HURT_03.
    /// </summary>
    private static string GetTranslatedRandomKey(int Max, string Prefix)
    {
        return I2.Loc.LocalizationManager.GetTranslation(Prefix + Random.Range(0, Max).ToString("00"));
    }
}
