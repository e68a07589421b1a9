/*
 * Resizes this rect so that its height follows the canvas height while its original aspect ratio
 * stays the same. The original size is captured on the first scale, and Update rescales whenever
 * the canvas height changes.
 */
using UnityEngine;

public class OfficeBackgroundScaler : MonoBehaviour
{
    public RectTransform m_canvasRect;
    private RectTransform m_rectTransform;
    private float m_canvasHeight;
    private float m_rectOriginalHeight;
    private float m_rectOriginalWidth;

    // Start is called before the first frame update
    void Start()
    {
        UpdateScale();
    }

    private void Update()
    {
        if (m_canvasRect.rect.height != m_canvasHeight)
        {
            UpdateScale();
        }
    }

    private void UpdateScale()
    {
        if (m_rectTransform == null)
        {
            m_rectTransform = GetComponent<RectTransform>();
            m_rectOriginalHeight = m_rectTransform.rect.height;
            m_rectOriginalWidth = m_rectTransform.rect.width;
            Debug.Log("******* " + gameObject.name + " height " + m_rectOriginalHeight + " width " + m_rectOriginalWidth);
        }

        m_canvasHeight = m_canvasRect.rect.height;
        // Example: original 2400x1080 and canvas height 540 give scale 0.5, so the size becomes
        // 1200x540.
        float scaleAmount = m_canvasHeight / m_rectOriginalHeight;
        m_rectTransform.sizeDelta = new Vector2(m_rectOriginalWidth * scaleAmount, m_rectOriginalHeight * scaleAmount);
    }
}
