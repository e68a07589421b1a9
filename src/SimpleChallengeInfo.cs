/*
 * Shows one challenge's progress bar, text, reward and claim button. Start records the background
 * width as the full bar length. ChallengeUpdated fills the bar and labels from a Challenge.
 * SetButtonState decides whether the claim object shows.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class SimpleChallengeInfo : MonoBehaviour
{
    [Header("Handles")]
    [Space(5.0f)]
    public RectTransform _background;
    public RectTransform _fill;
    [Space(5.0f)]
    public TextMeshProUGUI _titleText;
    public TextMeshProUGUI _progressText;
    [Space(5.0f)]
    public GameObject m_claimObject;
    [Space(5.0f)]
    public GameObject m_remainingObject;
    public TextMeshProUGUI m_remainingValue;
    [Space(5.0f)]
    public TextMeshProUGUI m_rewardValue;
    public GameObject[] m_rewardTypes;

    private float m_xSize;

    // Start is called before the first frame update
    void Start()
    {
        // The bar starts empty until the first ChallengeUpdated call.
        _fill.sizeDelta = new Vector2(0.0f, _fill.sizeDelta.y);
        m_xSize = _background.rect.size.x;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void ChallengeUpdated(Challenge Chal, bool UpdateButton)
    {
        float fill = Chal.progress / Chal.target;
        // Never below 5% so a challenge with no progress still shows a sliver, and never past
        // full: progress 3 of 10 gives 30% of the width.
        fill = Mathf.Clamp(fill, 0.05f, 1f);
        fill *= m_xSize;
        _fill.sizeDelta = new Vector2(fill, _fill.sizeDelta.y);

        if (Chal.flaggedAsCompleted)
        {
            _progressText.text = LocalizationManager.GetTranslation("UI_CHALLENGE_COMPLETE");
        }
        else
        {
            _progressText.text = Chal.progress + " / " + Chal.target;
        }
        

        // The translated title is a format string whose {0} receives the target.
        _titleText.text = string.Format(LocalizationManager.GetTranslation(ChallengeManager.Instance.GetTextKeyForChallenge(Chal)), Chal.target);
        
        if (m_rewardValue)
        {
            // Index 0 is the cash icon and index 1 is the icon for every other reward type; cash
            // is formatted as money, the rest as a plain number.
            if (Chal.rewardType == ChallengeReward.Cash)
            {
                m_rewardTypes[0].SetActive(true);
                m_rewardTypes[1].SetActive(false);
                    m_rewardValue.text = AWUtils.FormatMoney(Chal.rewardValue);
                }
            else
            {
                m_rewardTypes[0].SetActive(false);
                m_rewardTypes[1].SetActive(true);
                    m_rewardValue.text = Chal.rewardValue.ToString();
            }
        }

        if (m_remainingObject)
        {
            // The remaining-value display is always hidden here.
            m_remainingObject.SetActive(false);
        }

        // Without UpdateButton the claim button stays hidden even for a completed challenge.
        if (UpdateButton)
        {
            SetButtonState(Chal.flaggedAsCompleted);
        }
        else
        {
            SetButtonState(false);
        }
    }

    public void SetButtonState(bool On)
    {
        if (On)
        {
            m_claimObject.SetActive(true);
            if (m_remainingObject) m_remainingObject.SetActive(false);
        }
        else if (m_claimObject)
        {
            m_claimObject.SetActive(false);
        }
    }
}
