/*
 * Shows an icon that slides in from the left and a bar that fades in while a tracked amount is
 * above zero. Reset sets the maximum. SetValue clamps the amount, resizes the fill and turns the
 * bar and icon on or off. Hiding the icon also hides the bar. The two want-flags hold the last
 * requested states, so repeated requests return early without restarting tweens.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PlayerTwoHUD : MonoBehaviour
{
    [Header("Icon")] 
	public RectTransform m_icon;

	[Header("Bar")] 
	public CanvasGroup m_barCanvas;
	public RectTransform m_fill;
	public float m_minScaleValue = 0.0f;
	public float m_maxScaleValue = 1.0f;

    private float m_fullAmount;
	private float m_currentAmount;

    private bool m_wantToBeVisible;
    private bool m_wantBarToBeVisible;

    private void Start()
    {
        m_icon.DOKill();
        m_icon.anchoredPosition = new Vector2(-85.0f, m_icon.anchoredPosition.y);
        m_barCanvas.alpha = 0;
    }

    public void Visible(bool On)
    {
        if(On == m_wantToBeVisible)
        {
            return;
        }

        m_wantToBeVisible = On;
        
        // Tells the bonus panel about each real change in visibility, because same-state calls
        // have already returned.
        BonusEffectPanelHUD.Instance.SetBerylHUD(On);

        
		m_icon.DOKill();

		if(On)
		{
			m_icon.DOAnchorPosX(0.0f, 0.25f).SetEase(Ease.OutBounce);
		}
		else
		{
            TurnBarOn(false);
            m_icon.DOAnchorPosX(-85.0f, 0.25f);
        }

    }

    public void Reset(float Max)
    {
        m_fullAmount = Max;
        SetValue(0, false);
    }


    public void SetValue(float Value, bool Interpolate)
    {
        m_currentAmount = Mathf.Clamp(Value, 0, m_fullAmount);
        // Maps the amount onto a width between the min and max values. For example, 5 of 10 with
        // min 0 and max 200 gives 100.
        float nextValue = (m_currentAmount / m_fullAmount) * (m_maxScaleValue - m_minScaleValue) + m_minScaleValue;
        float time = 0.25f;

        if(Interpolate != true)
        {
            time = 0;
        }

        m_fill.DOSizeDelta(new Vector2(nextValue, m_fill.sizeDelta.y), time);

        // A positive value also slides the icon in. A value of zero hides only the bar and leaves
        // the icon where it is.
        if(Value > 0.0f)
        {
            TurnBarOn(true);
            Visible(true);
        }
        else
        {
            TurnBarOn(false);
        }
    }

    public void TurnBarOn(bool On)
    {
        if (On == m_wantBarToBeVisible)
        {
            return;
        }

        m_wantBarToBeVisible = On;

		m_barCanvas.DOKill();
		if (On)
		{
			m_barCanvas.DOFade(1.0f, 0.25f);
		}
		else
		{
			m_barCanvas.DOFade(0.0f, 0.25f);
        }
    }
}
