/*
 * Slides a status panel between its layout position and an exit position. Start saves the layout
 * position as the enter target and snaps the panel to the exit position, so Start must have run
 * before SwitchOn or SwitchOff.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PlayerStatusHUD : MonoBehaviour
{
	public Vector2 m_exitPosition;
    private Vector2 m_enterPosition;
    
	private RectTransform m_rectTransform;

    // Use this for initialization
    void Start()
    {
        m_rectTransform = GetComponent<RectTransform>();

		m_enterPosition = m_rectTransform.anchoredPosition;
		m_rectTransform.anchoredPosition = m_exitPosition;
    }
    
	public void SwitchOn(float delay)
	{
		PlayerXPHUD.Instance.UpdateJobTitle();

		m_rectTransform.DOKill();
		m_rectTransform.DOAnchorPos(m_enterPosition, 0.5f).SetDelay(delay);
    }
    
	public void SwitchOff()
	{
		m_rectTransform.DOKill();
		m_rectTransform.DOAnchorPos(m_exitPosition, 0.5f);
    }
}
