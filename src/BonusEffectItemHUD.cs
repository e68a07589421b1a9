/*
 * Shows one timed bonus effect as an icon with a fill image that drains from full to empty over
 * the effect's duration, then fades the icon out with DOTween and deactivates it. Setup must run
 * before TurnOn or TurnOff, because it caches the CanvasGroup that both fade.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BonusEffectItemHUD : MonoBehaviour
{
    public BonusEffectItemType m_effectType;

    [Header("Handles")]
    public Image m_item;
    public Image m_fill;

    private CanvasGroup m_canvasGroup;
    private float m_timer;
    private float m_maxTime;


	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
        // The countdown is frozen while the game is not in the playing state, so time spent
        // outside play does not drain the effect.
        if (!GameGlobals.Instance.IsPlaying())
        {
            return;
        }

        if (m_timer > 0)
        {
            m_timer -= Time.deltaTime;

            // Turn off and reset
            if (m_timer <= 0)
            {
                TurnOff();
            }

            // Update
            else
            {
                // Fill is the fraction of time left; for example, 3 of 6 seconds remaining gives
                // 0.5.
                m_fill.fillAmount = m_timer / m_maxTime;
            }
        }
	}

    public void Setup(Sprite Image, BonusEffectItemType EffectType)
    {
        m_effectType = EffectType;
        m_item.sprite = Image;
        gameObject.name = EffectType.ToString();

        m_canvasGroup = GetComponent<CanvasGroup>();
        // A new item starts hidden, with its timer zeroed and a fade-out queued.
        TurnOff();
    }

    public void TurnOn(float Timer)
    {
        gameObject.SetActive(true);

        m_timer = Timer;
        m_maxTime = Timer;
        // Killing any running fade first stops an earlier fade-out's completion callback from
        // deactivating the object after it has been turned back on.
        m_canvasGroup.DOKill();
        m_canvasGroup.DOFade(1, 0.5f);
        m_fill.fillAmount = 1;
    }

    public void TurnOff()
    {
        m_timer = 0;
        m_canvasGroup.DOKill();
        m_canvasGroup.DOFade(0, 0.5f).OnComplete(TurnOffObject);
    }

    void TurnOffObject()
    {
        gameObject.SetActive(false);
    }
}
