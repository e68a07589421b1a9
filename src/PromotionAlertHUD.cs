/*
 * Keeps an alert at the player's promotion alert position each frame. It shows the alert with a
 * sound and a delayed fade-in when the player becomes promotable. After the fade completes,
 * ShowTutorial sets a flag so the promotion tutorial is shown every frame. When promotion is no
 * longer possible, the alert is hidden at once and the flag is cleared.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PromotionAlertHUD : MonoBehaviour
{
    public GameObject m_AlertUI;

    private CanvasGroup m_buttonCanvasGroup;
    
    private bool m_showTutorial;

    void Start()
    {
        m_buttonCanvasGroup = m_AlertUI.GetComponent<CanvasGroup>();
        
        m_buttonCanvasGroup.alpha = 0.0f;
        m_AlertUI.SetActive(false);
    }

    void Update()
    {
        transform.position = PlayerControls.Instance.PromotionAlertPosition();

        if (m_showTutorial == true)
        {
            TutorialOverlay.Instance.DisplayTutorial(TutorialOverlay.Tutorial.TU_promotion, transform.position, TutorialOverlay.HighlightSize.Medium);
        }
        
        if (m_AlertUI.activeSelf)
        {
            if (!PlayerControls.Instance.CanBePromoted)
            {
                m_buttonCanvasGroup.DOKill();
                // A zero-length fade resets alpha at once, so the next showing fades in from
                // nothing.
                m_buttonCanvasGroup.DOFade(0.0f, 0.0f);
                m_AlertUI.SetActive(false);
                m_showTutorial = false;
            }
        }
        else if (PlayerControls.Instance.CanBePromoted)
        {
			AudioManager.Instance.PlayPromotionEarned();

			m_buttonCanvasGroup.DOKill();
            m_buttonCanvasGroup.DOFade(1.0f, 0.5f).SetDelay(0.5f).OnComplete(ShowTutorial);
            m_AlertUI.SetActive(true);
            // Repositions again after activation, so the alert appears at the current spot in the
            // same frame.
            transform.position = PlayerControls.Instance.PromotionAlertPosition();
        }
    }

    void ShowTutorial()
    {
        m_showTutorial = true;
    }
}
