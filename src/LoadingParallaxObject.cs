/*
 * Scrolls one tile of a looping parallax layer left; once it is a full width off the left it jumps
 * ahead by the whole row and picks a new random look. Day and night share an index so paired
 * sprites match, and TriggerNight crossfades to night.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.UI;


public class LoadingParallaxObject : MonoBehaviour
{
    public Image m_nightImage;
    public Sprite[] m_daySpriteVariations;
    public Sprite[] m_nightSpriteVariations;

    public int m_tiles = 3;
    public float m_speed;
    private Vector2 m_anchorPos;
    private Vector2 m_anchorPosOffset;
    private RectTransform m_rectTransform;
    private Image m_dayImage;

    void Start()
    {
        m_nightImage.DOFade(0, 0);
        m_rectTransform = GetComponent<RectTransform>();
        m_dayImage = GetComponent<Image>();

        PickNewTiles();
        m_anchorPos = m_rectTransform.anchoredPosition;
    }

    void Update()
    {
        m_anchorPos.x -= (m_speed * Time.deltaTime);
        if (m_anchorPos.x < -m_rectTransform.sizeDelta.x)
        {
            // Example: width 400 with 3 tiles, x at -401 becomes 799, behind the other two tiles.
            m_anchorPos.x += (m_rectTransform.sizeDelta.x * m_tiles);
            PickNewTiles();
        }

        m_rectTransform.anchoredPosition = m_anchorPos;
    }

    public void TriggerNight(float tweenTime)
    {
        if (m_nightImage)
        {
            m_nightImage.DOKill();
            m_nightImage.DOFade(1, tweenTime);
            // Day waits half the time before fading, so it stays solid under the night image early
            // on.
            m_dayImage.DOFade(0, tweenTime * 0.5f).SetDelay(tweenTime * 0.5f);
        }
    }

    private void PickNewTiles()
    {
        if (m_daySpriteVariations.Length == 0)
        {
            return;
        }

        int index = Random.Range(0, m_daySpriteVariations.Length);
        m_dayImage.sprite = m_daySpriteVariations[index];
        if (m_nightImage)
        {
            // The shared index means night variations must be at least as many as day ones.
            m_nightImage.sprite = m_nightSpriteVariations[index];
        }
    }
}
