/*
 * Builds the end-of-job invoice screen from SharedState.LastResults and animates it. Start fills
 * the environment artwork, then pushes one row per bonus, capture, rescue, recovery, rush,
 * pension, cash and billable entry into _invoiceHolder, numbering rows and remembering the last
 * row that pays. AddToTotal raises the shown total for each amount, fires pop-up money and fades
 * in money piles, and once its index reaches LastPayingRow it stamps the invoice paid and enables
 * the button bar. After the stamp and shake finish, Update turns vertical input into scrolling;
 * before the button bar is enabled, a submit, cancel or click skips the row reveal.
 */
using System.Collections.Generic;
using UnityEngine;
using Manager;
using DG.Tweening;
using UnityEngine.UI;
using I2.Loc;
using UnityEngine.SceneManagement;
using Rewired;
using Random = UnityEngine.Random;
using TMPro;

namespace Menus
{
    public class JobResults : GameSceneBase {

        [Header("Prefabs")]
        public ResultInvoiceRow _invoiceRowPrefab;
        public ResultInvoiceRow _invoiceHeaderPrefab;

        [Space(10)]
        [Header("Handles")]
        public Image m_background;
        public Image[] m_foreground;
        public Transform _invoiceHolder;
        public ScrollRect _scrollRect;
        public TextMeshProUGUI _totalText;
        public CanvasGroup[] _moneyPile;
        public Image _fadeImage;
        public RectTransform _paidStamp;
        public RectTransform _wholeInvoice;
        public GameObject _emailCapture;
        public Transform m_popUpMoneyHolder;
        public ControlContextButtonBar m_buttonBar;

        [Space(10)]
        [Header("Sprites")]
        public Sprite[] m_sprites;

        [Space(10)]
        [Header("Values")]
        public float _playerScrollMult = 0.1f;

        private Player _player;
        private List<ResultInvoiceRow> _lines;
        /// <summary>
        /// Toggles between 0 and 1 after each non-header row and is handed to Setup, so headers
        /// never change the alternation.
        /// </summary>
        private int _rowBackgroundCount;
        private RectTransform _totalRect;
        private int _runningTotal;
        private int _runningRowCounter;   // Keeps track of which line we're on.
        public int LastPayingRow { get; private set; }   // The last row that adds to the total (the last row when none does); once it's done, we're done.
        private bool _interactive;
        private RectTransform _invoiceHolderRect;
        private CanvasGroup _paidStampGroup;
        private float _scrollRectHeight;
        private bool _doingEmailCapture;
        private bool _finishing;
        private InvoicePopUpMoney[] m_popUpMoney;
        /// <summary>
        /// Number of pop-up money objects fired so far; firing stops at 20, and money piles can
        /// only fade in after that.
        /// </summary>
        private int m_popUpMoneyDone;
        private int m_nextPopUpIndex;
        /// <summary>
        /// Collects the same amounts as _runningTotal, but is updated after the money pile check,
        /// so during the check the difference between them is the current call's amount.
        /// </summary>
        private int m_popUpMoneyTriggerTotal;
        /// <summary>
        /// Money added but not yet turned into pop-ups; each pop-up uses up one m_popUpMoneyStep
        /// from it.
        /// </summary>
        private int m_popUpMoneyTotal;
        private int m_popUpMoneyStep;

        public static JobResults Instance;

        // Ignore this. 
        private class Line {
            public string Title;
            public int Cost;
            public bool Header;
            public Line(){}
            public Line(string title, int cost, bool header){
                Title = title;
                Cost = cost;
                Header = header;
            }
        }

        public override void Awake(){
            // A duplicate destroys itself before base.Awake, so only the first instance registers
            // and runs the base setup.
            if(Instance && Instance != this){
                DestroyImmediate(this.gameObject);
                return;
            }
            Instance = this;
            base.Awake();
        }

        private void Start()
        {
            // The email capture panel is reset to full opacity, stretched to its parent and
            // unscaled, then hidden.
            _emailCapture.GetComponent<CanvasGroup>().alpha = 1f;
            RectTransform rectTransform = _emailCapture.GetComponent<RectTransform>();
            rectTransform.offsetMin = Vector2.zero;
            rectTransform.offsetMax = Vector2.zero;
            rectTransform.localScale = Vector3.one;
            _emailCapture.SetActive(false);

            m_popUpMoney = m_popUpMoneyHolder.GetComponentsInChildren<InvoicePopUpMoney>();

            if(EnvironmentManager.Instance) {
                
                m_background.sprite = EnvironmentManager.Instance.EndGraphics.background;
                // Every foreground image is hidden first and shown again only when the environment
                // gives a non-null sprite at the same index, so images past the supplied pieces
                // stay hidden.
                for(int i=0; i<m_foreground.Length; i++) {
                    m_foreground[i].gameObject.SetActive(false);
                    if(i >= EnvironmentManager.Instance.EndGraphics.foregroundPieces.Length) {
                        continue;
                    }
                    if(m_foreground[i] != null && EnvironmentManager.Instance.EndGraphics.foregroundPieces[i] != null) {
                        m_foreground[i].sprite = EnvironmentManager.Instance.EndGraphics.foregroundPieces[i];
                        m_foreground[i].SetNativeSize();
                        m_foreground[i].gameObject.SetActive(true);
                    }
                }
                // Called only after the background and foreground sprites have been copied.
                EnvironmentManager.Instance.NoLongerNeeded();
            }
            
            if(GameManager == null) {
                LinkStandAlonePatch();
            }
            GameManager.EnableMenuCamera(true);
            if(AudioManager.Instance) {
                AudioManager.Instance.StartPlaying(AudioManager.Playlists.PL_Results);
            }

            GameOverResults result = SharedState.LastResults;

            for(int i=0; i<_moneyPile.Length; i++) {
                _moneyPile[i].alpha = 0f;
            }

            _invoiceHolderRect = _invoiceHolder.GetComponent<RectTransform>();
            _paidStampGroup = _paidStamp.GetComponent<CanvasGroup>();
            _paidStampGroup.alpha = 0;
            // PushLine advances this counter, so it must be reset before any row is pushed.
            _runningRowCounter = 0;

            rectTransform = _scrollRect.GetComponent<RectTransform>();
            _scrollRectHeight = rectTransform.rect.height;

            _totalRect = _totalText.GetComponent<RectTransform>();
            _runningTotal = 0;
            // The total starts at zero and only grows through AddToTotal.
            _totalText.SetText(AWUtils.FormatMoney(_runningTotal));

            _fadeImage.gameObject.SetActive(true);
            _fadeImage.color = Color.black;
            // The screen starts black and fades to clear over 0.5s after a 1s delay; Update waits
            // for this fade before allowing a skip.
            _fadeImage.DOFade(0, 0.5f).SetDelay(1f);


            _lines = new List<ResultInvoiceRow>();
            
            // Complete bonus
            if(result.OverallResult == GameOverResults.Overall.COMPLETE) {

                var lineResult = LocalizationManager.GetTranslation("INVOICE_HEADER_COMPLETE");

                PushLine(lineResult, result.CompleteBonus);
            }
            
            // Captures
            if(result.CaptureLog != null && result.CaptureLog.Count > 0) {

                var lineResult = LocalizationManager.GetTranslation("INVOICE_HEADER_CAPTURES");

                // A header has cost 0, so it never becomes LastPayingRow.
                PushLine(lineResult, 0, true);

                for(int i=0; i<result.CaptureLog.Count; i++) {
                    CaptureRecord record = result.CaptureLog[i];
                    PushLine(EnemyManager.Instance.GetEnemyCurrentName(record.Type) + " x " + record.Count, record.Money);
                }
            }

            // Rescues
            
            if(SharedState.GameSetup.jobParams.Difficulty.Type == JobType.Rescue) {
                var lineResult = LocalizationManager.GetTranslation("INVOICE_HEADER_RESCUES");

                PushLine(lineResult, 0, true);

                lineResult = "x " + result.RescueTotal; 
                PushLine(lineResult, result.RescueValue);
            }
            

            // Recovered objects

            if(result.RecoveredItems.Count > 0) {
                var lineResult = LocalizationManager.GetTranslation("INVOICE_HEADER_RECOVERY");
                PushLine(lineResult, 0, true);
                for(int i=0; i<result.RecoveredItems.Count; i++) {
                    RecoveredItem item = result.RecoveredItems[i];
                    lineResult = LocalizationManager.GetTranslation(item.LocaleKey);
                    PushLine(lineResult, item.Cost);
                }
            }

            // Time bonus

            if(result.RushBonus > 0) {
                var lineResult = LocalizationManager.GetTranslation("INVOICE_HEADER_RUSH");
                PushLine(lineResult, 0, true);
                // For example, MissionTime 125 gives minutes 2 and seconds 5, shown as "2:05".
                int minutes = result.MissionTime / 60;
                int seconds = result.MissionTime % 60;
                string time = minutes + ":" + seconds.ToString("D2");
                lineResult = string.Format(LocalizationManager.GetTranslation("INVOICE_TIME_BONUS"), time);
                PushLine(lineResult, result.RushBonus);
            }

            // Pension
            if(result.Pension > 0){
                var lineResult = LocalizationManager.GetTranslation("INVOICE_HEADER_PENSION");
                PushLine(lineResult, 0, true);
                lineResult = LocalizationManager.GetTranslation("INVOICE_PENSION_BONUS");
                PushLine(lineResult, result.Pension);
            }

            var misc = LocalizationManager.GetTranslation("INVOICE_HEADER_MISC");

            // The miscellaneous header is always pushed, even with no cash or billables under it,
            // so the counter ends at 2 or more.
            PushLine(misc, 0, true);

            if(result.CashInHand > 0) {
                var lineResult = LocalizationManager.GetTranslation("INVOICE_CASH");
                PushLine(lineResult, result.CashInHand);
            }
            
            for(int i=0; i<result.ComedyBillables.Count; i++) {
                
                ComedyBillable billable = result.ComedyBillables[i];
                string lineResult = LocalizationManager.GetTranslation(billable.LocaleKey);
                
                PushLine(lineResult, billable.Cost);
            }

            // Zero means no pushed row had a positive cost, so the final row number is used as the
            // finishing row instead.
            if(LastPayingRow == 0) {
                LastPayingRow = _runningRowCounter;
            }

            // Money needed for the first pop-up; it grows after each pop-up fires.
            m_popUpMoneyStep = 250;
            m_popUpMoneyDone = 0;
            // Pop-ups start at a random slot so the first burst doesn't always appear in the same
            // place.
            m_nextPopUpIndex = Random.Range(0, m_popUpMoney.Length);

            MousePointer.Instance.Hide(false);
            // The bar stays non-interactive until AddToTotal reaches LastPayingRow, which also
            // lets Update offer the skip.
            m_buttonBar.SetInteractive(false, true);;

            // Stop whatever game/job may be going on.
            SteamRichPresence.Instance.ClearPresence();
        }

        void Update(){

            // The player is fetched lazily once Rewired has players; the frame that fetches it
            // does nothing else.
            if(_player == null) {
                if(ReInput.players != null) {
                    _player = ReInput.players.GetPlayer(0);
                }
                return;
            }

            if(_interactive){
                float verticalChange = _player.GetAxis("Move Vertical");
                // With the default multiplier 0.1, a full axis push moves 10% of the scroll range
                // each frame.
                _scrollRect.verticalNormalizedPosition += verticalChange * _playerScrollMult;
            } else {
                if(!m_buttonBar.Interactive) {
                    // Check to see if screen is fully faded, and if so, listen for a key and skip this part
                    if(_fadeImage.color.a < 0.1f) {
                        if(_player.GetButtonDown("UISubmit") || _player.GetButtonDown("UICancel") || _player.GetButtonDown("UILMB")) {
                            SkipInvoice();
                        }
                    }
                }
            }

        }

        public void SkipInvoice() {
            Debug.Log("skippy");
            // Once the button bar is interactive the invoice has finished, so skipping does
            // nothing.
            if(m_buttonBar.Interactive || _lines == null) {
                return;
            }
            foreach(ResultInvoiceRow line in _lines) {
                line.ShowImmediately();
            }
        }

        public void OnClickNext() {
            // Guards against a second click saving again and changing scene twice.
            if(_finishing) {
                return;
            }
            _finishing = true;
            AudioManager.Instance.PlayUISelect();
            SaveManager.RequestSave(true);
            GameManager.ChangeScene(Scenes.Ratings);
        }

        public void OnClickCancel() {
            // Only acts while _doingEmailCapture is true; otherwise the click is ignored.
            if(_doingEmailCapture) {
                AudioManager.Instance.PlayUISelect();
                SaveManager.RequestSave(true);
                GameManager.ChangeScene(Scenes.JobSelect);
            }
            
        }

        public void AddToTotal(int Amount, int Index) {
            _runningTotal += Amount;
            // The running punch tween is killed and the scale reset so quick successive amounts
            // restart the punch from normal size.
            _totalRect.DOKill();
            _totalRect.localScale = Vector2.one;
            _totalRect.DOPunchScale(Vector3.one * 0.25f, 0.25f, 1, 1f);
            _totalText.SetText(AWUtils.FormatMoney(_runningTotal));

            if(m_popUpMoneyDone < 20) {
                m_popUpMoneyTotal += Amount;
                int velocityIndex = 0;
                // The total must be strictly greater than the step; an amount equal to it fires
                // nothing until more is added.
                if(m_popUpMoneyTotal > m_popUpMoneyStep) {
                    while(m_popUpMoneyTotal > m_popUpMoneyStep && m_popUpMoneyDone < 20) {
                        m_popUpMoneyTotal -= m_popUpMoneyStep;
                        int i = m_nextPopUpIndex;
                        if(m_popUpMoney[i].Fired) {
                            // From the planned slot, walks forward and wraps to the first pop-up
                            // not yet fired.
                            while(m_popUpMoney[i].Fired) {
                                i++;
                                if(i >= m_popUpMoney.Length) {
                                    i = 0;
                                }
                            }
                        } 
                        m_popUpMoney[i].Fire(this, velocityIndex);

                        // Jumps ahead by a fifth of the pool plus one, e.g. 20 pop-ups give a
                        // stride of 5, spreading successive pop-ups apart.
                        m_nextPopUpIndex = i + (m_popUpMoney.Length / 5 + 1);
                        if(m_nextPopUpIndex >= m_popUpMoney.Length) {
                            m_nextPopUpIndex -= m_popUpMoney.Length;
                        }
                        // Starting at 250 the steps run 325, 422, 548, 712, 925, 1202, then 1562
                        // is capped to 1500.
                        m_popUpMoneyStep = (int) (m_popUpMoneyStep * 1.3f);    // Next money step is multiplied by 1.3 and then converted to int
                        if(m_popUpMoneyStep > 1500) {
                            // Stop that!
                            m_popUpMoneyStep = 1500;
                        }
                        // Counts pop-ups fired within this one call, starting at 0, and is passed
                        // to Fire.
                        velocityIndex++;
                        m_popUpMoneyDone++; 
                    }
                }
                
            }

            if(m_popUpMoneyDone >= 20) {
                for(int i=0; i<_moneyPile.Length; i++) {
                    // Since the difference equals the current amount, pile i appears when i*5000
                    // is below it; an amount of 12000 reveals piles 0, 1 and 2, and pile 0 shows
                    // for any positive amount.
                    if(((i)*5000) < (_runningTotal-m_popUpMoneyTriggerTotal)) {
                        if(_moneyPile[i].alpha < 0.1f) {
                            _moneyPile[i].DOKill();
                            _moneyPile[i].DOFade(1f, 0.5f);
                        }
                    }
                }
            }

            m_popUpMoneyTriggerTotal += Amount;

            // Rows are numbered by PushLine, so an index at or past LastPayingRow marks the final
            // paying row.
            if(Index >= LastPayingRow){
                Debug.Log("That was the last one");
                _paidStamp.localScale = Vector2.one * 3f;
                // The stamp drops from three times its size to normal over 0.25s after a 1s delay,
                // whooshing at the start and shaking the invoice at the end.
                _paidStamp.DOScale(Vector2.one, 0.25f).SetEase(Ease.Linear).SetDelay(1f)
                    .OnStart(PlayWhoosh).OnComplete(ShakeInvoice);
                _paidStampGroup.DOFade(1, 0.1f).SetDelay(1f);
                // Only logs a mismatch between the animated sum and the recorded score; the shown
                // total is left as it is.
                if(_runningTotal != SharedState.LastResults.Score) {
                    Debug.Log("UH OH THEY DON'T MATCH! _runningTotal: " + _runningTotal + " LastResults.Score: " + SharedState.LastResults.Score);
                }
                ShowNextButton();
            }
        }

        public void UpdateInvoiceHolder(float YPos){
            // Ratio is how far down the holder YPos sits, inverted: a holder 2000 high with YPos
            // -1000 gives 0.5.
            float ratio = 1-Mathf.Abs(YPos / _invoiceHolderRect.sizeDelta.y);
            // Scrolling starts only once the position is lower than one viewport height, so early
            // rows don't move the view.
            if(Mathf.Abs(YPos) > _scrollRectHeight){    //If height of the scrollview
                _scrollRect.DOKill();
                _scrollRect.DOVerticalNormalizedPos(ratio, 0.25f);
            }
        }

        public void ResetAutoAttract() {

        }

        private void ShakeInvoice(){
            _wholeInvoice.localScale = Vector2.one * 0.8f;
            // The invoice bounces from 80% back to full size, and only after that does
            // MakeInteractive hand scrolling to the player.
            _wholeInvoice.DOScale(Vector2.one, 0.25f).SetEase(Ease.OutBounce).OnComplete(MakeInteractive);
            AudioManager.Instance.PlayInvoiceThud();
        }

        private void PlayWhoosh() {
            AudioManager.Instance.PlayQuickSwoosh();
        }

        private void MakeInteractive() {
            // From now on Update scrolls with input instead of watching for a skip.
            _interactive = true;
        }

        private void ShowNextButton() {
            // Checked so that repeated calls don't reapply the interactive state.
            if(!m_buttonBar.Interactive) {
                m_buttonBar.SetInteractive(true);
            }
        }

        private void PushLine(string title, int cost, bool header = false){
            ResultInvoiceRow row;
            if(header){
                row = Instantiate(_invoiceHeaderPrefab, Vector2.zero, transform.rotation);
                // A header takes two row numbers and a plain row one; a complete bonus row gets 1,
                // a following captures header 3 and its first capture 4.
                _runningRowCounter += 2;
            } else {
                row = Instantiate(_invoiceRowPrefab, Vector2.zero, transform.rotation);
                _runningRowCounter++;
            }
            if(cost > 0) {
                // Any positive cost moves the finishing row forward to this row.
                LastPayingRow = _runningRowCounter;
            }
            // The row gets its background parity and its number, which is the index used against
            // LastPayingRow.
            row.Setup(title, cost, _rowBackgroundCount, _runningRowCounter);
            // Rows are created at the origin with this object's rotation and then moved under the
            // holder, keeping their push order.
            row.transform.SetParent(_invoiceHolder);
            _lines.Add(row);
            if(!header){
                _rowBackgroundCount = 1-_rowBackgroundCount;
            }
        }

    }

}
