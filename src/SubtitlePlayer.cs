/*
 * Shows localized subtitle lines one after another against a timer that Play starts. Each entry's
 * text is shown from its start time until its end time, then hidden before the next entry is
 * checked. Entries must be in time order, because the index moves on only once the current entry's
 * end time has passed.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class SubtitlePlayer : MonoBehaviour
{
    [System.Serializable]
    public struct SubtitleData
    {
        public string m_textKey;
        public float m_startTime;
        public float m_endTime;
    }

    [Space(5), Header("Data")]
    public SubtitleData[] m_subtitleData;

    [Space(5), Header("Debug")]
    [SerializeField]
    int m_currentIndex;
    [SerializeField]
    float m_timer;
    [SerializeField]
    bool m_playing;
    [SerializeField]
    bool m_currentDisplayed;

    CanvasGroup m_canvasGroup;
    TextMeshProUGUI m_text;

    private void Start()
    {
        if (m_canvasGroup == null)
        {
            m_canvasGroup = GetComponent<CanvasGroup>();
        }
        m_canvasGroup.alpha = 0;
    }

    private void Update()
    {
        if (m_playing)
        {
            m_timer += Time.deltaTime;
            // At a 2.0 end time, the frame on which the timer reaches 2.0 hides the line and moves
            // to the next entry; after the last entry, playback stops.
            if (m_timer >= m_subtitleData[m_currentIndex].m_endTime)
            {
                m_canvasGroup.alpha = 0;
                m_currentDisplayed = false;
                m_currentIndex++;
                if (m_currentIndex >= m_subtitleData.Length)
                {
                    Stop();
                }
            }
            // The displayed flag fetches each translation once. The index check covers the frame
            // on which the last entry has just ended.
            if (m_currentIndex < m_subtitleData.Length && m_timer >= m_subtitleData[m_currentIndex].m_startTime && !m_currentDisplayed)
            {
                m_currentDisplayed = true;
                m_canvasGroup.alpha = 1;
                m_text.text = LocalizationManager.GetTranslation(m_subtitleData[m_currentIndex].m_textKey);
            }
        }
    }

    public void Play()
    {
        m_playing = true;
        m_timer = 0;
        m_currentIndex = 0;
        m_currentDisplayed = false;
        // Components are looked up here as well, so Play works even if it is called before Start.
        if (m_canvasGroup == null)
        {
            m_canvasGroup = GetComponent<CanvasGroup>();
        }
        if (m_text == null)
        {
            m_text = GetComponentInChildren<TextMeshProUGUI>();
        }
    }

    public void Stop()
    {
        m_playing = false;
        if (m_canvasGroup != null)
        {
            m_canvasGroup.alpha = 0;
        }
    }
}
