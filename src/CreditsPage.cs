/*
 * Fades one credits page in or out over half a second and plays its team animation on every
 * switch; Initialise must run first to fetch the CanvasGroup.
 */
using DG.Tweening;
using UnityEngine;

public class CreditsPage : MonoBehaviour
{
    public float m_displayTime;
    public CreditsTeam m_team;

    private CanvasGroup m_canvasGroup;

    public void Switch(bool On)
    {
        // Killing the running fade first stops an earlier fade from fighting the new one.
        m_canvasGroup.DOKill();
        m_canvasGroup.DOFade(On ? 1 : 0, 0.5f);

        if (m_team)
        {
            m_team.SwitchOn();
        }
    }

    public void Initialise()
    {
        Setup();
        m_canvasGroup.alpha = 0;
    }

    void Setup()
    {
        this.gameObject.SetActive(true);
        m_canvasGroup = GetComponent<CanvasGroup>();
    }
}
