using TMPro;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// A pooled pop-up: the amount rises from where it was earned, then lands on the invoice, which
/// adds it to the score. ScoreHUD reuses it once it is inactive again.
/// </summary>
public class FloatingScoreHUD : MonoBehaviour
{
    [Header("Values")]
    public float m_floatHeight = 40.0f;
    public float m_floatTime = 1.0f;

    private TMP_Text m_text;

    public void AnimateFloatUp(Vector2 Position, int Score, string Name, Color Colour)
    {
        // Fetched here because the pool activates and uses a floater in the same frame.
        if (!m_text)
        {
            m_text = GetComponentInChildren<TMP_Text>();
        }

        transform.DOKill();
        transform.position = Position;

        m_text.text = AWUtils.FormatMoney(Score);
        m_text.color = Colour;

        transform.DOMoveY(Position.y + m_floatHeight, m_floatTime).SetEase(Ease.OutQuad).OnComplete(() => Landed(Score, Name, Colour));
    }

    private void Landed(int Score, string Name, Color Colour)
    {
        ScoreHUD.Instance.AddInvoiceItem(Score, Name, Colour);
        gameObject.SetActive(false);
    }
}
