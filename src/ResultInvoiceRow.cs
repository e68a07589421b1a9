/*
 * Animates one invoice row into a job results screen. Setup fills in the text and colours and
 * schedules a fade and bounce whose delay grows with the row number. When the bounce starts, the
 * results holder is extended; when it completes, the row's value is added to the total.
 * ShowImmediately skips the animation but still runs each step, and flags make sure neither step
 * runs twice.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ResultInvoiceRow : MonoBehaviour
{
    public TextMeshProUGUI _name;
    public TextMeshProUGUI _value;
    public Sprite[] _backgroundSprites;
    public Color[] _textColours;

    private Image _background;
    private CanvasGroup _canvasGroup;
    private RectTransform _rectTransform;
    private Menus.JobResults _results;

    private int _myValue;
    private int _rowNumber;
    private bool _finished;
    private bool _holderUpdated;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void UpdateTotal()
    {
        // Guards against adding the same row twice when ShowImmediately and the tween completion
        // both reach here.
        if (_finished)
        {
            return;
        }

        _finished = true;

        // Rows with a value of zero or less add nothing to the total and play no total sound; the
        // last row still closes an invoice where nothing pays.
        if (_myValue > 0 || _rowNumber == Menus.JobResults.Instance.LastPayingRow)
        {
            Menus.JobResults.Instance.AddToTotal(_myValue, _rowNumber);
        }
    }

    void UpdateInvoiceHolder()
    {
        _holderUpdated = true;
        // Passes the y of the row's bottom edge, its anchored y minus its height.
        Menus.JobResults.Instance.UpdateInvoiceHolder(_rectTransform.anchoredPosition.y - _rectTransform.sizeDelta.y);
        
        if (_myValue > 0)
        {
            AudioManager.Instance.PlayInvoiceTotal();
        }
    }

    public void Setup(string Name, int Value, int BackCounter, int RowNumber)
    {
        // Set the row name
        _name.text = Name;

        if (_value)
        {
            _myValue = Value;
            _value.text = AWUtils.FormatMoney(Value);
        }

        // Sprite
        _background = GetComponent<Image>();
        if (_background)
        {
            // BackCounter indexes both arrays, so each of them needs at least BackCounter + 1
            // entries.
            _background.sprite = _backgroundSprites[BackCounter];
            _name.color = _textColours[BackCounter];
            if (_value)
            {
                _value.color = _textColours[BackCounter];
            }
        }
        
        _rowNumber = RowNumber;
        
        _rectTransform = GetComponent<RectTransform>();

        // Showing the row
        _canvasGroup = GetComponent<CanvasGroup>();
        _canvasGroup.alpha = 0;

        // Each row starts half a second after the one before, after a 1 second lead: row 0 at
        // 1.0s, row 2 at 2.0s.
        float delay = RowNumber * 0.5f + 1.0f;
        _canvasGroup.DOFade(1, 0.5f).SetDelay(delay);
        transform.localScale = Vector2.zero;
        transform.DOScale(Vector2.one, 0.5f).SetEase(Ease.OutBounce).OnStart(UpdateInvoiceHolder).OnComplete(UpdateTotal).SetDelay(delay);
        _finished = false;
        _holderUpdated = false;
    }

    public void ShowImmediately()
    {
        // Killing the tweens stops their OnStart and OnComplete, so both steps are called by hand
        // below if still pending.
        transform.DOKill();
        _canvasGroup.DOKill();
        if (!_holderUpdated)
        {
            UpdateInvoiceHolder();
        }
        transform.localScale = Vector2.one;
        _canvasGroup.alpha = 1;
        UpdateTotal();
    }
}
