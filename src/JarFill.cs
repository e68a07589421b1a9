/*
 * Shows how full a jar is by resizing a mask's height between a minimum and maximum, and squashes
 * the jar briefly when bumped. CoinTopY is set by the top layer and read by falling coins.
 */
using UnityEngine;
using DG.Tweening;

public class JarFill : MonoBehaviour
{
    public RectTransform m_maskTransform;
    public float m_minFill;
    public float m_maxFill;
    public Transform m_coinPos;

    Vector3 m_bumpScale = new Vector3(1.2f, 1, 1);
    public float CoinTopY { get; set; }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SetFill(int CurrentAmount, int BaseAmount, int TargetAmount)
    {
        // Example: current 150, base 100, target 200 gives 0.5; with min 10 and max 110 the mask
        // is 60 high. Amounts past the target clamp to full.
        float percentage = (float)(CurrentAmount - BaseAmount) / (float)(TargetAmount - BaseAmount);
        percentage = Mathf.Clamp(percentage, 0, 1);
        float yPos = (percentage * (float)(m_maxFill - m_minFill)) + m_minFill;

        if (m_maskTransform)
        {
            m_maskTransform.sizeDelta = new Vector2(m_maskTransform.sizeDelta.x, yPos);
        }
    }

    public void BounceJar()
    {
        transform.DOKill();
        // Snapping wide first means every bump tweens from 1.2 width back to normal.
        transform.localScale = m_bumpScale;
        transform.DOScale(Vector3.one, 0.25f);
    }
}
