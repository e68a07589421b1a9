using TMPro;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// The job clock for the Speed Demon bonus: the time played so far, the rush bonus it would pay
/// now, and the most it can pay.
/// </summary>
public class JobTimeHUD : MonoBehaviour
{
    public static JobTimeHUD Instance;

    [Header("Handles")]
    public TextMeshProUGUI m_timeText;
    public TextMeshProUGUI m_bonusText;
    public TextMeshProUGUI m_maxBonusText;

    private CanvasGroup m_canvasGroup;
    private bool m_on;

    private void Awake()
    {
        if (Instance && Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }
        Instance = this;
    }

    private void Start()
    {
        m_canvasGroup = GetComponent<CanvasGroup>();
        // Only hidden here if nothing turned it on before its first frame.
        if (!m_on)
        {
            m_canvasGroup.alpha = 0.0f;
        }
    }

    private void Update()
    {
        if (!m_on || GameGlobals.Instance.InAnyMenu())
        {
            return;
        }

        m_timeText.text = AWUtils.FormatToMinutesSeconds((int)GameGlobals.Instance.MissionTime);
        m_bonusText.text = AWUtils.FormatMoney(GameGlobals.Instance.GetRushBonus());
    }

    public void TurnOn()
    {
        if (!m_canvasGroup)
        {
            m_canvasGroup = GetComponent<CanvasGroup>();
        }

        m_on = true;
        SetMaxBonus();

        m_canvasGroup.DOKill();
        m_canvasGroup.DOFade(1.0f, 0.5f);
    }

    /// <summary>
    /// Shows the job's full rush bonus at the current Speed Demon multiplier.
    /// </summary>
    public void SetMaxBonus()
    {
        RushBonusDef rush = GameGlobals.Instance.SharedState.GameSetup.jobParams.Difficulty.RushBonus;
        int max = Mathf.RoundToInt(rush.Bonus * BonusState.Instance.m_Data.SpeedDemonMultiplier);

        m_maxBonusText.text = AWUtils.FormatMoney(max);
    }
}
