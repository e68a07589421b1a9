/*
 * Pops up a single text message that scales and fades in after a one-second delay. The message
 * stays for six seconds of unpaused time and then fades out. While any menu is open, the tweens on
 * the transform and canvas group are paused and the timer stops; both resume when the menus close.
 * Only one Instance is kept.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class RandomMessageHUD : MonoBehaviour
{
	public static RandomMessageHUD Instance;

	private CanvasGroup m_canvasGroup;
	private TextMeshProUGUI m_textMesh;
    private bool m_on;
    private float m_onTime;

    private bool m_paused;

    private void Awake()
    {
        if (Instance && Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
		m_canvasGroup = GetComponent<CanvasGroup>();
		m_textMesh = GetComponent<TextMeshProUGUI>();
        
		m_canvasGroup.alpha = 0.0f;
	}

	// Update is called once per frame
	void Update()
	{
        if (GameGlobals.Instance.InAnyMenu())
        {
            // Pauses only on the frame the menu opens, and the resume branch below likewise fires
            // only once when it closes.
            if (m_paused == false)
            {
                transform.DOPause();
                m_canvasGroup.DOPause();
            }
            m_paused = true;
            return;
        }
        else
        {
            if (m_paused == true)
            {
                transform.DOPlay();
                m_canvasGroup.DOPlay();
            }
            m_paused = false;
        }

		if (m_on == true && m_paused == false)
        {
            m_onTime += Time.deltaTime;
			// Six seconds, counted only while on and not paused.
			if (m_onTime >= 6.0f)
			{
				SwitchOff(false);
			}
        }
	}

    public void SwitchOn(string localisedString)
    {
        if(m_on == false)
        {
            m_on = true;
                        
            // Starts from scale zero so the elastic tween grows the text from nothing.
            transform.localScale = Vector2.zero;
			m_textMesh.text = localisedString;
			transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutElastic).SetDelay(1.0f).OnComplete(PlaySting);
			m_canvasGroup.DOFade(1.0f, 0.15f).SetEase(Ease.Linear).SetDelay(1.0f);
            m_onTime = 0;
        }
        else
        {
			// A message arriving while one is showing swaps the text and restarts the six seconds,
			// with no new animation.
			m_textMesh.text = localisedString;
			m_onTime = 0;
        }
    }

    public void SwitchOff(bool Immediate)
    {
        if(m_on == true)
        {
            m_on = false;

            float time = 1.0f;

            // Immediate uses a zero-length fade, so alpha drops in the same frame.
            if (Immediate)
            {
                time = 0.0f;
            }

            // Also kills a scale-in still running, so a message switched off early does not keep
            // growing.
            transform.DOKill();
            m_canvasGroup.DOKill();
            m_canvasGroup.DOFade(0.0f, time);
        }
	}


	void PlaySting()
	{
	}
}
