/*
 * Drives a single in-scene handbook menu. It fades a canvas in and plays an opening page turn. The
 * player can then flip between pages and tabs, or open item, enemy and achievement close-ups,
 * before closing back to the office. Every page move records a target page and a TransitionType
 * and hands them to the page-turn object. TransitionComplete and the public SwitchOn/SwitchOff
 * methods then hide the old page halves and show the new ones. _currentPage changes only when a
 * non-closing transition completes, and Setup runs once, lazily, before the first opening.
 */
using UnityEngine;
using Rewired;
using DG.Tweening;
using UnityEngine.UI;
using Spine.Unity;
using TMPro;

namespace Menus
{
    public class Handbook : MonoBehaviour
    {
        /// <summary>
        /// Opening and Closing are the cover animations; TurnLeft is chosen when moving to a higher
        /// page index and TurnRight for a lower one (see SelectPage).
        /// </summary>
        public enum TransitionType
        {
            Opening,
            Closing,
            TurnLeft,
            TurnRight
        }

        // --------------------------------
        //
        public static Handbook Instance;

        [Space(10)]
        [Header("Handles")]
        public CanvasGroup _canvasGroup;
        public HandbookPage[] _pages;
        public HandbookTab[] _tabs;
        public ControlContextButton[] _leftButtons;
        public ControlContextButton[] _rightButtons;
        public ControlContextButton _tabLeftButton;
        public ControlContextButton _tabRightButton;
        public ControlContextButtonBar _buttonBar;
        public NameEntry _nameEntry;
        public HandbookPageTurn _pageTurn;
        public GameObject _background;
        public GameObject _backgroundRHS;
        public Transform _tabsHolder;
        public Image[] _handBits;

        [Header("ID Card")]
        public TextMeshProUGUI _cardJobTitle;
        public TextMeshProUGUI _cardRank;
        public TextMeshProUGUI _cardSkill;
        public TextMeshProUGUI _cardWarning;
        public TextMeshProUGUI _cardName;
        public TextMeshProUGUI _belongsToName;

        [Header("Closeups")]
        public HandbookItemCloseup _itemCloseup;
        public HandbookEnemyCloseup _enemyCloseup;
        public HandbookAchievementCloseup _achievementCloseup;

        [Header("Debug")]
        [SerializeField] private bool _interactive;
        /// <summary>
        /// Index of the page on screen, -1 until the first opening transition completes; the
        /// close-up methods index _pages with it, so they need a completed opening first.
        /// </summary>
        [SerializeField] private int _currentPage = -1;
        [SerializeField] private int _currentTab = -1;
        /// <summary>
        /// Page the running transition leads to; SwitchOnLeft, SwitchOnRight and TransitionComplete
        /// show this page, and for Closing it equals the current page.
        /// </summary>
        [SerializeField] private int _targetPage = -1;
        /// <summary>
        /// Set through SetSaveOnExit and cleared on each SwitchOn; when set, Close requests a save.
        /// </summary>
        [SerializeField] private bool _saveOnExit;

        // --------------------------------
        //
        public bool Open { get; private set; }
        public bool IsInteractive => _interactive;

        /// <summary>
        /// Most recently started transition; TransitionComplete and the right-hand background logic
        /// branch on it.
        /// </summary>
        private TransitionType _currentTransition;
        /// <summary>
        /// Set once by Setup and never reset, so tabs, close-ups and pages are set up only on the
        /// first open.
        /// </summary>
        private bool _isSetup;

        // --------------------------------
        //
        private void Awake()
        {
            // Singleton guard: a second handbook destroys its canvas object and itself, returning
            // before Instance is touched, so the first one stays registered.
            if (Instance && Instance != this)
            {
                Debug.LogWarning("2 Handbooks in the scene, removing one");

                DestroyImmediate(_canvasGroup.gameObject);
                DestroyImmediate(gameObject);

                return;
            }

            Instance = this;
        }

        private void Start()
        {
            // Starts hidden and non-interactive, with the rect stretched to fill its parent at
            // unit scale.
            _canvasGroup.alpha = 0f;
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;

            var rt = _canvasGroup.GetComponent<RectTransform>();
            rt.offsetMin = Vector2.zero;
            rt.offsetMax = Vector2.zero;
            rt.localScale = Vector3.one;

            _interactive = false;
            _pageTurn.gameObject.SetActive(false);
            _background.SetActive(false);
            _backgroundRHS.SetActive(false);
            _buttonBar.SetInteractive(false);
            // immediate=true fades the hand images with zero duration, so they are invisible from
            // the start.
            TurnHand(false, true);
            Open = false;

            // The office is told the handbook is ready, when an office exists in the scene.
            if (Office.Instance)
                Office.Instance.HandbookLoaded();
        }

        public void SwitchOn()
        {
            if (!_isSetup)
                Setup();

            // ID card text is refreshed on every open, but only when the office and its shared
            // state exist; otherwise the earlier text remains.
            if (Office.Instance && Office.Instance.SharedState != null)
            {
                _cardJobTitle.text = Office.Instance.SharedState.GetJobTitle(0);
                _cardRank.text = IDCard.GetRankString();
                _cardSkill.text = IDCard.GetSkillString();
                _cardWarning.text = IDCard.GetWarningString();
                _cardName.text = IDCard.GetName();

                _belongsToName.text = IDCard.GetShortName();
            }       

            // Tabs are all switched off and _currentTab reset to -1, so the opening transition's
            // SelectTab(0, false) is not dropped as a repeat.
            for (int i = 0; i < _tabs.Length; i++)
                _tabs[i].Switch(false, false);

            _currentTab = -1;
            _saveOnExit = false;

            // An intro cutscene may play first: after more than one month the post-reset variant
            // is tried, then the regular intro. When Play returns true the method stops here, with
            // ActivateAfterCutscene passed as the callback to finish opening. When neither plays,
            // the canvas fades in over 0.5s and the book opens at once.
            if(StatManager.Instance.GetMonthsStarted() > 1)
            {
                if (CutsceneManager.Instance.Play(Cutscenes.Handspook_Intro_After_Reset, ActivateAfterCutscene, true))
                    return;
            }

            if (CutsceneManager.Instance.Play(Cutscenes.Handspook_Intro, ActivateAfterCutscene, true))
                return;

            _canvasGroup.blocksRaycasts = true;
            _canvasGroup.interactable = true;
            _canvasGroup.DOFade(1f, 0.5f);
            OpenBook();
        }

        public void ActivateAfterCutscene()
        {
            // Unlike SwitchOn, this shows the canvas at full alpha immediately instead of fading.
            _canvasGroup.blocksRaycasts = true;
            _canvasGroup.interactable = true;
            _canvasGroup.alpha = 1f;
            OpenBook();
        }

        public void OpenBook()
        {
            if (!_isSetup)
                Setup();

            // Tabs stay hidden during the opening animation.
            _tabsHolder.gameObject.SetActive(false);

            // Every opening lands on page 0, wherever the book was closed.
            _targetPage = 0;
            _currentTransition = TransitionType.Opening;
            _pageTurn.Play(_currentTransition);
        }

        public void SelectPage(HandbookPage Page)
        {
            // Matched by reference; a page not in _pages is ignored.
            for (var i = 0; i < _pages.Length; i++)
            {
                if (_pages[i] == Page)
                {
                    SelectPage(i);
                    return;
                }
            }
        }

        public void SelectPage(int Page)
        {
            // Requests for the current page or an index outside _pages are dropped, which makes
            // the increase/decrease buttons harmless at either end.
            if (Page == _currentPage)
                return;

            if (Page < 0 || Page >= _pages.Length)
                return;

            // Left arrows show only when a lower page exists, right arrows only when a higher one
            // does; with 5 pages, page 0 hides the left arrows and page 4 hides the right ones.
            if (Page <= 0)
            {
                for (int i = 0; i < _leftButtons.Length; i++)
                {
                    _leftButtons[i].Visible(false);
                    _leftButtons[i].SetInteractive(false);
                }
            }
            else
            {
                for (int i = 0; i < _leftButtons.Length; i++)
                {
                    _leftButtons[i].Visible(true);
                    _leftButtons[i].SetInteractive(true);
                }
            }

            if (Page >= _pages.Length - 1)
            {
                for (int i = 0; i < _rightButtons.Length; i++)
                {
                    _rightButtons[i].Visible(false);
                    _rightButtons[i].SetInteractive(false);
                }
            }
            else
            {
                for (int i = 0; i < _rightButtons.Length; i++)
                {
                    _rightButtons[i].Visible(true);
                    _rightButtons[i].SetInteractive(true);
                }
            }

            // Input stays off until TransitionComplete re-enables it.
            MakeInteractive(false);

            _targetPage = Page;
            // A higher index turns left (2 to 3), a lower one turns right (3 to 2).
            _currentTransition = _targetPage > _currentPage ? TransitionType.TurnLeft : TransitionType.TurnRight;
            _pageTurn.Play(_currentTransition);
        }

        public void SelectTab(HandbookTab Tab, bool AlsoSelectPage)
        {
            for (var i = 0; i < _tabs.Length; i++)
            {
                if (_tabs[i] == Tab)
                {
                    SelectTab(i, AlsoSelectPage);
                    return;
                }
            }
        }

        public void SelectTab(int Tab, bool AlsoSelectPage)
        {
            // Same guards as SelectPage: repeats and out-of-range indices do nothing.
            if (Tab == _currentTab)
                return;

            if (Tab < 0 || Tab >= _tabs.Length)
                return;

            // Each tab is told whether it is the selected one, and AlsoSelectPage is passed on to
            // it.
            for (int i = 0; i < _tabs.Length; i++)
                _tabs[i].Switch(i == Tab, AlsoSelectPage);

            // Tab arrow visibility follows the same end rules as the page arrows.
            if (Tab <= 0)
            {
                _tabLeftButton.Visible(false);
                _tabLeftButton.SetInteractive(false);
            }
            else
            {
                _tabLeftButton.Visible(true);
                _tabLeftButton.SetInteractive(true);
            }

            if (Tab >= _tabs.Length - 1)
            {
                _tabRightButton.Visible(false);
                _tabRightButton.SetInteractive(false);
            }
            else
            {
                _tabRightButton.Visible(true);
                _tabRightButton.SetInteractive(true);
            }

            _currentTab = Tab;
        }

        public void ShowItemCloseup(GameObject button, PickupID ItemID, Sprite ItemSprite, Sprite OutlineSprite)
        {
            // Each close-up hides the current page and freezes book input, which CloseModal
            // reverses; _currentPage must be a valid index here.
            _pages[_currentPage].Switch(false);
            _itemCloseup.Open(button, ItemID, ItemSprite, OutlineSprite);
            _interactive = false;
            _buttonBar.SetInteractive(false);
        }

        public void ShowEnemyCloseup(HandbookEnemyListing listing, GameObject button, EnemyTypeData TypeData, SkeletonDataAsset SkeletonData, string InitialSkin, string InitialAnim, HandbookEnemyCloseUpPositionData PositionData, bool Group)
        {
            _pages[_currentPage].Switch(false);
            _enemyCloseup.Open(listing, button, TypeData, SkeletonData, InitialSkin, InitialAnim, PositionData, Group);
            _interactive = false;
            _buttonBar.SetInteractive(false);
        }

        public void ShowAchievementCloseup(GameObject button, AchievementNames achievementName, Sprite image)
        {
            _pages[_currentPage].Switch(false);
            _achievementCloseup.Open(button, achievementName, image);
            _interactive = false;
            _buttonBar.SetInteractive(false);
        }

        public void CloseModal()
        {
            // Ignored unless the office is in its handbook state; otherwise input is restored and
            // the current page, if any, is shown again.
            if (Office.Instance.State != Office.FrontEndState.Handbook)
            {
                return;
            }

            if (AudioManager.Instance)
            {
                AudioManager.Instance.PlayUIPopupClose();
            }
            _interactive = true;
            _buttonBar.SetInteractive(true);

            if (_currentPage >= 0)
                _pages[_currentPage].Switch(true);
        }

        public void SetSaveOnExit()
        {
            _saveOnExit = true;
        }

        // --------------------------------
        private void Setup()
        {
            // A repeated call only logs a warning.
            if (_isSetup)
            {
                Debug.LogWarning("Handbook has already been setup!");
                return;
            }
                
            // The page turn and each tab receive a reference to this handbook before the close-ups
            // are activated and the pages set up.
            _pageTurn.SetUp(this);

            for (int i = 0; i < _tabs.Length; i++)
                _tabs[i].Setup(this);

            _enemyCloseup.gameObject.SetActive(true);
            _itemCloseup.gameObject.SetActive(true);
            _achievementCloseup.gameObject.SetActive(true);

            for (int i = 0; i < _pages.Length; i++)
                _pages[i].Setup();

            _isSetup = true;
        }

        private void MakeInteractive(bool Interactive)
        {
            // Open becomes true even when input is being disabled, so it stays true through page
            // turns and close-ups; only Start and Close set it false.
            _interactive = Interactive;
            _buttonBar.SetInteractive(Interactive);
            Open = true;
        }

        private void Close()
        {
            // Page setup flags are cleared on every close, while _isSetup stays true.
            for (var i = 0; i < _pages.Length; i++)
            {
                _pages[i].ClearSetupFlag();
            }

            _tabsHolder.gameObject.SetActive(false);

            // The fade runs as a tween, while interaction is cut off at once.
            _canvasGroup.DOFade(0f, 0.5f);
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;

            Open = false;

            // The save request comes before the office is told the handbook screen is done.
            if (_saveOnExit)
                SaveManager.RequestSave(false);

            Office.Instance.ReturnedFromOtherScreen();
        }

        private void TurnHand(bool on, bool immediate)
        {
            Image image;

            for (int i = 0; i < _handBits.Length; i++)
            {
                image = _handBits[i];
                // Running tweens on each image are killed first, so a fade-out cannot be
                // overridden by a still-running fade-in.
                image.DOKill();
                image.DOFade(on ? 1f : 0f, immediate ? 0f : 0.25f);
            }
        }

        // --------------------------------
        //
        public void Button_Back()
        {
            // Closing reuses the page-turn path with target equal to the current page, so
            // TransitionComplete sees Closing and calls Close; tabs, hand and background are
            // hidden right away.
            if (!_interactive)
                return;

            MakeInteractive(false);

            _targetPage = _currentPage;
            _currentTransition = TransitionType.Closing;
            _pageTurn.Play(_currentTransition);

            SwitchOffTabs();
            TurnHand(false, false);
            _background.SetActive(false);
        }

        public void Button_PageIncrease()
        {
            // Out-of-range results are rejected inside SelectPage.
            SelectPage(_currentPage + 1);
        }

        public void Button_PageDecrease()
        {
            SelectPage(_currentPage - 1);
        }

        public void Button_TabIncrease()
        {
            // Tab arrows also ask the tab to select its page.
            SelectTab(_currentTab + 1, true);
        }

        public void Button_TabDecrease()
        {
            SelectTab(_currentTab - 1, true);
        }

        public void TransitionComplete()
        {
            // The old page's halves are hidden first; during Closing, SwitchOffRight also hides
            // the right-hand background.
            SwitchOffLeft();
            SwitchOffRight();

            // After opening, the full background replaces the right-hand one, and tab 0 is
            // selected without changing page, since the target is already 0. The hand then fades
            // in.
            if (_currentTransition == TransitionType.Opening)
            {
                _backgroundRHS.SetActive(false);
                _background.SetActive(true);

                SelectTab(0, false);
                TurnHand(true, false);
            }

            if (_currentPage >= 0 && _currentPage < _pages.Length)
                _pages[_currentPage].Switch(false);

            // Closing ends in Close and leaves _currentPage unchanged; any other transition shows
            // the target page, makes it current and re-enables input.
            if (_currentTransition == TransitionType.Closing)
            {
                Close();
            }
            else
            {
                SwitchOnLeft();
                SwitchOnRight();

                _pages[_targetPage].Switch(true);

                _currentPage = _targetPage;
                MakeInteractive(true);
            }
        }

        public void SwitchOnLeft()
        {
            // The current page's left half is hidden before the target's is shown, so two left
            // halves are never visible together.
            SwitchOffLeft();
            _pages[_targetPage].ShowLeft(true);
        }

        public void SwitchOffLeft()
        {
            if (_currentPage > -1 && _currentPage < _pages.Length)
                _pages[_currentPage].ShowLeft(false);
        }

        public void SwitchOnRight()
        {
            SwitchOffRight();
            _pages[_targetPage].ShowRight(true);

            // During opening, the right-hand background appears together with the first right
            // half.
            if (_currentTransition == TransitionType.Opening)
                _backgroundRHS.SetActive(true);
        }

        public void SwitchOffRight()
        {
            if (_currentPage > -1 && _currentPage < _pages.Length)
                _pages[_currentPage].ShowRight(false);

            if (_currentTransition == TransitionType.Closing)
                _backgroundRHS.SetActive(false);
        }

        public void SwitchOnTabs()
        {
            _tabsHolder.gameObject.SetActive(true);

            // After any running shrink is killed, scale Y is snapped to 0 with a zero-length tween
            // and then grown to 1 over 0.15s.
            _tabsHolder.DOKill();
            _tabsHolder.DOScaleY(0f, 0f);
            _tabsHolder.DOScaleY(1f, 0.15f);
        }

        public void SwitchOffTabs()
        {
            // This only shrinks the holder; it stays active until Close or OpenBook deactivates
            // it.
            _tabsHolder.DOKill();
            _tabsHolder.DOScaleY(0f, 0.1f);
        }
    }
}
