/*
 * Keeps the jar's top layer on the fill mask's top edge each frame and reports its world height to
 * JarFill as CoinTopY, where coins stop falling. Every tenth change of mask height mirrors the
 * layer horizontally.
 */
using UnityEngine;
using UnityEngine.UI;

public class JarTopLayerPosition : MonoBehaviour
{
    public RectTransform m_maskTransform;
    public JarFill m_jarFill;

    RectTransform m_rectTransform;
    float m_oldYPos;
    int m_posChangeCount;
    void Start()
    {
        m_rectTransform = GetComponent<RectTransform>();
        m_oldYPos = m_maskTransform.sizeDelta.y;
    }

    void Update()
    {
        if (m_maskTransform.sizeDelta.y != m_oldYPos)
        {
            m_oldYPos = m_maskTransform.sizeDelta.y;
            m_posChangeCount++;
            if (m_posChangeCount > 9)
            {
                m_posChangeCount = 0;
                m_rectTransform.localScale = new Vector3(-m_rectTransform.localScale.x, m_rectTransform.localScale.y, 1);
            }
        }
        m_rectTransform.localPosition = new Vector2(m_rectTransform.localPosition.x, m_maskTransform.sizeDelta.y);
        // Updated every frame after the move, so the coin landing line follows the fill.
        m_jarFill.CoinTopY = m_rectTransform.position.y;
    }
}
