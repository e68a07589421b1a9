/*
 * Drives the save-slot and ID-card menu as a state machine, with all changes routed through
 * SetState. SetState runs the exit step of the old state, then the entry step of the new one, and
 * only then stores it. Tween and dialogue callbacks move the flow along: FadeIn and TransitionBack
 * end in SlotSelect, Transition and Options return to IDCard, and FadeOut loads the next scene.
 * Button handlers ignore input unless the menu is in the state they belong to. Choosing a slot
 * loads that save and applies its settings before the menu moves on.
 */
using DG.Tweening;
using Manager;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Menus
{
    public class CharSelect : GameSceneBase
    {
        public enum CharSelectState
        {
            None,
            FadeIn,             // Intro
            SlotSelect,         // Choose save
            ConfirmDelete,      // Confirm save deletion
            Transition,         // Transition to IDCard
            IDCard,             // View and edit the idcard
            NameEntry,          // Give reporter a new name
            TransitionBack,     // Back from id to save slots
            FadeOut,            // Fade out and load the next scene
            Options,            // Showing Options menu
        }

        /// <summary>
        /// Set in Awake. Any later CharSelect that wakes while another instance exists destroys its
        /// own object.
        /// </summary>
        public static CharSelect    Instance;
        /// <summary>
        /// A static field rather than a constant. It is the fallback name in NameEntry_Finished and
        /// is also passed into the name entry dialogue.
        /// </summary>
        public static string        DEFAULT_NAME = "Hector Plasm";

        public SaveSlotSelect[]     _saveSlots;

        [Space(5)]
        public CanvasGroup          _slotSelectScreen;
        public CanvasGroup          _nameScreen;
        public CanvasGroup          _wholeScene;
        public CanvasGroup          _fadeToBlack;

        [Space(5)]
        public ControlContextButtonBar      _saveSlotContextBar;
        public ControlContextButtonBar[]    _namingContextBars;

        public ConfirmDialogue      _confirmDialogue;
        public NameEntry            _nameEntryDialogue;     

        [Space(5)]
        public TextMeshProUGUI      _idCardName;            // The name of the reporter on the id card.

        private Rewired.Player      m_player;
        /// <summary>
        /// The highlighted slot for controller navigation. It is used when a button passes 99
        /// instead of a slot number.
        /// </summary>
        private int                 m_currentSelectedSlot;
        /// <summary>
        /// Holds the slot chosen for deletion between the request and the dialogue's confirm
        /// callback.
        /// </summary>
        private int                 m_attemptedDeleteSlot;
        [SerializeField]
        private CharSelectState     m_state;

        #region MONOBEHAVIOUR_METHODS

        public override void Awake()
        {
            base.Awake();

            if (Instance && Instance != this)
            {
                DestroyImmediate(gameObject);
                return;
            }

            Instance = this;
        }

        private void Start()
        {
            m_currentSelectedSlot = 0;

            // The control context manager must exist before Update and SetState read
            // UsingMouseAndKeyboard.
            if (ControlContextManager.Instance == null)
            {
                ControlContextManager.CreateControlContextManager();
            }

            // Everything starts faded out and non-interactive. Nothing responds until Activate
            // enters FadeIn.
            _saveSlotContextBar.SetInteractive(false);
            SetNamingContextBars(false);

            _wholeScene.alpha = 0f;
            _wholeScene.interactable = false;
            _wholeScene.blocksRaycasts = false;

            _slotSelectScreen.interactable = false;
            _nameScreen.interactable = false;

            // Makes sure the confirm dialogue object is active, so that SwitchOn can be called on
            // it when ConfirmDelete is entered.
            if (!_confirmDialogue.gameObject.activeSelf)
            {
                _confirmDialogue.gameObject.SetActive(true);
            }
        }

        private void Update()
        {
            switch (m_state)
            {
                case CharSelectState.SlotSelect:
                    // Controller navigation is handled here only in SlotSelect and only when mouse
                    // and keyboard are not in use.
                    if (!ControlContextManager.Instance.UsingMouseAndKeyboard)
                    {
                        // The Rewired player is fetched lazily. The frame that fetches it returns
                        // early, so input is read from the next frame on.
                        if (m_player == null)
                        {
                            if (Rewired.ReInput.players != null)
                            {
                                m_player = Rewired.ReInput.players.GetPlayer(0);
                            }

                            return;
                        }

                        if (m_player.GetButtonDown("UI Up"))
                        {
                            UpdateSelectedSlot(-1);
                        }
                        else if (m_player.GetButtonDown("UI Down"))
                        {
                            UpdateSelectedSlot(1);
                        }

                        // If nothing is selected, the highlighted slot button is selected again so
                        // that controller focus isn't lost.
                        if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == null)
                        {
                            _saveSlots[m_currentSelectedSlot].GetComponent<UnityEngine.UI.Button>().Select();
                        }
                    }
                    break;
                case CharSelectState.IDCard:
                    break;
            }
        }

        #endregion

        public void PlayNavigationNoise()
        {
            AudioManager.Instance.PlayUINavigation();
        }

        // PUBLIC METHODS
        #region METHODS_PUBLIC

        // ACTIVATE - Called from the gameManager
        public void Activate()
        {
            SetState(CharSelectState.FadeIn);
        }

        // BUTTON_SELECT_SLOT - Selecting a slot to start playing
        public void Button_SelectSlot(int SaveSlot)
        {
            if (m_state != CharSelectState.SlotSelect)
            {
                return;
            }

            // 99 means "use the slot highlighted by controller navigation" and lets one shared
            // button serve every slot.
            if (SaveSlot == 99)
            {
                SaveSlot = m_currentSelectedSlot;
            }

            // Save Slot is correct.
            SaveManager.SetSaveSlot(SaveSlot);
            AudioManager.Instance.PlayUISelect();

            // Load the settings file.
            SaveManager.Load();

            // Update third party lanaguage.
            LanguageManager.SetLanguageFromSave();

            // Control upset.
            AWUtils.SetUpControllerAssignment(SaveManager.Save.Options.m_P2Controls);

            // audio.
            AudioManager.Instance.SetVolumeFromSave();

            SharedState.SelectChar(GameSetup.Character.Man);

            // A save with day 0 and no months started counts as new. It goes through the ID card
            // to name the reporter, while any other save fades straight out.
            if (SaveManager.Save.SharedState.Day == 0 && StatManager.Instance.GetMonthsStarted() == 0)
            {
                SetState(CharSelectState.Transition);
            }
            else
            {
                SetState(CharSelectState.FadeOut);
            }
        }

        // BUTTON_DELETE_SLOT - Deleting a slot entirely.
        public void Button_DeleteSlot(int SaveSlot)
        {
            if (m_state != CharSelectState.SlotSelect)
            {
                return;
            }

            if (SaveSlot == 99)
            {
                m_attemptedDeleteSlot = m_currentSelectedSlot;
            }
            else
            {
                m_attemptedDeleteSlot = SaveSlot;
            }

            SetState(CharSelectState.ConfirmDelete);
        }

        // DELETE_CONFIRM - Confirm Yes - Delete.
        public void Delete_Confirm()
        {
            // Refreshes the slot's display after the file is removed. There is no state check
            // here; the method runs whenever the dialogue calls it.
            SaveManager.DeleteFile(m_attemptedDeleteSlot);
            _saveSlots[m_attemptedDeleteSlot].SetState();

            SetState(CharSelectState.SlotSelect);
        }

        // DELETE_CANCEL - Confirm No - Go back!
        public void Delete_Cancel()
        {
            SetState(CharSelectState.SlotSelect);
        }

        // BUTTON_EDIT_NAME - Choose to edit your name on the id card.
        public void Button_EditName()
        {
            if (m_state != CharSelectState.IDCard)
            {
                return;
            }

            SetState(CharSelectState.NameEntry);
        }

        // NAMEENTRY_FINISHED - Handle the new name.
        public void NameEntry_Finished()
        {
            if (m_state != CharSelectState.NameEntry)
            {
                return;
            }

            // When the entry is invalid, the name falls back to DEFAULT_NAME. The label is then
            // read back through IDCard.GetName rather than taken from newName.
            string newName = DEFAULT_NAME;

            if (_nameEntryDialogue.TextEntryWasValid)
            {
                newName = _nameEntryDialogue.EnteredText;
            }

            IDCard.SetName(newName);
            _idCardName.text = IDCard.GetName();

            SetState(CharSelectState.IDCard);
        }

        // BUTTON_START - Start this save slot playing.
        public void Button_Start()
        {
            if (m_state != CharSelectState.IDCard)
            {
                return;
            }

            SetState(CharSelectState.FadeOut);
        }

        // BUTTON_OPTIONS - Open the options menu
        public void Button_Options()
        {
            if (m_state != CharSelectState.IDCard)
            {
                return;
            }

            SetState(CharSelectState.Options);
        }

        // BUTTON_BACK - Go back to save slots.
        public void Button_Back()
        {
            if (m_state != CharSelectState.IDCard)
            {
                return;
            }

            if (AudioManager.Instance)
            {
                AudioManager.Instance.PlayUICancel();
            }

            SetState(CharSelectState.TransitionBack);
        }

        // SET_STATE - Key routine. Handles the switching between charselect states.
        private void SetState(CharSelectState NewState)
        {
            // Asking for the current state does nothing. For example, SetState(SlotSelect) while
            // already in SlotSelect will not re-enable or reselect anything.
            if (NewState == m_state)
            {
                return;
            }

            // Stops here if the object's GameObject is already gone, before the log and tween
            // setup that use it.
            if (gameObject == null)
            {
                return;
            }

            Debug.Log(gameObject.name + " state " + m_state + " > " + NewState);

            // Doing any specific leaving states.
            switch (m_state)
            {
                case CharSelectState.FadeIn:
                    // Nothing.
                    break;

                // Only SlotSelect and IDCard have exit steps. Each turns off its own context bars,
                // so they cannot take input during transitions or dialogues.
                case CharSelectState.SlotSelect:
                    _saveSlotContextBar.SetInteractive(false);
                    break;

                case CharSelectState.ConfirmDelete:
                    // Nothing.
                    break;

                case CharSelectState.Transition:
                    // Nothing.
                    break;

                case CharSelectState.IDCard:
                    SetNamingContextBars(false);
                    break;

                case CharSelectState.TransitionBack:
                    // Nothing.
                    break;

                case CharSelectState.NameEntry:
                    // Nothing.
                    break;

                case CharSelectState.FadeOut:
                    // New state handles the change.
                    break;
            }

            // Doing special state entering things.
            switch (NewState)
            {
                case CharSelectState.FadeIn:
                    _wholeScene.DOFade(1f, 0.5f).OnComplete(IntroFadeFinished);
                    break;

                case CharSelectState.SlotSelect:
                    _wholeScene.interactable = true;
                    _wholeScene.blocksRaycasts = true;

                    _slotSelectScreen.interactable = true;
                    _saveSlotContextBar.SetInteractive(true);

                    // With a controller, this highlights the remembered slot so navigation starts
                    // from it.
                    if (!ControlContextManager.Instance.UsingMouseAndKeyboard)
                    {
                        _saveSlots[m_currentSelectedSlot].GetComponent<UnityEngine.UI.Button>().Select();
                    }
                    break;

                case CharSelectState.ConfirmDelete:
                    _confirmDialogue.SwitchOn(Delete_Confirm, Delete_Cancel);
                    break;

                // Both screens lose interactivity while they slide: the slot screen moves to local
                // x -1920 over 0.5s, and the name screen moves to 0 over 1s. Its completion enters
                // IDCard.
                case CharSelectState.Transition:
                    _idCardName.text = IDCard.GetName();

                    _slotSelectScreen.interactable = false;
                    _nameScreen.interactable = false;

                    _slotSelectScreen.transform.DOLocalMoveX(-1920f, 0.5f);
                    _nameScreen.transform.DOLocalMoveX(0f, 1f).OnComplete(ActivateIDCard);
                    break;

                case CharSelectState.IDCard:
                    _nameScreen.interactable = true;
                    SetNamingContextBars(true);
                    break;

                case CharSelectState.TransitionBack:
                    // Only the current slot gets a full SetState refresh, since it may have
                    // changed while the ID card was open. The other slots just update their text.
                    for (int i = 0; i < _saveSlots.Length; i++)
                    {
                        Debug.Log(i);
                        if (i == SaveManager.CurrentSaveSlot())
                        {
                            _saveSlots[i].SetState();
                        }
                        else
                        {
                            _saveSlots[i].UpdateText();
                        }
                    }

                    _slotSelectScreen.interactable = false;
                    _nameScreen.interactable = false;

                    // DOKill stops any slide still running from Transition before the reverse
                    // slides start. The slot screen's arrival at 0 reuses IntroFadeFinished to
                    // enter SlotSelect.
                    _nameScreen.DOKill();
                    _nameScreen.transform.DOLocalMoveX(1920f, 0.5f);

                    _slotSelectScreen.DOKill();
                    _slotSelectScreen.transform.DOLocalMoveX(0f, 1f).OnComplete(IntroFadeFinished);

                    break;

                case CharSelectState.NameEntry:
                    // NameEntry_Finished is the callback, so the dialogue returns control through
                    // its state check.
                    _nameEntryDialogue.SwitchOn(NameEntry_Finished, 20, DEFAULT_NAME);
                    break;

                case CharSelectState.FadeOut:
                    _fadeToBlack.DOFade(1f, 0.5f).OnComplete(LoadNextScene);
                    break;

                case CharSelectState.Options:
                    // ActivateIDCard is the callback, so closing the options menu goes back to
                    // IDCard. Options has no exit step of its own.
                    Options.Instance.SwitchOn(true, false, ActivateIDCard);
                    break;
            }

            // This will be the current state now.
            m_state = NewState;
        }

        #endregion

        private void IntroFadeFinished()
        {
            SetState(CharSelectState.SlotSelect);
        }

        private void ActivateIDCard()
        {
            SetState(CharSelectState.IDCard);
        }

        // LOADNEXTSCENE - Load the next scene in set up.
        private void LoadNextScene()
        {
            // Only day 0 is checked here. A save reaching FadeOut with day 0 but months already
            // started also goes to WeekBegin.
            SaveManager.Instance.SlotHasBeenSelected = true;

            // INTRO / NEWGAME - Hmm, we're starting (or have begun) day 1. Mostly thinking about intro video who knows.
            if (SaveManager.Save.SharedState.Day == 0)
            {
                GameManager.ChangeScene(Scenes.WeekBegin);
            }
            // LOADED - From a loaded save file.
            else
            {
                GameManager.ChangeScene(Scenes.JobSelect);
            }
        }

        private void UpdateSelectedSlot(int Direction)
        {
            // The index is clamped to 0..2. For example, pressing Up at slot 0 gives 0 again, so
            // nothing is reselected and no sound plays.
            int newSlot = Mathf.Clamp(m_currentSelectedSlot + Direction, 0, 2);

            if (newSlot != m_currentSelectedSlot)
            {
                _saveSlots[newSlot].GetComponent<UnityEngine.UI.Button>().Select();
                m_currentSelectedSlot = newSlot;
                AudioManager.Instance.PlayUINavigation();
            }
        }

        private void SetNamingContextBars(bool interactive)
        {
            foreach (ControlContextButtonBar bar in _namingContextBars)
            {
                bar.SetInteractive(interactive);
            }
        }
    }
}
