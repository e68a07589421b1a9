/*
 * Runs the job map screen as a four-state machine: None, Map, Unlocking and Zoomed. Start resets
 * the UI and the lists. SwitchOn then sets up the zones, creates pins for the jobs gathered
 * through AddJob, fades in and starts the board animation. IntroAnimationFinished either enables
 * input or starts the zone unlock sequences. Update polls pins for clicks and opens the close-up.
 * JobSelected writes the chosen job into shared state, advances the day and saves. ChangeState
 * pairs exit and enter actions for every state switch.
 */
using DG.Tweening;
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Menus
{
	public class JobSelect : Manager.GameSceneBase
	{
		/// <summary>
		/// Only the first instance to reach Awake is stored; later ones leave it unchanged.
		/// </summary>
		public static JobSelect Instance;

		[Space(10)]
		[Header("General settings")]
		public int _jobsPerBoard = 4;
		public int _minDifficultySet;
		public int _maxDifficultySet = 2;
		public AnimationCurve _difficultyDistributionCurve;

		[Space(10)]
		[Header("Handles")]
		public JobMapZone[] _mapZones;
		public Transform _arm;
		public Transform _wall;
		public Transform _mapBoard;
		public RectTransform _shadow;

		public RectTransform _progressUI;

		public ControlContextButtonBar m_buttonBar;
		public ControlContextButtonBar m_closeUpButtonBar;

		public Animator _boardAnimator;

		[Space(5)]
		public Transform _closePin;
		public Animator _ghostWipe;

		[Space(5)]
		public JobCloseUpPin _closeUpPin;

		public Office m_officeCode;

		[Space(5)]
		public CanvasGroup _canvasGroup;
		public CanvasGroup _closeUpGroup;

		[Space(5)]
		public GameObject PinPrefab;

		[Space(5)]
		public TMPro.TextMeshProUGUI _dayName;
		public TMPro.TextMeshProUGUI _totalMoney;

		[Space(10)]
		[Header("Job Name ranges")]
		public int _jobNamesGeneric;
		/// <summary>
		/// Overwritten on the first name lookup with the count of localized names for environment
		/// indexes 0 to 4, so it needs at least five entries.
		/// </summary>
		public int[] _jobNamesEnvironment;

		[Space(10)]
		[Header("Debug")]
		[SerializeField]
		private JobSelectState m_state;
		public JobSelectState State { get { return m_state; } private set { m_state = value; } }

		[SerializeField]
		private bool m_interactive;

		public bool HasAnimatedOn { get; private set; } = false;

		/// <summary>
		/// Parallel to _randomJobs: AddJobPin places the pin for job i on hook i.
		/// </summary>
		private List<Transform> _hooks;

		[SerializeField]
		private bool RunFakeGame;

		[SerializeField]
		private List<JobPinDriver> _pinDrivers;

		private List<JobParams> _randomJobs;

		private JobPinDriver _lastClickedDriver;

		/// <summary>
		/// Last object the arm moved to; UpdateArm skips a repeat of it unless forced.
		/// </summary>
		private GameObject _lastSelected;

		// Keeping track of jobnames so that we can make sure there's no repeats
		private List<string> _usedJobNames;

		public enum JobSelectState
		{
			None = 0,
			Map,
			Unlocking,
			Zoomed
		}

		private Vector3 _armRestingPosition;

		/// <summary>
		/// False until a pin has been auto-selected after SwitchOn.
		/// </summary>
		bool m_doneInitialHighlight = false;

		private bool m_doneZoneSetup;

		public override void Awake()
		{
			if (!Instance)
			{
				Instance = this;
			}

			base.Awake();
		}

		/// <summary>
		/// Holds the Unlocking check in Update until IntroAnimationFinished has started the zone
		/// sequences. Without it the screen would drop to Map before any zone began playing.
		/// </summary>
		private bool m_startedUnlockingSequence = false;

		void Start()
		{
			// JobSelected sets Started, so finding it still set here means the last job never
			// finished; level-up targets and inventory are reset.
			if (SaveManager.Save.SharedState.Started)
			{
				Debug.LogWarning("Player has job started flag set - they need their stuff resetting");
				SaveManager.Save.SharedState.Started = false;
				SharedState.ResetLevelUpTargets();
				SaveManager.Save.Inventory = new SaveInventory();
			}

			_canvasGroup.alpha = 0f;

			// Stretches both canvas groups to fill their parents at unit scale.
			var rect = _canvasGroup.GetComponent<RectTransform>();
			rect.offsetMin = Vector2.zero;
			rect.offsetMax = Vector2.zero;
			rect.localScale = Vector3.one;

			rect = _closeUpGroup.GetComponent<RectTransform>();
			rect.offsetMin = Vector2.zero;
			rect.offsetMax = Vector2.zero;
			rect.localScale = Vector3.one;

			_closeUpGroup.alpha = 0f;
			_closeUpGroup.interactable = false;
			_closeUpGroup.blocksRaycasts = false;

			Debug.Log("[JobSelect] It is day " + SaveManager.Save.SharedState.Day);
			_dayName.text = string.Format("{0} / {1}", SaveManager.Save.SharedState.Day, Manager.SharedState.MAX_DAYS);
			UpdatePlayerEarnings();

			SaveManager.Save.SharedState.Company.OnDayStart(SaveManager.Save.SharedState.Day);

			// The lists are created only here, so AddJob and SwitchOn must come after Start.
			_hooks = new List<Transform>();
			_randomJobs = new List<JobParams>();
			_pinDrivers = new List<JobPinDriver>();
			_usedJobNames = new List<string>();

			m_startedUnlockingSequence = false;
			_boardAnimator.enabled = false;

			MousePointer.Instance.Hide(false);

			// Captured so that leaving the None state can snap the arm back here.
			_armRestingPosition = _arm.position;

			_canvasGroup.interactable = false;
			_canvasGroup.blocksRaycasts = false;
			SetInteractive(false);
			if (GameManager)
			{
				GameManager.EnableMenuCamera(true);
			}
		}

		void Update()
		{
			switch (State)
			{
				case JobSelectState.Map:
					{
						if (!m_interactive)
							return;

						// Falls back to selecting the last pin whenever the current selection is
						// not one of the pins, including when nothing is selected, but only if
						// that pin is interactive.
						if (!m_doneInitialHighlight
							|| (!ControlContextManager.Instance.UsingMouseAndKeyboard
								&& EventSystem.current.currentSelectedGameObject == null)
							|| !IsAValidJobPin(EventSystem.current.currentSelectedGameObject))
						{
							if (_pinDrivers != null && _pinDrivers.Count > 0 && _pinDrivers[_pinDrivers.Count - 1] != null && _pinDrivers[_pinDrivers.Count - 1].IsInteractive)
							{
								m_doneInitialHighlight = true;
								EventSystem.current.SetSelectedGameObject(_pinDrivers[_pinDrivers.Count - 1].gameObject);
							}
						}

						if (HasAnimatedOn && EventSystem.current.currentSelectedGameObject != null)
						{
							UpdateArm(EventSystem.current.currentSelectedGameObject);
						}

						// OnClickJob calls ResetClicked on every pin, so a click handled here
						// clears the flags on the rest.
						for (int i = 0; i < _pinDrivers.Count; i++)
						{
							JobPinDriver pin = _pinDrivers[i];

							if (pin.IsClicked)
							{
								OnClickJob(pin);
							}
						}
						break;
					}
				case JobSelectState.Unlocking:
					{
						if (!m_startedUnlockingSequence)
							return;

						// Stays in Unlocking while any zone still plays its sequence. The switch
						// to Map then rebuilds pins and saves through the Unlocking exit actions.
						bool isPlayingUnlocking = false;
						for (int i = 0; i < _mapZones.Length; i++)
						{
							if (_mapZones[i].IsPlayingUnlockSequence)
							{
								isPlayingUnlocking = true;
							}
						}

						if (!isPlayingUnlocking)
						{
							ChangeState(JobSelectState.Map);
						}
						break;
					}
				case JobSelectState.Zoomed:
					if (!m_interactive)
						return;

					// JobSelected does its work only while the ghost wipe is off and then turns it
					// on, so a click flag that stays set does nothing on later frames.
					if (_closeUpPin.IsClicked)
					{
						JobSelected();
					}
					break;
			}
		}

		/// <summary>
		/// Fades out and returns to None. The next switch out of None resets the arm and
		/// HasAnimatedOn.
		/// </summary>
		public void Button_Back()
		{
			if (!m_interactive)
				return;

			_canvasGroup.DOKill();
			_canvasGroup.DOFade(0, 0.5f);
			_canvasGroup.interactable = false;
			_canvasGroup.blocksRaycasts = false;
			SetInteractive(false);
			ChangeState(JobSelectState.None);
			m_officeCode.ReturnedFromOtherScreen();
		}

		/// <summary>
		/// Input is turned off even while the ghost wipe runs; in that case the close-up stays
		/// open.
		/// </summary>
		public void Button_CloseCloseUp()
		{
			if (!m_interactive)
				return;

			SetInteractive(false);

			if (!_ghostWipe.enabled)
			{
				ChangeState(JobSelectState.Map);
				StartCoroutine(ActivateLastClickedDriver());
			}
		}

		/// <summary>
		/// When the state is Map, pins are built and input enabled. Otherwise each zone that wants
		/// to unlock and is not yet unlocked starts its sequence, and the flag lets Update wait for
		/// those sequences to end.
		/// </summary>
		public void IntroAnimationFinished()
		{
			Debug.Log(" IntroAnimationFinished ");
			HasAnimatedOn = true;

			if (State == JobSelectState.Map)
			{
				UpdateJobs();
				SetInteractive(true);
			}
			else
			{
				m_startedUnlockingSequence = true;
				Debug.Log("Checking which zones want to unlock right now");
				for (int i = 0; i < _mapZones.Length; i++)
				{
					if (_mapZones[i].WantsToUnlock() && !_mapZones[i].IsUnlocked())
					{
						Debug.Log(" zone " + _mapZones[i]._environment + " is unlocking now");
						_mapZones[i].DoUnlockSequence();
					}
				}
			}
		}

		protected System.Collections.IEnumerator ActivateLastClickedDriver()
		{
			// Reselection waits until the frame ends and is skipped if the state has left Map by
			// then.
			yield return new WaitForEndOfFrame();
			if (_lastClickedDriver != null && State == JobSelectState.Map)
			{
				EventSystem.current.SetSelectedGameObject(_lastClickedDriver.gameObject);
				UpdateArm(_lastClickedDriver.gameObject, true);
			}
		}

		public void PlayNavigationNoise()
		{
			AudioManager.Instance.PlayUINavigationPaper();
		}

		/// <summary>
		/// Hooks and jobs are appended in pairs; the rng argument is not read here.
		/// </summary>
		public void AddJob(Transform hook, JobParams job, MersenneTwister rng)
		{
			_hooks.Add(hook);
			_randomJobs.Add(job);
		}

		private bool m_calculatedJobNameLengths = false;
		/// <summary>
		/// On the first call it counts localized names per environment. It then tries up to 50
		/// random indexes, rejecting keys whose translation is empty or already used. After 50
		/// failures the last key is returned anyway, and every returned key is recorded.
		/// </summary>
		public string GetRandomJobNameForEnvironment(JobEnvironment environment, MersenneTwister rng)
		{
			int minJobNameVariantsCounter = 0;

			string key = string.Empty;

			bool isUnique = false;
			int iterations = 0;

			if (!m_calculatedJobNameLengths)
			{
				m_calculatedJobNameLengths = true;

				// For each environment index 0 to 4 it probes JOBNAME_<ENV>_00 upward until a null
				// or empty translation. If keys _00 to _11 exist, the count is 12.
				for (int i = 0; i <= 4; ++i)
				{
					_jobNamesEnvironment[i] = 0;

					string temp = string.Empty;
					for (int j = 0; j < 50; ++j)
					{
						temp = LocalizationManager.GetTranslation("JOBNAME_" + ( (JobEnvironment)i ).ToString().ToUpper() + "_" + j.ToString("00"));
						if ( temp == null )
						{
							break;
						}
						if ( temp == string.Empty )
						{
							break;
						}

						_jobNamesEnvironment[i] = j + 1;
					}
					Debug.Log("_jobNamesEnvironment " + ( (JobEnvironment)i ) + " - " + _jobNamesEnvironment[i]);
				}
			}

			int maxJobNameVariantsCounter = _jobNamesEnvironment[(int)environment];

			while (!isUnique && iterations < 50)
			{
				isUnique = true;
				iterations++;

				int jobNameVariantsCounter = rng.Range(minJobNameVariantsCounter, maxJobNameVariantsCounter);

				key = "JOBNAME_" + environment.ToString().ToUpper() + "_" + jobNameVariantsCounter.ToString("00");

				if (LocalizationManager.GetTranslation(key) == string.Empty)
				{
					isUnique = false;
				}

				if (_usedJobNames.Contains(key))
				{
					isUnique = false;
				}
			}

			_usedJobNames.Add(key);

			return key;
		}

		/// <summary>
		/// The serialized RunFakeGame toggle routes to the FakeGame scene instead of LoadGame.
		/// </summary>
		public void PlayNextScene()
		{
			if (RunFakeGame)
			{
				GameManager.ChangeScene(Manager.Scenes.FakeGame);
			}
			else
			{
				GameManager.ChangeScene(Manager.Scenes.LoadGame);
			}
		}

		public void UpdateJobs()
		{
			DisplayJobs();
		}

		/// <summary>
		/// Every zone shares one new MersenneTwister. Clearing the selection and
		/// m_doneInitialHighlight makes Update highlight a pin again. The fade's OnStart starts the
		/// board animator, whose intro end calls IntroAnimationFinished. Input stays off until
		/// then.
		/// </summary>
		public void SwitchOn()
		{
			var rng = new MersenneTwister();
			for (int i = 0; i < _mapZones.Length; i++)
			{
				_mapZones[i].Setup(rng, this);
			}

			DisplayJobs();
			UpdatePlayerEarnings();

			for (int i = 0; i < _mapZones.Length; i++)
			{
				_mapZones[i].UpdateVisual();
			}

			EventSystem.current.SetSelectedGameObject(null);
			m_doneInitialHighlight = false;

			_canvasGroup.DOKill();
			_canvasGroup.DOFade(1, 0.5f).OnStart(StartAnimators);
			SetInteractive(false);

			if (IsAnyZoneWantingToUnlock())
			{
				ChangeState(JobSelectState.Unlocking);
			}
			else
			{
				ChangeState(JobSelectState.Map);
			}
		}

		public void UpdatePlayerEarnings()
		{
			_totalMoney.text = AWUtils.FormatMoney(SaveManager.Save.SharedState.PlayerEmployee.Earnings);
		}

		public void StartAnimators()
		{
			_canvasGroup.alpha = 1f;
			_boardAnimator.enabled = true;
			_boardAnimator.Play("jobBoard", -1, 0);
		}

		/// <summary>
		/// Calls CheckForUnlock on every zone, last to first, with no early exit, and reports
		/// whether any returned true.
		/// </summary>
		public bool CheckZoneUnlocking()
		{
			bool willUnlock = false;
			for (int i = _mapZones.Length - 1; i >= 0; i--)
			{
				if (_mapZones[i].CheckForUnlock())
				{
					willUnlock = true;
				}
			}

			return willUnlock;
		}

		public bool HasLastZoneUnlocked()
		{
			// Unlocked zones are saved by environment name, and this checks the last zone in
			// _mapZones.
			return SaveManager.Save.SharedState.MapZoneUnlocked.Contains(_mapZones[_mapZones.Length - 1]._environment.ToString());
		}

		public bool IsAnyZoneWantingToUnlock()
		{
			for (int i = 0; i < _mapZones.Length; i++)
			{
				if (_mapZones[i].WantsToUnlock() && !_mapZones[i].IsUnlocked())
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Does nothing for the current state. Otherwise it runs the old state's exit actions, then
		/// the new state's enter actions. Zoomed scales the wall to 1.1, the board to 1.2 and the
		/// shadow to 1.4, and lifts the progress UI to 155. Leaving Zoomed tweens these back to 1,
		/// 1, 1.2 and 0 over half a second.
		/// </summary>
		private void ChangeState(JobSelectState newState)
		{
			if (newState != State)
			{
				Debug.Log("Job select " + State + " > " + newState);

				//OnExitState;
				switch (State)
				{
					case JobSelectState.None:
						_arm.transform.DOKill();
						_arm.transform.position = _armRestingPosition;
						HasAnimatedOn = false;
						_lastSelected = null;
						break;

					case JobSelectState.Map:
						_canvasGroup.interactable = false;
						break;

					case JobSelectState.Unlocking:
						UpdateJobs();
						SetInteractive(true);
						SaveManager.RequestSave(true);
						break;

					case JobSelectState.Zoomed:
						_closeUpGroup.alpha = 0f;
						_closeUpGroup.interactable = false;
						_closeUpGroup.blocksRaycasts = false;

						_wall.DOKill();
						_mapBoard.DOKill();
						_progressUI.DOKill();
						_shadow.DOKill();

						_wall.DOScale(Vector2.one, 0.5f);
						_mapBoard.DOScale(Vector2.one, 0.5f);
						_progressUI.DOAnchorPosY(0, 0.5f);
						_shadow.DOScale(Vector2.one * 1.2f, 0.5f);

						_closePin.DOKill();
						// Zero duration snaps the close pin back to 0.6 at once.
						_closePin.DOScale(Vector3.one * 0.6f, 0f);
						break;
				}

				State = newState;

				//OnEnterState;
				switch (State)
				{
					case JobSelectState.Map:
						_canvasGroup.interactable = true;
						_canvasGroup.blocksRaycasts = true;
						_arm.gameObject.SetActive(true);

						UpdatePlayerEarnings();
						SetInteractive(true);
						m_buttonBar.SetInteractive(true);
						m_closeUpButtonBar.SetInteractive(false);
						break;

					case JobSelectState.Unlocking:
						// Cleared so Update waits for IntroAnimationFinished before leaving
						// Unlocking.
						m_startedUnlockingSequence = false;
						UpdatePlayerEarnings();
						break;

					case JobSelectState.Zoomed:
						_arm.gameObject.SetActive(false);
						_wall.DOKill();
						_mapBoard.DOKill();
						_progressUI.DOKill();
						_shadow.DOKill();

						_wall.DOScale(Vector2.one * 1.1f, 0.5f);
						_mapBoard.DOScale(Vector2.one * 1.2f, 0.5f);
						_progressUI.DOAnchorPosY(155, 0.5f);
						_shadow.DOScale(Vector2.one * 1.4f, 0.5f);

						_closeUpGroup.alpha = 1f;
						_closeUpGroup.interactable = true;
						_closeUpGroup.blocksRaycasts = true;
						EventSystem.current.SetSelectedGameObject(_closeUpPin.gameObject);

						_closePin.DOKill();
						_closePin.DOPunchScale(Vector3.one * 0.65f, 0.5f, 2, 0.25f);
						m_buttonBar.SetInteractive(false);
						m_closeUpButtonBar.SetInteractive(true);
						break;
				}
			}
		}

		/// <summary>
		/// Uses the current pin count as the hook index, so pins are created in job order and a
		/// hook must exist at that position.
		/// </summary>
		private void AddJobPin(JobParams jobParams, int index, float pauseTimer)
		{
			int i = _pinDrivers.Count;

			Transform hook = _hooks[i];

			var tempObject = Instantiate(PinPrefab, hook.position, hook.rotation, hook);
			var driver = tempObject.GetComponent<JobPinDriver>();
			driver.Initialise(jobParams, index, pauseTimer, this);
			_pinDrivers.Add(driver);
		}

		/// <summary>
		/// Only jobs beyond the existing pin count get a pin, each with a staggered pause of 1 /
		/// new-pin count. Four new jobs get pauses of 0, 0.25, 0.5 and 0.75. With none, the float
		/// division gives infinity, but no pin uses it.
		/// </summary>
		private void DisplayJobs()
		{
			Debug.Log("Displaying " + _pinDrivers.Count + " jobs");

			int pinsBeforeThisDay = 0;
			for (int i = 0; i < _randomJobs.Count; i++)
			{
				if (i >= _pinDrivers.Count)
				{
					pinsBeforeThisDay++;
				}
			}

			float timer = 1f / pinsBeforeThisDay;
			float pauseTimer = 0f;

			for (int i = 0; i < _randomJobs.Count; i++)
			{
				if (i < _pinDrivers.Count)
				{
					Debug.Log("pin already exists for job " + i);
					continue;
				}

				JobParams jobParams = _randomJobs[i];
				AddJobPin(jobParams, i, pauseTimer);

				pauseTimer += timer;
			}
		}

		/// <summary>
		/// Remembers the driver so closing the close-up can reselect it.
		/// </summary>
		private void OnClickJob(JobPinDriver driver)
		{
			AudioManager.Instance.PlayUISelect();

			_lastClickedDriver = driver;

			for (int i = 0; i < _pinDrivers.Count; i++)
			{
				JobPinDriver d = _pinDrivers[i];
				d.ResetClicked();
			}

			_closeUpPin.Initialise(driver);
			ChangeState(JobSelectState.Zoomed);
		}

		/// <summary>
		/// The ghost wipe flag makes this run once. Destroy takes effect at frame end, so JobParams
		/// is still readable below. Setting Started lets the next Start detect an unfinished job.
		/// </summary>
		private void JobSelected()
		{
			if (!_ghostWipe.enabled)
			{
				Destroy(_lastClickedDriver.gameObject);

				_closePin.DOKill();
				_closePin.DOScale(Vector3.one * 1.2f, 2f).SetEase(Ease.OutExpo);
				_closePin.DOMoveY(-735f, 2f);
				_closePin.GetComponent<CanvasGroup>().DOFade(0, 2f);
				_ghostWipe.enabled = true;

				SharedState.GameSetup.jobParams = _lastClickedDriver.JobParams;

				SaveManager.Save.SharedState.CurrentXP = 0;

				StatManager.Instance.RegisterJobStarted(SharedState.GameSetup.jobParams.Environment);

				SharedState.AdvanceDay();

				SaveManager.Save.SharedState.Started = true;

				SaveManager.RequestSave(true);
				MousePointer.Instance.Hide(true);
			}
		}

		/// <summary>
		/// Pins pull the arm to their position. Any other target slides it to local y -400.
		/// </summary>
		private void UpdateArm(GameObject target, bool force = false, float time = 0.5f)
		{
			if (target != _lastSelected || force)
			{
				if (target.GetComponent<JobPinDriver>() != null)
				{
					_arm.transform.DOMove(target.transform.position, time).SetEase(Ease.OutQuint);
				}
				else
				{
					_arm.transform.DOLocalMoveY(-400f, time).SetEase(Ease.OutQuint);
				}

				_lastSelected = target;
			}
		}

		/// <summary>
		/// m_interactive gates Update and the button handlers; the main button bar follows it.
		/// </summary>
		private void SetInteractive(bool Interactive)
		{
			m_interactive = Interactive;
			m_buttonBar.SetInteractive(Interactive);
		}

		/// <summary>
		/// Matches by GameObject against the current pin list.
		/// </summary>
		private bool IsAValidJobPin(GameObject testObject)
		{
			foreach (JobPinDriver driver in _pinDrivers)
			{
				if (driver.gameObject == testObject)
					return true;
			}

			return false;
		}
	}
}
