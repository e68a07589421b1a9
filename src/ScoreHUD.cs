/*
 * Shows the total score, a pool of floating score pop-ups and an invoice panel of recent items.
 * The panel has a short height and a tall expanded one. ExpandInvoice grows the panel and shows
 * the divider. Update shrinks it again after a close timer runs out, and the timer does not count
 * while any menu is open. AddInvoiceItem adds a row, restarts that timer, passes the score to the
 * game's total and may play a sound. Only one Instance is kept.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ScoreHUD : MonoBehaviour
{
	public static ScoreHUD Instance;
	
	public bool Expanded { get; private set; }

	/// <summary>
	/// Floaters created up front; AddFloatingScore adds more when all of them are busy.
	/// </summary>
	private const int INITIAL_POOL_SIZE = 10;
    private const int SHORT_SIZE = 100;
    private const int LONG_SIZE = 220;

    private const int MAX_INVOICE_ITEMS = 3;

	public Transform _floaterHolder;
	public FloatingScoreHUD scorePrefab;

	public TextMeshProUGUI _totalScore;
    public Image _upperDivider;
    
    public Sprite[] _invoiceBackgrounds;
    private RectTransform _rectTransform;
    private int _backgroundToUse;

	public IngameInvoiceItem _invoiceItemPrefab;
    public Transform _invoiceHolder;
    public bool _testExpand;

    private float _closeTimer = 0;
    public float _timeUntilClose = 3.0f;

	private List<FloatingScoreHUD> scoreFloats = new List<FloatingScoreHUD>();
    private List<IngameInvoiceItem> _invoiceItems = new List<IngameInvoiceItem>();

    private void Awake()
    {
        if (Instance && Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        _rectTransform = GetComponent<RectTransform>();

        // Starts collapsed at the short height, with the divider hidden at once.
        _rectTransform.sizeDelta = new Vector2(_rectTransform.sizeDelta.x, SHORT_SIZE);
        Expanded = false;
        _upperDivider.DOFade(0, 0);

        for (int i = 0; i < INITIAL_POOL_SIZE; i++)
        {
			FloatingScoreHUD floater = Instantiate<FloatingScoreHUD>(scorePrefab, transform.position, transform.rotation);
            // Passing false keeps the prefab's local layout under the holder.
            floater.transform.SetParent(_floaterHolder, false);
            scoreFloats.Add(floater);
        }
    }

	// Update is called once per frame
	void Update()
	{
        if (GameGlobals.Instance.InAnyMenu())
        {
            return;
        }
		if (Expanded)
        {
            // Collapses once the timer reaches zero. The timer is refreshed by ExpandInvoice(true)
            // and by each new invoice item.
            if (_closeTimer <= 0.0f)
            {
                ExpandInvoice(false);
            }
            else
            {
                _closeTimer -= Time.deltaTime;
            }
        }
	}

    public void SetScore(int Score)
    {
        _totalScore.text = AWUtils.FormatMoney(Score);
    }

	public FloatingScoreHUD AddFloatingScore(Vector2 Position, int Score, string Name, Color Colour)
    {
        FloatingScoreHUD floater = null;
        // Reuses the first inactive floater. Entries that have been destroyed test false and are
        // skipped.
        for(int i = 0; i < scoreFloats.Count; i++)
        {
            FloatingScoreHUD scorer = scoreFloats[i];
            if(scorer)
            {
                if(!scorer.gameObject.activeSelf)
                {
                    floater = scorer;
                    break;
                }
            }
        }

        // When every floater is active, a new one is made and kept, so the pool grows but never
        // shrinks.
        if(floater == null)
        {
			floater = Instantiate<FloatingScoreHUD>(scorePrefab, transform.position, transform.rotation);
            floater.transform.SetParent(_floaterHolder, false);
            scoreFloats.Add(floater);
        }

        if (floater)
        {
            floater.gameObject.SetActive(true);
            floater.AnimateFloatUp(Position, Score, Name, Colour);
        }
        else
        {          
            Debug.Log(" floating score manager is fuckign up");
        }


        return floater;
    }

    public void ExpandInvoice(bool Expand)
    {
        if(Expand)
        {
            // Refreshes the timer even when already expanded, so repeated requests keep the panel
            // open.
            _closeTimer = _timeUntilClose;
        }

        if (Expand == Expanded)
        {
            return;
        }



        if (Expand)
        {
            _rectTransform.DOSizeDelta(new Vector2(_rectTransform.sizeDelta.x, LONG_SIZE), 0.5f);
            _upperDivider.DOFade(1, 0.5f);
        }
        else
        {
            _rectTransform.DOSizeDelta(new Vector2(_rectTransform.sizeDelta.x, SHORT_SIZE), 0.5f);
            _upperDivider.DOFade(0, 0.5f);
        }
        Expanded = Expand;
    }

    public Sprite GetBackgroundSprite()
    {
        // Advances before reading, so with three sprites the calls return indices 1, 2, 0, 1 and
        // so on. With one sprite it always returns index 0.
        _backgroundToUse += 1;
        if (_backgroundToUse >= _invoiceBackgrounds.Length)
        {
            _backgroundToUse = 0;
        }
        return _invoiceBackgrounds[_backgroundToUse];
    }

    public void RemoveInvoiceItem(IngameInvoiceItem Item)
    {
        // Drops the item from the list only; the item's object is not destroyed here.
        _invoiceItems.Remove(Item);
    }

	public void AddInvoiceItem(int Score, string Name, Color Colour)
    {
		IngameInvoiceItem item = Instantiate<IngameInvoiceItem>(_invoiceItemPrefab, Vector2.zero, transform.rotation);
		item.transform.SetParent(_invoiceHolder, false);
        // The item's index is the count before it is added, so the first item gets 0.
        item.SetUp(_invoiceItems.Count, Score, Name, Colour);
        _invoiceItems.Add(item);
		// Past three items, MoveUp runs on each item in list order. It starts from -999 and passes
		// each returned value on to the next item.
		if (_invoiceItems.Count > MAX_INVOICE_ITEMS)
		{
			int seed = -999;
            for(int i = 0; i < _invoiceItems.Count; i++)
            {
                seed = _invoiceItems[i].MoveUp(seed);
            }
		}

        // Restarts the close timer without expanding the panel.
        _closeTimer = _timeUntilClose;

        GameGlobals.Instance.AddScore(Score, Colour);

        // The sound plays only for items not named INVOICE_CASH, and only while IsDebugTurnedOff
        // is false.
        if (Name != "INVOICE_CASH" && GameplayHUD.Instance.IsDebugTurnedOff == false)
        {
			AudioManager.Instance.PlayInvoiceMoney();

		}
    }
}
