/*
 * Runs the promotion screen shown on level-up. DoPromotion fills an ID card with the old and new
 * job titles, sets the rank stars, draws one bonus per category into three slots and, while a live
 * stream runs, opens an audience vote on them. Update then drives the slot highlight, the vote
 * countdown and tally, a skip on the cancel button, and left, right and submit input once
 * TurnSelectorOn has enabled it. Picking a slot, by input or by the vote's leader, starts a chain
 * of tween callbacks (StartSelectedHighlight, PunchCardInToPlayer, StartReenteringGameplay,
 * TurnItAllOff) that applies the bonus, restores the gameplay HUD and hides the screen.
 * _selectedSlot, _receiveInput and onlySelectOne are shared by these paths so a choice is made
 * once per promotion.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class LevelUpScreenHUD : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; a second instance destroys itself, so only the first one stays registered
    /// here.
    /// </summary>
    public static LevelUpScreenHUD Instance;
    /// <summary>
    /// Seconds the stream vote runs; Update adds BONUS_VOTE_TIME_EXTRA_TWITCH when the service is
    /// Twitch, giving 60 seconds there.
    /// </summary>
    public const uint BONUS_VOTE_TIME = 30;
    public const uint BONUS_VOTE_TIME_EXTRA_TWITCH = 30;
    /// <summary>
    /// Passed as the third argument to LiveStream.make_vote when DoPromotion creates the vote.
    /// </summary>
    const uint BONUS_VOTE_COST = 10;


    [Header("Handles")]
    public TextMeshProUGUI _cardJobTitle;
    public TextMeshProUGUI _cardJobTitleNew;
    public TextMeshProUGUI _cardRank;
    public TextMeshProUGUI _cardSkill;
    public TextMeshProUGUI _cardWarning;
    public TextMeshProUGUI _cardName;
    [Space(5)]
    public JobTitleAnimator myJobTitleText;
    public SpriteRenderer _background;
    public ParticleSystem _particles;
    public CanvasGroup _stage2Canvas;
    public CanvasGroup _IDCardCanvas;
    public CanvasGroup _arrowCanvasGroup;
    /// <summary>
    /// Three slots are expected: _bonusStartPos, bonusSlots and the tie checks in GetWinningSlot
    /// all work with three entries.
    /// </summary>
    public LevelUpBonusItemSlot[] itemSlots;
    public TextMeshProUGUI _bonusVoteTimerText;
    public TextMeshProUGUI _bonusVoteEndedText;
    public CanvasGroup _bonusVoteDialogGroup;
    public TextMeshProUGUI[] _bonusVoteDialogNameTexts;
    public TextMeshProUGUI[] _bonusVoteDialogCmdTexts;

    /// <summary>
    /// UpdateStars spreads the XP level across these; AnimatePromotedStar raises the one at
    /// _nextStar.
    /// </summary>
    public LevelUpStar[] _stars;
    [Space(10)]
    [Header("Perk Icons")]
    public Sprite[] _perkIcons;
    [Space(10)]
    [Header("Colours")]
    public Color _backgroundSelected;
    public Color _backgroundDeselected;
    public Color _backgroundNegative;
    [Space(5)]
    public Color _iconSelected;
    public Color _iconDeselected;
    [Space(5)]
    public Color _textSelected;
    public Color _textDeselected;
    [Space(5)]
    public Color[] _starLevel;

    [Space(10)]
    [Header("Shockwave")]
    public float _shockwaveRadius = 0.1f;
    public float _shockwaveIntensity = 5.0f, _shockwaveSpeedMultiplier = 10.0f, _shockwaveWaveSize = 0.025f;

    [Space(10)]
    [Header("Values")]
    public float _colourCycleSpeed;

    [Header("Debug")]
    [SerializeField]
    bool m_skippable;

    CanvasGroup myCanvasGroup;
    Rewired.Player _player;
    /// <summary>
    /// Latch that lets BonusSelected run once per selector session; TurnSelectorOn clears it.
    /// </summary>
    bool onlySelectOne;

    /// <summary>
    /// _selectedSlot is the slot shown as chosen; _newSlot is the target of the last navigation,
    /// and Update compares the two to detect movement. _nextStar and _nextStarLevel come from
    /// UpdateStars.
    /// </summary>
    int _selectedSlot, _newSlot, _nextStar, _nextStarLevel;
    string _jobTitle;
    Animator _animator;
    /// <summary>
    /// True only from TurnSelectorOn until BonusSelected; Update overrides it to false while a
    /// stream vote is active.
    /// </summary>
    bool _receiveInput;
    PlayerBonus _selectedBonus;
    /// <summary>
    /// Last fade target of the arrow, so Update starts a new tween only when input availability
    /// changes.
    /// </summary>
    bool _arrowVisible;
    /// <summary>
    /// Local positions of the slots, captured in Start and restored at every DoPromotion.
    /// </summary>
    Vector3[] _bonusStartPos = new Vector3[3];
    /// <summary>
    /// Slot i holds a bonus of category value i+1, drawn in DoPromotion.
    /// </summary>
    public PlayerBonus[] bonusSlots = new PlayerBonus[3];

    string[] _bonusNames;
    LiveStreamVote _bonusVote;
    /// <summary>
    /// Seconds elapsed in the current vote, advanced in Update and reset in DoPromotion.
    /// </summary>
    float _bonusVoteTime;

    void Awake()
    {
        if (Instance && Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }
        Instance = this;
    }

    void Start()
    {
        RectTransform rectTransform = GetComponent<RectTransform>();
        // Zero offsets stretch the rect to fill its parent.
        rectTransform.offsetMin = Vector2.zero;
        rectTransform.offsetMax = Vector2.zero;
        rectTransform.localScale = Vector3.one;
        _animator = GetComponent<Animator>();
        myCanvasGroup = GetComponent<CanvasGroup>();
        // Starts hidden and non-interactive; TurnSelectorOn enables interaction later.
        myCanvasGroup.alpha = 0.0f;
        myCanvasGroup.interactable = false;
        myCanvasGroup.blocksRaycasts = false;
        _background.enabled = false;
        for (int i = 0; i < itemSlots.Length; i++)
        {
            _bonusStartPos[i] = itemSlots[i].transform.localPosition;
        }

        _bonusNames = new string[itemSlots.Length];

        // Stays inactive until DoPromotion switches it on; Awake has already registered Instance.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns the leading slot of three vote totals and sets isDraw when the top count is shared,
    /// resolving such ties randomly. For {4,4,1} it returns 0 or 1 with isDraw true; for {1,1,5}
    /// the tie tests fail because the pair is not on top, so the loop returns 2 with isDraw false.
    /// </summary>
    int GetWinningSlot(uint[] results, out bool isDraw) {
        int best = 0;
        isDraw = true;

        if(results[0] == results[1] && results[0] == results[2]) {
            // All three equal, including all zero; the exclusive upper bound gives 0, 1 or 2.
            best = Random.Range(0, 3);
        }
        else if(results[0] == results[1] && results[0] > results[2]) {
            best = (Random.value > 0.5f) ? 0 : 1;
        }
        else if(results[0] == results[2] && results[0] > results[1]) {
            best = (Random.value > 0.5f) ? 0 : 2;
        }
        else if(results[1] == results[2] && results[1] > results[0]) {
            best = (Random.value > 0.5f) ? 1 : 2;
        }
        else {
            uint max = results[0];

            // No shared top count reaches here, so strict > finds the single maximum; {5,2,7}
            // returns 2.
            for(int i = 1; i < results.Length; i += 1) {
                if(results[i] > max) {
                    best = i;
                    max = results[i];
                }
            }

            isDraw = false;
        }

        return best;
    }

    void Update()
    {
        // Local copy, so a live vote can block input for this frame without touching
        // _receiveInput.
        bool _actualReceiveInput = _receiveInput;
        bool _shouldAutoHighlight = false;
        int _autoSlot = 0;

        if (_bonusVote != null) {
            if (_bonusVote.results.Length == itemSlots.Length) {
                for (uint i = 0; i < itemSlots.Length; i += 1) {
                    itemSlots[i]._voteCount.text = "" + _bonusVote.results[i];
                }
            }
            else {
                DebugUtils.LogError($"Bonus vote results length is {_bonusVote.results.Length} instead of expected {itemSlots.Length}");
            }

            if (LiveStreamManager.IsVoteActive(_bonusVote)) {
                _actualReceiveInput = false;
                m_skippable = false; //no skip when stream vote

                bool drawDecided;
                // Called every frame, so during a tie the random pick changes from frame to frame;
                // only a clear leader is highlighted.
                _autoSlot = GetWinningSlot(_bonusVote.results, out drawDecided);
                if(!drawDecided) {
                    _shouldAutoHighlight = true;
                }

                // Truncates to whole seconds; after 12.7 seconds on Twitch, time is 12 and the
                // timer shows 60 - 12 = 48.
                uint time = (uint)_bonusVoteTime;
                uint max_time = BONUS_VOTE_TIME;

                if(LiveStreamManager.GetState().service == LiveStreamService.Twitch) {
                    max_time += BONUS_VOTE_TIME_EXTRA_TWITCH;
                }

                if(time < max_time) {
                    uint remaining = max_time - time;
                    _bonusVoteTimerText.text = "" + remaining;
                    _bonusVoteTime += Time.deltaTime;
                }
                else {
                    // The vote is ended before HighlightSlot and SelectSlot are called, as both
                    // return early while IsVoteActive reports the vote as active.
                    LiveStreamManager.EndVote(_bonusVote);

                    uint[] results = _bonusVote.results;
                    bool hasVotes = false;

                    // With no votes at all nothing is chosen and the choice is left to the
                    // player's own input.
                    for(uint i = 0; i < results.Length; i += 1) {
                        if(results[i] > 0) {
                            hasVotes = true;
                            break;
                        }
                    }

                    if(hasVotes) {
                        // On a draw, _autoSlot is the random pick made this frame.
                        HighlightSlot(_autoSlot);
                        SelectSlot(_autoSlot);
                    }

                    for(uint i = 0; i < itemSlots.Length; i += 1) {
                        if(itemSlots[i]._voteInstruction.gameObject.activeSelf) {
                            itemSlots[i]._voteInstruction.DOColor(new Color(1.0f, 1.0f, 1.0f, 0.0f), 0.25f);
                        }
                    }
                }
            }

            // Runs every frame after the vote ends, so the countdown stays replaced by the ended
            // text.
            if (!LiveStreamManager.IsVoteActive(_bonusVote)) { 
                _bonusVoteTimerText.gameObject.SetActive(false);
                _bonusVoteEndedText.gameObject.SetActive(true);
            }
        }

        if (_actualReceiveInput == false)
        {
            // Without input every slot is deselected except a clear vote leader.
            for (int i = 0; i < itemSlots.Length; i++)
            {
                bool selected = false;

                if(_shouldAutoHighlight && i == _autoSlot) {
                    selected = true;
                }

                itemSlots[i].Select(selected);
            }
        }
        else
        {
            itemSlots[_selectedSlot].Select(true);
        }

        if (_arrowVisible != _actualReceiveInput)
        {
            if (_actualReceiveInput == true)
            {
                _arrowCanvasGroup.DOFade(1.0f, 0.25f);
            }
            else
            {
                _arrowCanvasGroup.DOFade(0.0f, 0.25f);
            }
            _arrowVisible = _actualReceiveInput;
        }

        if (_player == null)
        {
            // Rewired player 0 is fetched lazily; on the frame it is first assigned, skip and
            // input handling wait for the next frame.
            if (Rewired.ReInput.players != null)
                _player = Rewired.ReInput.players.GetPlayer(0);
            else return;
        }
        else
        {
            // GetButton, so holding cancel counts; m_skippable is cleared first so the skip runs
            // only once.
            if (m_skippable && _player.GetButton("UICancel"))
            {
                m_skippable = false;
                _animator.StopPlayback();

                StartSecondStageTransition();
                AudioManager.Instance.StopPromoNoisesIfSkipped();

                _IDCardCanvas.DOKill();
                _IDCardCanvas.DOFade(0.0f, 0.5f);

                _stage2Canvas.DOKill();
                // FirstStageAnimationFinished enables the selector once stage 2 has faded in.
                _stage2Canvas.DOFade(1.0f, 0.5f).OnComplete(FirstStageAnimationFinished);
            }

            if (_actualReceiveInput)
            {
                if (_player.GetButtonDown("UI Left"))
                {
                    // Clamped, so pressing left on slot 0 leaves _newSlot equal to _selectedSlot
                    // and nothing is highlighted.
                    _newSlot = Mathf.Clamp(_selectedSlot - 1, 0, bonusSlots.Length-1);
                }
                if (_player.GetButtonDown("UI Right"))
                {
                    _newSlot = Mathf.Clamp(_selectedSlot + 1, 0, bonusSlots.Length -1);
                }

                if (_newSlot != _selectedSlot)
                {
                    HighlightSlot(_newSlot);
                }

                if (_player.GetButtonDown("UISubmit"))
                {
                    SelectSlot(_selectedSlot);
                }
            }
        }
    }

    /// <summary>
    /// Moves the selection visuals and arrow to Slot and plays the navigate sound; does nothing
    /// during a vote or when Slot is already selected.
    /// </summary>
    public void HighlightSlot(int Slot)
    {
        if (LiveStreamManager.IsVoteActive(_bonusVote))
            return;

        if (Slot != _selectedSlot)
        {
            _newSlot = Slot;

            itemSlots[_selectedSlot].Select(false);
            itemSlots[_newSlot].Select(true);

            _selectedSlot = _newSlot;

            _arrowCanvasGroup.transform.DOLocalMoveX(itemSlots[_selectedSlot].transform.localPosition.x, 0.25f);

            AudioManager.Instance.PlayPromotionBonusNavigate();
        }
    }

    public void SelectSlot(int Slot)
    {
        // Blocked during a vote so only the vote result picks; afterwards BonusSelected's latch
        // still applies.
        if (LiveStreamManager.IsVoteActive(_bonusVote))
            return;

        BonusSelected(Slot);
    }

    public void DoPromotion()
    {
        gameObject.SetActive(true);

        GameplayHUD.Instance.SwitchOff(0.5f);

        // Index 0 is the title shown on the card now; index 1 is the new title, kept in _jobTitle
        // for UpdateCardJobTitles.
        _cardJobTitle.text = GameGlobals.Instance.SharedState.GetJobTitle(0);
        IDCard.RandomiseCardValues();
        _cardRank.text = IDCard.GetRankString();
        _cardSkill.text = IDCard.GetSkillString();
        _cardWarning.text = IDCard.GetWarningString();
        _cardName.text = IDCard.GetName();

        _jobTitle = GameGlobals.Instance.SharedState.GetJobTitle(1);
        myJobTitleText.UpdateTitle(_jobTitle + "!");

        UpdateStars();

        _arrowCanvasGroup.alpha = 0.0f;
        _arrowVisible = false;

        // bonusSlots must be cleared before drawing, because IsBonusValid rejects any bonus
        // already in it.
        for (int i = 0; i < bonusSlots.Length; i++)
        {
            bonusSlots[i] = null;
            itemSlots[i].Select(false);
            itemSlots[i].transform.localPosition = _bonusStartPos[i];
        }

        // Filter the full list down to things that can be shown in a bonus
        List<PlayerBonus> bonusChoices = new List<PlayerBonus>();
        for (int i = 0; i < GameGlobals.Instance.PlayerBonusTree.Length; i++)
        {
            PlayerBonus bonus = GameGlobals.Instance.PlayerBonusTree.Bonus(i);
            if (BonusState.Instance.IsBonusAllowed(bonus))
            {
                bonusChoices.Add(bonus);
            }
        }

        // Select each card from the filtered list, one category per slot
        for (int i = 0; i < bonusSlots.Length; i++)
        {
            int emergencyBreak = 0;

            PlayerBonus bonus = null;
            // Retries random picks until one matches the slot's category and is not already used;
            // after 100 tries the last pick is kept as it is.
            do
            {
                emergencyBreak++;

                int rand = Random.Range(0, bonusChoices.Count);
                bonus = bonusChoices[rand];

            } while (!IsBonusValid(bonus, (BonusCategory)(i+1) ) && emergencyBreak < 100);

            bonusSlots[i] = bonus;
        }

        for (int i = 0; i < bonusSlots.Length; i++)
        {
            itemSlots[i].SetData(bonusSlots[i]);
        }
		
		// Hidden by default; only the Twitch branch shows them.
		for (uint i = 0; i < itemSlots.Length; i += 1) {
			itemSlots[i]._voteInstruction.gameObject.SetActive(false);
		}

        if (LiveStreamManager.IsStreaming())
        {
            for (uint i = 0; i < itemSlots.Length; i += 1) {
                // Vote options are the slot titles in slot order, so result index i matches slot
                // i.
                _bonusNames[i] = itemSlots[i]._title.text;
                _bonusVoteDialogNameTexts[i].text = _bonusNames[i];
            }

            _bonusVote = LiveStream.make_vote(_bonusNames, (uint)_bonusNames.Length, BONUS_VOTE_COST);
            LiveStreamManager.StartVote(_bonusVote);

            if (LiveStreamManager.GetState().service == LiveStreamService.Twitch) {
                for(uint i = 0; i < itemSlots.Length; i += 1) {
                    itemSlots[i]._voteInstruction.gameObject.SetActive(true);
                    itemSlots[i]._voteInstruction.text = _bonusVote.twitch_ids[i];
                    itemSlots[i]._voteInstruction.DOColor(Color.white, 0.5f);
                }

                for (uint i = 0; i < _bonusVoteDialogCmdTexts.Length; i += 1) {
                    _bonusVoteDialogCmdTexts[i].text = _bonusVote.twitch_ids[i];
                }
            }
            else {
                for (uint i = 0; i < _bonusVoteDialogCmdTexts.Length; i += 1) {
                    _bonusVoteDialogCmdTexts[i].text = string.Empty;
                }
            }
        }

        _bonusVoteTime = 0.0f;

        // _bonusVote is set only in the streaming branch above and cleared in TurnItAllOff, so the
        // vote UI appears only while streaming.
        bool shouldShowVote = _bonusVote != null;

        for(uint i = 0; i < itemSlots.Length; i += 1) {
            itemSlots[i]._voteCountBackground.gameObject.SetActive(shouldShowVote);
            itemSlots[i]._voteCount.gameObject.SetActive(shouldShowVote);
        }

        _bonusVoteTimerText.gameObject.SetActive(shouldShowVote);
        _bonusVoteEndedText.gameObject.SetActive(false);

        if (shouldShowVote) {
            _bonusVoteDialogGroup.gameObject.SetActive(true);
            _bonusVoteDialogGroup.alpha = 1.0f;
        }
        else {
            _bonusVoteDialogGroup.gameObject.SetActive(false);
        }

        // The middle slot starts selected, and the arrow's x is reset to 0 to match it.
        _selectedSlot = 1;
        _newSlot = _selectedSlot;

        _arrowCanvasGroup.transform.localPosition = new Vector2(0.0f, _arrowCanvasGroup.transform.localPosition.y);
        itemSlots[_newSlot].Select(true);

        CameraMover.Instance.LevelUpSize();
        _animator.enabled = true;
        _animator.Play("LevelUp");
        // Skipping stays off until StartSkippable or FireConfetti.
        m_skippable = false;
    }

    /// <summary>
    /// Records the chosen bonus and starts the exit chain; onlySelectOne turns repeat calls from
    /// submit, click or vote into no-ops until TurnSelectorOn.
    /// </summary>
    public void BonusSelected(int Slot)
    {
        if (onlySelectOne)
            return;

        AudioManager.Instance.PlayPromotionBonusSelect();
        _receiveInput = false;
        onlySelectOne = true;
        myCanvasGroup.interactable = false;
        myCanvasGroup.blocksRaycasts = false;

        _selectedSlot = Slot;
        _selectedBonus = bonusSlots[Slot];

        StartSelectedHighlight();
    }

    public void StartPlayerCelebration()
    {
        PlayerControls.Instance.PlayCelebrateAnim();
    }

    public void FireConfetti()
    {
        PromotionVFX.Instance.Trigger();
        StartParticles();
        StartSkippable();
    }

    public void StartSkippable()
    {
        m_skippable = true;
    }

    public void EndSkippable()
    {
        m_skippable = false;
    }

    public void AnimatePromotedStar()
    {
        // Uses the star and level UpdateStars stored for this promotion.
        _stars[_nextStar].SetLevel(_nextStarLevel,true);
    }

    public void StartCardStamp()
    {
        AudioManager.Instance.PlayPromotionStamp();
    }

    public void UpdateCardJobTitles()
    {
        AudioManager.Instance.PlayPromotionJobImprove();
        _cardJobTitle.text = _jobTitle;
        _cardJobTitleNew.text = _jobTitle;
    }

    /// <summary>
    /// Moves to the bonus choice stage: the background fades from alpha 0 to 1 over one second,
    /// only the slot at _newSlot is marked, and any vote dialog fades out over 1.5 seconds.
    /// </summary>
    public void StartSecondStageTransition()
    {
        PlayerControls.Instance.ChangeRenderLayer(false, PlayerAnimationController.LayerChange.LC_Capture);
        _background.enabled = true;
        _background.DOKill();
        _background.color = _background.color.SetAlpha(0.0f);
        _background.DOFade(1.0f, 1.0f);
        StartParticles();
        myJobTitleText.Animate(true);

        for (int i = 0; i < bonusSlots.Length; i++)
        {
            itemSlots[i].Select(_newSlot == i);
        }

        if(_bonusVoteDialogGroup.gameObject.activeSelf) {
            _bonusVoteDialogGroup.DOFade(0.0f, 1.5f);
        }

        AudioManager.Instance.PlayPromotionCardDown();
    }

    public void FirstStageAnimationFinished()
    {
        TurnSelectorOn();
        // Selection input is enabled here, while skipping leads here through the stage 2 fade's
        // OnComplete.
        _animator.enabled = false;
    }

    public void StartParticles()
    {
        // Guard keeps a running effect from restarting, since both FireConfetti and
        // StartSecondStageTransition call this.
        if (!_particles.isPlaying)
        {
            _particles.Play();
        }
    }

    void TurnSelectorOn()
    {
        myCanvasGroup.interactable = true;
        myCanvasGroup.blocksRaycasts = true;

        onlySelectOne = false;
        _receiveInput = true;
    }

    /// <summary>
    /// First link of the exit chain; each later step starts from the previous tween's OnComplete,
    /// so the order is fixed: background fade, punch-in with canvas fade, then the return to
    /// gameplay.
    /// </summary>
    void StartSelectedHighlight()
    {
        for (int i = 0; i < itemSlots.Length; i++)
        {
            if (i == _selectedSlot)
            {
                itemSlots[i].PlayerSelected();
            }
            else
            {
                itemSlots[i].PlayerDidntSelect();
            }
        }

        _particles.Stop();
        _stage2Canvas.DOKill();
        _stage2Canvas.DOFade(0.0f, 0.5f);

        _background.DOKill();
        // DOKill drops any running background tween so only this fade's callback advances the
        // chain.
        _background.DOFade(0.0f, 0.5f).OnComplete(PunchCardInToPlayer);
    }

    void PunchCardInToPlayer()
    {
        PlayerControls.Instance.ChangeRenderLayer(true, PlayerAnimationController.LayerChange.LC_Dead);
        itemSlots[_selectedSlot].PunchIn();

        AudioManager.Instance.PlayHectorHappy(PlayerControls.Instance.transform.position);

        myCanvasGroup.DOFade(0.0f, 0.5f).OnComplete(StartReenteringGameplay);
    }

    void StartReenteringGameplay()
    {
        WorldBlanker.Instance.PromotionEnd();
        ShockwaveManager.Instance.CreateShockwave(PlayerControls.Instance.CentreBody, _shockwaveRadius, _shockwaveIntensity, _shockwaveSpeedMultiplier, _shockwaveWaveSize);
        AudioManager.Instance.PlayPromotionShockwave();
        CameraMover.Instance.EndLevelUp();
        // _selectedBonus was set in BonusSelected and is applied only here, at the end of the
        // chain.
        BonusState.Instance.Apply(_selectedBonus.ID);
        GameplayHUD.Instance.SwitchOn(0.5f);
        TurnItAllOff();
    }

    void TurnItAllOff()
    {
        // Clearing _bonusVote makes the next promotion without a stream hide the vote UI.
        LiveStreamManager.EndVote(_bonusVote);
        _bonusVote = null;

        myJobTitleText.Animate(false);
        gameObject.SetActive(false);
        GameGlobals.Instance.ChangeState(GameGlobals.GameState.GS_BonusSelected);
    }

    /// <summary>
    /// Unassigned skips the category check; the duplicate check covers only slots filled so far in
    /// the current draw.
    /// </summary>
    bool IsBonusValid(PlayerBonus bonus, BonusCategory category)
    {
        // Category has been selected
        if (category != BonusCategory.Unassigned)
        {
            if (category != bonus.Category)
            {
                return false;
            }
        }

        // Not a duplicate
        for (int i = 0; i < bonusSlots.Length; i++)
        {
            if (bonusSlots[i] == bonus)
                return false;
        }


        return true;
    }

    /// <summary>
    /// Spreads the XP level over the stars. With 5 stars and level 7, starIncrement is 2 and
    /// levelIncrement 1: stars 0 and 1 show level 2, stars 2 to 4 level 1, and star 2 is next to
    /// reach level 2.
    /// </summary>
    void UpdateStars()
    {
        int cachedXPLevel = SaveManager.Save.SharedState.CurrentXPLevel;
        int starsCount = _stars.Length;
        int starIncrement = cachedXPLevel % starsCount;
        int levelIncrement = cachedXPLevel / starsCount;
        
        for (int i = 0; i < starsCount; i++)
        {
            if (i < starIncrement)
            {
                _stars[i].SetLevel(levelIncrement + 1);
            }
            else
            {
                _stars[i].SetLevel(levelIncrement);
            }
        }

        _nextStar = starIncrement;
        _nextStarLevel = levelIncrement + 1;
    }
}
