using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// One line of the in-game invoice under the score. Lines sit in rows from the top; when a new line
/// pushes the list past its rows, the top line leaves and the others move up one.
/// </summary>
public class IngameInvoiceItem : MonoBehaviour
{
    /// <summary>
    /// The value ScoreHUD passes to the first line when it moves the lines up.
    /// </summary>
    private const int TOP_OF_LIST = -999;

    [Header("Handles")]
    public Image m_background;
    public TextMeshProUGUI m_name;
    public TextMeshProUGUI m_value;

    [Header("Values")]
    public float m_rowHeight = 40.0f;
    public float m_moveTime = 0.25f;

    private RectTransform m_rectTransform;
    private CanvasGroup m_canvasGroup;
    private int m_index;
    private bool m_leaving;

    public void SetUp(int Index, int Score, string Name, Color Colour)
    {
        // Set up straight after Instantiate, before Start.
        m_rectTransform = GetComponent<RectTransform>();
        m_canvasGroup = GetComponent<CanvasGroup>();

        m_index = Index;
        m_leaving = false;

        m_name.text = Name;
        m_value.text = AWUtils.FormatMoney(Score);
        m_value.color = Colour;
        m_background.sprite = ScoreHUD.Instance.GetBackgroundSprite();

        m_rectTransform.anchoredPosition = new Vector2(0.0f, -m_index * m_rowHeight);
        m_canvasGroup.alpha = 0.0f;
        m_canvasGroup.DOFade(1.0f, m_moveTime);

        ScoreHUD.Instance.ExpandInvoice(true);
    }

    /// <summary>
    /// Takes the row of the line above (TOP_OF_LIST for the first line) and returns this line's new
    /// row for the line below. The top line leaves, and a line already leaving keeps no row.
    /// </summary>
    public int MoveUp(int RowAbove)
    {
        if (m_leaving)
        {
            return RowAbove;
        }

        if (RowAbove == TOP_OF_LIST)
        {
            Leave();
            return -1;
        }

        m_index = RowAbove + 1;
        m_rectTransform.DOKill();
        m_rectTransform.DOAnchorPos(new Vector2(0.0f, -m_index * m_rowHeight), m_moveTime);

        return m_index;
    }

    private void Leave()
    {
        m_leaving = true;

        m_rectTransform.DOKill();
        m_rectTransform.DOAnchorPos(new Vector2(0.0f, m_rowHeight), m_moveTime);
        // Taken off the list only once gone, since ScoreHUD is still walking the list.
        m_canvasGroup.DOFade(0.0f, m_moveTime).OnComplete(Gone);
    }

    private void Gone()
    {
        ScoreHUD.Instance.RemoveInvoiceItem(this);
        Destroy(gameObject);
    }
}
