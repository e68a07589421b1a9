/*
 * Drives the challenges panel. It starts hidden, with its intro animation frozen on the first
 * frame and a random status line picked from the localisation keys. SwitchOn can play one
 * cutscene, which calls ActivateAfterCutscene when done, or it shows the panel directly. Both
 * paths fill in the challenge rows and start the animation. AnimationFinished then makes the panel
 * interactive. Claiming a challenge pays its reward, creates a new one, saves, and slides the row
 * out and back in before input returns. For gamepad or keyboard, the selected claim button is
 * remembered and restored if focus is lost.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using DG.Tweening;
using I2.Loc;

namespace Menus
{


public class Challenges : MonoBehaviour
{
    [Header("Handles")]
    [Space(10)]
    public CanvasGroup _canvasGroup;
	public Animator m_animator;
	public Office m_officeCode;
	public GameObject m_controlBarClaimButton;

    public SimpleChallengeInfo[] _challenges;
    public TextMeshProUGUI _playerName;
    public TextMeshProUGUI _playerStatus;
    public ControlContextButtonBar _buttonBar;
    [Space(5)]
    public GameObject m_nextInObject;
	public TextMeshProUGUI m_nextInValue;


    [Space(10)]
    [Header("Values")]
	public int m_maxStatus;

	[Header("Debug")]
	[SerializeField] private bool _interactive;
	[SerializeField] GameObject m_itemToSelect;
	[SerializeField] float m_activateTimer;
	/// <summary>
	/// Index of the row being replaced. OnClickChallenge sets it before the slide animation, and
	/// the tween callbacks read it.
	/// </summary>
	[SerializeField] private int m_collectingChallenge;

	private void Start()
    {
        _canvasGroup.alpha = 0f;
        _canvasGroup.interactable = false;
        _canvasGroup.blocksRaycasts = false;
		var boxRect = _canvasGroup.GetComponent<RectTransform>();
		boxRect.offsetMin = Vector2.zero;
		boxRect.offsetMax = Vector2.zero;
		boxRect.localScale = Vector3.one;
		_interactive = false;

		// Playing at time 0, forcing Update(0) and setting speed 0 holds the panel in the
		// animation's first pose until StartAnimation sets speed back to 1.
		m_animator.Play("ChallengesNew", -1, 0);
		m_animator.Update(0);
		m_animator.speed = 0;

		m_maxStatus = 0;
		string statusLine = string.Empty;
		// Counts the status keys from 00 up, stopping at the first null or empty translation. If
		// keys 00 to 06 exist, m_maxStatus becomes 7, and Random.Range(0, 7) picks 00 to 06. With
		// no keys, Range(0, 0) returns 0.
		for (int i = 0; i < 50; i++)
		{
			statusLine = LocalizationManager.GetTranslation("UI_CHALLENGES_STATUS_" + (i).ToString("00"));
			if (statusLine == null)
			{
				break;
			}
			if (statusLine == string.Empty)
			{
				break;
			}
			m_maxStatus = i + 1;

		}

		Debug.Log("m_maxStatus " + m_maxStatus);
		_playerStatus.text = LocalizationManager.GetTranslation("UI_CHALLENGES_STATUS_" + Random.Range(0, m_maxStatus).ToString("00"));

	}

    private void Update()
    {
		if (_interactive)
		{
			if (m_itemToSelect != null && ControlContextManager.Instance.UsingMouseAndKeyboard == false)
			{
				// handles jump selection backing up navigation so cursor doesnt fall off the screen
				if (EventSystem.current.currentSelectedGameObject != null)
				{
					// it is just to catch the first auto-selected object, after that they are stored for reinstatement if keyboard navigation breaks
					if (IsValidClaimButton(EventSystem.current.currentSelectedGameObject))
					{
						m_itemToSelect = EventSystem.current.currentSelectedGameObject;
					}
				}
				else
				{
					// The timer is reset only in FindClaimButton. So after the first 0.05 s
					// without focus, any later focus loss is restored on the next frame.
					m_activateTimer += Time.deltaTime;
					if ((m_itemToSelect != null) && (m_activateTimer > 0.05f))
					{
						EventSystem.current.SetSelectedGameObject(m_itemToSelect);
					}
				}
			}
		}
	}

    public void SwitchOn()
    {
		_buttonBar.SetInteractive(false, true);

		if (ChallengeManager.Instance.ChallengesActive == false)
		{
			ChallengeManager.Instance.StartChallenges();
		}

		// is this the first challenge cutscene of the session (and 2nd month of use game being played)?
		if ((StatManager.Instance.GetMonthsStarted() > 1) && (ChallengeManager.Instance.AreAnyChallengesReadyToCollect())
			&& (CutsceneManager.Instance.Play(Cutscenes.First_Challenge_Complete_After_Reset, ActivateAfterCutscene, true) == true))
		{
		}

		// is this the first challenge cutscene of the session (and 1st month of use game being played)?
		else if ((ChallengeManager.Instance.AreAnyChallengesReadyToCollect()) && (CutsceneManager.Instance.Play(Cutscenes.First_Challenge_Complete, ActivateAfterCutscene, true) == true))
		{
		}
		// is this the first time they have been to the challenges
		else if (CutsceneManager.Instance.Play(Cutscenes.Challenge_intro, ActivateAfterCutscene, true) == true)
		{
		}
		else
		{
			UpdateScreenInfo();
			FindClaimButton();


			_canvasGroup.blocksRaycasts = true;
			_canvasGroup.interactable = true;
			_canvasGroup.DOFade(1f, 0.50f);

			StartAnimation();
		}

	}

	public void ActivateAfterCutscene()
    {
		UpdateScreenInfo();
		FindClaimButton();


		_canvasGroup.blocksRaycasts = true;
		_canvasGroup.interactable = true;
		// Set to full alpha at once, not faded like the direct path in SwitchOn.
		_canvasGroup.alpha = 1f;

		StartAnimation();
	}

	public void AnimationFinished()
	{
		MakeInteractive();
	}

	private void UpdateScreenInfo()
    {
		if (ChallengeManager.Instance.ChallengesActive == false)
		{
			ChallengeManager.Instance.StartChallenges();
		}

		for (int index = 0; index < _challenges.Length; index++)
        {
			_challenges[index].ChallengeUpdated(ChallengeManager.Instance.GetChallengeInfo(index), true);
		}


		m_nextInObject.SetActive(false);

		_playerName.text = IDCard.GetShortName();
	}


	private void StartAnimation()
    {
        m_animator.enabled = true;
        m_animator.Play("ChallengesNew", -1, 0);
		m_animator.speed = 1f;
	}

	private void MakeInteractive()
	{
		_interactive = true;
		_buttonBar.SetInteractive(true, false);
	}

	private bool IsValidClaimButton(GameObject button)
	{
		foreach (SimpleChallengeInfo item in _challenges)
		{
			if ((item.m_claimObject == button) && (item.m_claimObject.activeSelf == true))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Picks the first active claim button in row order. Clearing the current selection makes
	/// Update restore focus to it once the 0.05 s timer passes.
	/// </summary>
	private void FindClaimButton()
	{
		// try from the front
		m_itemToSelect = null;
		foreach (SimpleChallengeInfo item in _challenges)
		{
			if (item.m_claimObject.activeSelf == true)
			{
				m_itemToSelect = item.m_claimObject;
				break;
			}
		}


		m_activateTimer = 0f;
		EventSystem.current.SetSelectedGameObject(null);
		SwitchControlBarClaimButton(m_itemToSelect != null);
	}

	private void SwitchControlBarClaimButton(bool on)
	{
		if (m_controlBarClaimButton.activeSelf != on)
		{
			Debug.Log("switching claim button " + on);
			m_controlBarClaimButton.SetActive(on);
		}
	}

	private void AnimatedCompletedChallengeOff()
	{
		_interactive = false;
		_buttonBar.SetInteractive(false, false);
		_canvasGroup.interactable = false;
		EventSystem.current.SetSelectedGameObject(null);

		// The row slides out to x = 1200 over 1 s. UpdateCompletedChallenge then refreshes it and
		// moves it to x = -1050, and it bounces back to 0 before FinishCompletedChallenge brings
		// back input.
		_challenges[m_collectingChallenge].transform.DOLocalMoveX(1200, 1f).SetEase(Ease.InCubic).OnComplete(UpdateCompletedChallenge);
	}

	private void UpdateCompletedChallenge()
	{
		_challenges[m_collectingChallenge].ChallengeUpdated(ChallengeManager.Instance.GetChallengeInfo(m_collectingChallenge), true);

		_challenges[m_collectingChallenge].transform.DOKill();
		_challenges[m_collectingChallenge].transform.localPosition = new Vector2(-1050, _challenges[m_collectingChallenge].transform.localPosition.y);
		_challenges[m_collectingChallenge].transform.DOLocalMoveX(0, 1f).SetEase(Ease.OutBounce).OnComplete(FinishCompletedChallenge);
	}

	private void FinishCompletedChallenge()
	{
		_interactive = true;
		_buttonBar.SetInteractive(true, false);
		_canvasGroup.interactable = true;
		FindClaimButton();
	}

	public void Button_Back()
    {
		if (_interactive == false)
		{
			return;
		}

		_canvasGroup.DOFade(0f, 0.50f);
		_canvasGroup.interactable = false;
		_canvasGroup.blocksRaycasts = false;
		_interactive = false;
		_buttonBar.SetInteractive(false, false);

		m_officeCode.ReturnedFromOtherScreen();
    }

	public void OnClickChallenge(int Index)
	{
		if (_interactive == false)
		{
			return;
		}

		// Cash replaces NewMoney with the reward, while tokens are added to the running total.
		if (ChallengeManager.Instance.GetChallengeInfo(Index).rewardType == ChallengeReward.Cash)
        {
			SaveManager.Save.SharedState.NewMoney = ChallengeManager.Instance.GetChallengeInfo(Index).rewardValue;
        }

		if (ChallengeManager.Instance.GetChallengeInfo(Index).rewardType == ChallengeReward.Tokens)
		{
			SaveManager.Save.SharedState.Tokens += ChallengeManager.Instance.GetChallengeInfo(Index).rewardValue;
		}

		StatManager.Instance.RegisterChallengeCompleted();
		// create new challenge

		for (int attempts = 0; ChallengeManager.Instance.CreateChallenge(Index) == false && attempts < 100; attempts++)
		{ 
			// because these can get generated in the same timestamp window they can generate the same (almost (because random))
			// because the challenge values are being used for save index it must create it before a save
		}


		SaveManager.RequestSave(true);

		m_collectingChallenge = Index;




		if (AudioManager.Instance)
		{
			AudioManager.Instance.PlayUIChallengeCollected();
		}

		AnimatedCompletedChallengeOff();
	}


	public void Button_HighlightedCollect()
	{
		if (_interactive == false)
		{
			return;
		}

		if (AudioManager.Instance)
		{
			AudioManager.Instance.PlayUINavigation();
		}

	}
}
}
