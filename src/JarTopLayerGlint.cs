/*
 * Places a glint at a random point along the top layer at Start and after each animation ends,
 * alternating sides; example: width 200 gives up to 75 right, then up to 75 left.
 */
using UnityEngine;

public class JarTopLayerGlint : MonoBehaviour
{
    public RectTransform m_targetTransform;
    float m_posNeg;
    void Start()
    {
        m_posNeg = 0.75f;
        PickRandomPosition();
    }

    public void AnimationFinished()
    {
        PickRandomPosition();
    }

    private void PickRandomPosition()
    {
        transform.localPosition = new Vector2(m_targetTransform.localPosition.x + Random.Range(0, m_targetTransform.sizeDelta.x * 0.5f) * m_posNeg,
             m_targetTransform.localPosition.y);
        m_posNeg *= -1;
    }
}
