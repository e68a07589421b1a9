/*
 * Runs the office front-end menu: a horizontal carousel of menu items plus a state machine that
 * hands control to sub-screens and cutscenes. Start gathers the items and highlights Map. Update
 * waits one second in the None state, then picks the entry state and starts loading the Handbook
 * scene additively. Button handlers act only while input is on and the state is Menu. Entering a
 * sub-screen turns input off; returning through ReturnedFromOtherScreen zooms back out and re-runs
 * the entry checks, so pending cutscenes, money or unlocks come before the menu.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;

namespace Menus
{
	public class Office : MonoBehaviour
	{
		/// <summary>
		/// Keeps one Office: a later copy destroys its own GameObject at once and leaves Instance
		/// pointing at the first.
		/// </summary>
		private void Awake()
		{
			if (Office.Instance && Office.Instance != this)
			{
				UnityEngine.Object.DestroyImmediate(base.gameObject);
				return;
			}
			Office.Instance = this;
		}

		/// <summary>
		/// Pairs with the additive load in StartLoadingHandbookAfterDelay.
		/// </summary>
		private void OnDestroy()
		{
			SceneManager.UnloadSceneAsync("Handbook");
		}

		private void Start()
		{
			// Array order follows the hierarchy under m_menuOptionRoot; every option index, and
			// left/right navigation, refers to this order.
			this.m_menuItems = this.m_menuOptionRoot.GetComponentsInChildren<OfficeMenuItem>();
			this.m_newOptionToHighlight = -1;
			foreach (OfficeMenuItem officeMenuItem in this.m_menuItems)
			{
				// When Setup returns true for several items, the last one wins. Update applies the
				// highlight only once the menu is interactive.
				if (officeMenuItem.Setup())
				{
					this.m_newOptionToHighlight = this.FindIndexForOption(officeMenuItem.ItemID);
				}
			}
			// If Map is absent, FindIndexForOption logs a warning and falls back to index 0.
			this.m_currentOption = this.FindIndexForOption(OfficeMenuItemID.Map);
			this.SelectMenuOption(true);
			this.m_handbookLoaded = false;
			if (EnvironmentManager.Instance)
			{
				EnvironmentManager.Instance.NoLongerNeeded();
			}
			if (EnemyManager.Instance)
			{
				EnemyManager.Instance.DeleteAllEnemies(true);
			}
			// Counted up in Update; no entry state is chosen until a full second has passed in
			// None.
			this.m_settleTimer = 0f;

			SteamRichPresence.Instance.UpdatePresenceInMenu();
		}

		private void Update()
		{
			AWUtils.CheckScreenshot();
			if (this.m_interactive && this.State == Office.FrontEndState.Menu)
			{
				if (AWUtils.Cheats)
				{
					this.CheckCheats();
				}
				if (this.m_newOptionToHighlight != -1)
				{
					this.m_currentOption = this.m_newOptionToHighlight;
					this.m_newOptionToHighlight = -1;
					this.SelectMenuOption(false);
				}
			}
			// Fires once: the timer stops advancing at 1, and CheckStatusForEntryStates moves
			// State off None. At a 0.016 s frame time this is about 63 frames.
			if (this.State == Office.FrontEndState.None && this.m_settleTimer < 1f)
			{
				this.m_settleTimer += Time.deltaTime;
				if (this.m_settleTimer >= 1f)
				{
					this.CheckStatusForEntryStates();
					base.StartCoroutine(this.StartLoadingHandbookAfterDelay());
				}
			}
		}

		public void Button_ChangeSelected(int Direction)
		{
			if (!this.m_interactive)
			{
				return;
			}
			if (this.State != Office.FrontEndState.Menu)
			{
				return;
			}
			// The search starts one step beyond the current item and skips items whose IsValid is
			// false. With [Map, Gallery invalid, Handbook], current 0 and Direction +1, it checks
			// index 1, then returns 2. A result of -1 means nothing lies that way, so the
			// selection stays.
			int nextOption = this.FindNextMenuItemInDirection(this.m_currentOption + Direction, Direction);
			if (nextOption != this.m_currentOption && nextOption != -1)
			{
				this.m_currentOption = nextOption;
				this.SelectMenuOption(false);
			}
		}

		public void Button_Options()
		{
			if (!this.m_interactive)
			{
				return;
			}
			if (this.State != Office.FrontEndState.Menu)
			{
				return;
			}
			this.SetInteractive(false);
			this.SetState(Office.FrontEndState.Options);
		}

		public void Button_Quit()
		{
			if (!this.m_interactive)
			{
				return;
			}
			if (this.State != Office.FrontEndState.Menu)
			{
				return;
			}
			this.SetInteractive(false);
			this.SetState(Office.FrontEndState.QuitConfirm);
		}

		public void Button_Select()
		{
			if (!this.m_interactive)
			{
				return;
			}
			// CanSetState also requires the Menu state and, for Handbook, a loaded scene. Input is
			// turned off only after this check passes.
			if (!this.CanSetState(this.m_menuItems[this.m_currentOption].ItemID))
			{
				return;
			}
			this.SetInteractive(false);
			switch (this.m_menuItems[this.m_currentOption].ItemID)
			{
			case OfficeMenuItemID.Map:
				this.SetState(Office.FrontEndState.JobSelect);
				return;
			case OfficeMenuItemID.Gallery:
				this.SetState(Office.FrontEndState.Gallery);
				return;
			case OfficeMenuItemID.Handbook:
				this.SetState(Office.FrontEndState.Handbook);
				return;
			case OfficeMenuItemID.Challenges:
				this.SetState(Office.FrontEndState.Challenges);
				return;
			default:
				return;
			}
		}

		public void Button_SelectNow(int iD)
		{
			if (!this.m_interactive)
			{
				return;
			}
			if (this.State != Office.FrontEndState.Menu)
			{
				return;
			}
			// If the id has no item, index 0 is used, so the validity check runs on item 0.
			int optionIndex = this.FindIndexForOption((OfficeMenuItemID)iD);
			if (!this.m_menuItems[optionIndex].IsValid)
			{
				return;
			}
			this.m_currentOption = optionIndex;
			this.SelectMenuOption(false);
			this.Button_Select();
		}

		public void Quit_Confirm()
		{
			Debug.Log("Quitting!");
			Application.Quit();
		}

		public void Quit_Cancel()
		{
			// Passed to the quit dialogue as its cancel callback; entering Menu turns input back
			// on.
			this.SetState(Office.FrontEndState.Menu);
		}

		/// <summary>
		/// Used as the completion callback for Options and for cutscenes. It re-runs the full entry
		/// priority rather than going straight to Menu.
		/// </summary>
		public void ReturnedFromOtherScreen()
		{
			this.ZoomScene(false);
			this.CheckStatusForEntryStates();
		}

		/// <summary>
		/// CanSetState requires this flag before Handbook can be entered. The loader indicator that
		/// SelectMenuOption shows while Handbook is highlighted is hidden here.
		/// </summary>
		public void HandbookLoaded()
		{
			this.m_handbookLoaded = true;
			if (this.m_handbookLoader.activeInHierarchy)
			{
				this.m_handbookLoader.SetActive(false);
			}
		}

		/// <summary>
		/// Priority order: a cutscene that actually plays, then unclaimed money, then a zone
		/// waiting to unlock on the map, else the plain menu.
		/// </summary>
		private void CheckStatusForEntryStates()
		{
			if (this.CheckForCutscenes())
			{
				this.SetState(Office.FrontEndState.Cutscene);
				return;
			}
			if (this.CheckForNewMoney())
			{
				this.SetState(Office.FrontEndState.NewMoney);
				return;
			}
			if (this.m_jobSelectCode.IsAnyZoneWantingToUnlock())
			{
				this.SetState(Office.FrontEndState.JobSelect);
				return;
			}
			this.SetState(Office.FrontEndState.Menu);
		}

		/// <summary>
		/// Side effects for the state being left run first, then those for the new state. State is
		/// assigned last, so the log line and the first switch both see the old value.
		/// </summary>
		private void SetState(Office.FrontEndState newState)
		{
			Debug.Log("Main office menu state change " + this.State.ToString() + " > " + newState.ToString());
			switch (this.State)
			{
			case Office.FrontEndState.None:
			case Office.FrontEndState.Menu:
				this.SetInteractive(false);
				// Menu entry restarts the ghost-portal audio at 0.75 when the background is
				// Wrecked, so leaving the menu stops it.
				if (CutsceneManager.Instance.OfficeBackgroundState == OfficeBackgroundStates.Wrecked)
				{
					AudioManager.Instance.StopGhostPortal();
				}
				break;
			}
			switch (newState)
			{
			// Cutscene has no case here, because CheckForCutscenes has already started playback
			// before this is called.
			case Office.FrontEndState.Menu:
				if (SimpleLoadingScreen.Instance)
				{
					SimpleLoadingScreen.Instance.EndFade();
				}
				if (AudioManager.Instance)
				{
					AudioManager.Instance.StartPlaying(AudioManager.Playlists.PL_Menu);
				}
				if (CutsceneManager.Instance.OfficeBackgroundState == OfficeBackgroundStates.Wrecked)
				{
					AudioManager.Instance.PlayGhostPortal(0.75f);
				}
				this.SetInteractive(true);
				break;
			case Office.FrontEndState.Challenges:
				this.ZoomScene(true);
				this.m_challengesCode.SwitchOn();
				break;
			case Office.FrontEndState.Handbook:
				this.ZoomScene(true);
				if (Handbook.Instance != null)
				{
					Handbook.Instance.SwitchOn();
				}
				else
				{
					Debug.LogError(" No Handbook Instance!");
				}
				break;
			case Office.FrontEndState.JobSelect:
				if (SimpleLoadingScreen.Instance)
				{
					SimpleLoadingScreen.Instance.EndFade();
				}
				if (AudioManager.Instance)
				{
					AudioManager.Instance.StartPlaying(AudioManager.Playlists.PL_Menu);
				}
				this.ZoomScene(true);
				this.m_jobSelectCode.SwitchOn();
				break;
			case Office.FrontEndState.Gallery:
				this.ZoomScene(true);
				this.m_galleryCode.SwitchOn();
				break;
			case Office.FrontEndState.Options:
				// Options returns through ReturnedFromOtherScreen, so its closing re-runs the
				// entry checks.
				Options.Instance.SwitchOn(true, true, new Options.OnClosingOptionsEvent(this.ReturnedFromOtherScreen));
				break;
			case Office.FrontEndState.QuitConfirm:
				this._quitConfirmDialogue.SwitchOn(new ConfirmDialogue.OnButtonPressedEvent(this.Quit_Confirm), new ConfirmDialogue.OnButtonPressedEvent(this.Quit_Cancel));
				break;
			case Office.FrontEndState.NewMoney:
				if (SimpleLoadingScreen.Instance)
				{
					SimpleLoadingScreen.Instance.EndFade();
				}
				if (AudioManager.Instance)
				{
					AudioManager.Instance.StartPlaying(AudioManager.Playlists.PL_Menu);
				}
				this.m_newMoneyCode.SwitchOn();
				break;
			}
			this.State = newState;
		}

		/// <summary>
		/// The parameter is a menu item id, not a FrontEndState.
		/// </summary>
		private bool CanSetState(OfficeMenuItemID newState)
		{
			if (this.State != Office.FrontEndState.Menu)
			{
				return false;
			}
			if (newState == OfficeMenuItemID.Handbook && !this.m_handbookLoaded)
			{
				Debug.LogWarning("Cannot set state to Handbook as it is not loaded yet.");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Keeps the flag and every context button bar in step.
		/// </summary>
		private void SetInteractive(bool Interactive)
		{
			this.m_interactive = Interactive;
			foreach (ControlContextButtonBar controlContextButtonBar in this.m_buttonBars)
			{
				controlContextButtonBar.SetInteractive(Interactive, false);
			}
		}

		/// <summary>
		/// Returns the first match. On no match it logs and returns 0, so callers always get an
		/// index that is in range for a non-empty array.
		/// </summary>
		private int FindIndexForOption(OfficeMenuItemID menuItemID)
		{
			for (int i = 0; i < this.m_menuItems.Length; i++)
			{
				if (this.m_menuItems[i].ItemID == menuItemID)
				{
					return i;
				}
			}
			Debug.LogWarning("Couldn't find menu option " + menuItemID.ToString());
			return 0;
		}

		private void SelectMenuOption(bool Immediate)
		{
			// Label keys come from the upper-cased enum name; for example, Map gives
			// "UI_OFFICE_MENU_MAP".
			this.m_selectButton.m_localisationString = "UI_OFFICE_MENU_" + this.m_menuItems[this.m_currentOption].ItemID.ToString().ToUpper();
			this.m_selectButton.SetUpLocalisation();
			if (this.m_menuItems[this.m_currentOption].ItemID == OfficeMenuItemID.Handbook)
			{
				this.m_handbookLoader.SetActive(!this.m_handbookLoaded);
			}
			else
			{
				this.m_handbookLoader.SetActive(false);
			}
			// Parallax: the background shifts by minus the item's x so the item is centred. The
			// foreground shift is itemX divided by half the background width, scaled by minus half
			// the foreground width. With background 2000, foreground 1000 and itemX 500: 500/1000
			// = 0.5, and -0.5*1000*0.5 = -250. DOKill stops a running tween so quick presses don't
			// stack, and Immediate uses a zero duration.
			float itemX = this.m_menuItems[this.m_currentOption].transform.localPosition.x;
			this.m_background.DOKill(false);
			this.m_background.DOLocalMoveX(-itemX, Immediate ? 0f : 0.5f, false);
			float foregroundX = itemX / (this.m_background.rect.width * 0.5f);
			foregroundX = -0.5f * this.m_foreground.rect.width * foregroundX;
			this.m_foreground.DOKill(false);
			this.m_foreground.DOLocalMoveX(foregroundX, Immediate ? 0f : 0.5f, false);
			// With no valid item to the left, the arrow and its extras are hidden, made
			// non-interactive and deactivated. Otherwise they are shown and labelled with the
			// neighbour's name.
			int neighbourIndex = this.FindNextMenuItemInDirection(this.m_currentOption - 1, -1);
			if (neighbourIndex == -1)
			{
				this.m_leftButton.Visible(false, Immediate);
				this.m_leftButton.SetInteractive(false);
				this.m_leftButton.gameObject.SetActive(false);
				foreach (ControlContextButton controlContextButton in this.m_extraLeftButtons)
				{
					controlContextButton.Visible(false, Immediate);
					controlContextButton.SetInteractive(false);
					controlContextButton.gameObject.SetActive(false);
				}
			}
			else
			{
				this.m_leftButton.gameObject.SetActive(true);
				this.m_leftButton.Visible(true, Immediate);
				this.m_leftButton.SetInteractive(true);
				this.m_leftButton.m_localisationString = "UI_OFFICE_MENU_" + this.m_menuItems[neighbourIndex].ItemID.ToString().ToUpper();
				this.m_leftButton.SetUpLocalisation();
				foreach (ControlContextButton controlContextButton in this.m_extraLeftButtons)
				{
					controlContextButton.gameObject.SetActive(true);
					controlContextButton.Visible(true, Immediate);
					controlContextButton.SetInteractive(true);
				}
			}
			// Same treatment on the right; the early return skips the show branch.
			neighbourIndex = this.FindNextMenuItemInDirection(this.m_currentOption + 1, 1);
			if (neighbourIndex == -1)
			{
				this.m_rightButton.Visible(false, Immediate);
				this.m_rightButton.SetInteractive(false);
				this.m_rightButton.gameObject.SetActive(false);
				foreach (ControlContextButton controlContextButton in this.m_extraRightButtons)
				{
					controlContextButton.Visible(false, Immediate);
					controlContextButton.SetInteractive(false);
					controlContextButton.gameObject.SetActive(false);
				}
				return;
			}
			this.m_rightButton.gameObject.SetActive(true);
			this.m_rightButton.Visible(true, Immediate);
			this.m_rightButton.SetInteractive(true);
			this.m_rightButton.m_localisationString = "UI_OFFICE_MENU_" + this.m_menuItems[neighbourIndex].ItemID.ToString().ToUpper();
			this.m_rightButton.SetUpLocalisation();
			foreach (ControlContextButton controlContextButton in this.m_extraRightButtons)
			{
				controlContextButton.gameObject.SetActive(true);
				controlContextButton.Visible(true, Immediate);
				controlContextButton.SetInteractive(true);
			}
		}

		/// <summary>
		/// Returns CurrentItem itself when it is valid, so callers pass the current index plus or
		/// minus one. The search recurses past invalid items and gives -1 once it leaves the array.
		/// </summary>
		private int FindNextMenuItemInDirection(int CurrentItem, int Direction)
		{
			if (CurrentItem > -1 && CurrentItem < this.m_menuItems.Length)
			{
				if (this.m_menuItems[CurrentItem].IsValid)
				{
					return CurrentItem;
				}
				return this.FindNextMenuItemInDirection(CurrentItem + Direction, Direction);
			}
			return -1;
		}

		private bool CheckForNewMoney()
		{
			return SaveManager.Save.SharedState.NewMoney > 0;
		}

		/// <summary>
		/// Called only from Update while cheats are enabled, input is on and the state is Menu.
		/// </summary>
		private void CheckCheats()
		{
			if (Input.GetKeyDown(KeyCode.M))
			{
				SaveManager.Save.SharedState.NewMoney += 50000;
				if (this.CheckForNewMoney())
				{
					this.SetState(Office.FrontEndState.NewMoney);
				}
			}
			int highestZone = -1;
			if (Input.GetKeyDown(KeyCode.Alpha2))
			{
				highestZone = 1;
			}
			if (Input.GetKeyDown(KeyCode.Alpha3))
			{
				highestZone = 2;
			}
			if (Input.GetKeyDown(KeyCode.Alpha4))
			{
				highestZone = 3;
			}
			if (Input.GetKeyDown(KeyCode.Alpha5))
			{
				highestZone = 4;
			}
			if (highestZone > 0)
			{
				// Key 4 gives highestZone 3, which marks zones 1, 2 and 3; zone 0 is never touched
				// here.
				for (int i = 1; i <= highestZone; i++)
				{
					this.m_jobSelectCode._mapZones[i].SetWantsToUnlock();
				}
			}
			// The Rewired player is fetched lazily; on the frame it is fetched, the unlock button
			// is not read.
			if (this.m_player == null)
			{
				if (ReInput.players != null)
				{
					this.m_player = ReInput.players.GetPlayer(0);
				}
			}
			else if (this.m_player.GetButtonDown("UnlockCheat"))
			{
				foreach (JobMapZone jobMapZone in this.m_jobSelectCode._mapZones)
				{
					if (!jobMapZone.IsUnlocked())
					{
						jobMapZone.SetWantsToUnlock();
					}
				}
				foreach (OfficeMenuItem officeMenuItem in this.m_menuItems)
				{
					officeMenuItem.IsValid = true;
					officeMenuItem.DebugUnlock = true;
				}
				SaveManager.Save.SharedState.Tokens += 20;
				// Redraws the arrows immediately so items just made valid show up as neighbours.
				this.SelectMenuOption(true);
			}
			LanguageManager.CheckLanguageCheat();
		}

		/// <summary>
		/// Checks run in a fixed order, and the first cutscene that Play accepts wins. A false
		/// return from Play moves on to the next check. Zone unlocks are checked from the latest
		/// zone down. Background advances happen even when no cutscene then plays.
		/// </summary>
		private bool CheckForCutscenes()
		{
			if (SaveManager.Save.SharedState.MapZoneWantsToUnlock.Contains(JobEnvironment.Ghost.ToString()))
			{
				CutsceneManager.Instance.AdvanceOfficeBackgroundStateTo(OfficeBackgroundStates.Wrecked);
				if (CutsceneManager.Instance.Play(Cutscenes.Final_Zone_Unlocked_Part_1, new CutsceneManager.OnCutsceneCompleteEvent(this.ReturnedFromOtherScreen), true))
				{
					return true;
				}
			}
			if (SaveManager.Save.SharedState.MapZoneWantsToUnlock.Contains(JobEnvironment.Industrial.ToString()))
			{
				CutsceneManager.Instance.AdvanceOfficeBackgroundStateTo(OfficeBackgroundStates.Acullt5);
				if (CutsceneManager.Instance.Play(Cutscenes.Industrial_Unlocked, new CutsceneManager.OnCutsceneCompleteEvent(this.ReturnedFromOtherScreen), true))
				{
					return true;
				}
			}
			if (SaveManager.Save.SharedState.MapZoneWantsToUnlock.Contains(JobEnvironment.Restaurant.ToString()))
			{
				CutsceneManager.Instance.AdvanceOfficeBackgroundStateTo(OfficeBackgroundStates.Acullt4);
				if (CutsceneManager.Instance.Play(Cutscenes.Restaurant_Unlocked, new CutsceneManager.OnCutsceneCompleteEvent(this.ReturnedFromOtherScreen), true))
				{
					return true;
				}
			}
			if (SaveManager.Save.SharedState.MapZoneWantsToUnlock.Contains(JobEnvironment.Park.ToString()))
			{
				// The Park variant depends on months started: 3 tries part 3, 2 tries part 2. If a
				// variant isn't accepted, the base Park cutscene is tried.
				if (StatManager.Instance.GetMonthsStarted() == 3 && CutsceneManager.Instance.Play(Cutscenes.Park_Unlocked_3, new CutsceneManager.OnCutsceneCompleteEvent(this.ReturnedFromOtherScreen), true))
				{
					return true;
				}
				if (StatManager.Instance.GetMonthsStarted() == 2 && CutsceneManager.Instance.Play(Cutscenes.Park_Unlocked_2, new CutsceneManager.OnCutsceneCompleteEvent(this.ReturnedFromOtherScreen), true))
				{
					return true;
				}
				if (CutsceneManager.Instance.Play(Cutscenes.Park_Unlocked, new CutsceneManager.OnCutsceneCompleteEvent(this.ReturnedFromOtherScreen), true))
				{
					return true;
				}
			}
			// Thresholds are strict: > 4 means at least five jobs this month, and the months
			// started must be at least three.
			if (StatManager.Instance.GetJobsStartedThisMonth() > 4 && StatManager.Instance.GetMonthsStarted() > 2 && CutsceneManager.Instance.Play(Cutscenes.Five_Jobs_Complete_After_Reset_2, new CutsceneManager.OnCutsceneCompleteEvent(this.ReturnedFromOtherScreen), false))
			{
				return true;
			}
			if (StatManager.Instance.GetJobsStartedPostPark() > 2 && StatManager.Instance.GetMonthsStarted() > 1 && CutsceneManager.Instance.Play(Cutscenes.Three_Park_Jobs_Complete_Post_Reset, new CutsceneManager.OnCutsceneCompleteEvent(this.ReturnedFromOtherScreen), false))
			{
				return true;
			}
			if (StatManager.Instance.GetJobsStartedPostPark() > 1)
			{
				CutsceneManager.Instance.AdvanceOfficeBackgroundStateTo(OfficeBackgroundStates.Acullt3);
				if (CutsceneManager.Instance.Play(Cutscenes.Two_Park_Jobs_Complete, new CutsceneManager.OnCutsceneCompleteEvent(this.ReturnedFromOtherScreen), false))
				{
					return true;
				}
			}
			// One park job only advances the background; no cutscene is tried.
			if (StatManager.Instance.GetJobsStartedPostPark() > 0)
			{
				CutsceneManager.Instance.AdvanceOfficeBackgroundStateTo(OfficeBackgroundStates.Acullt2);
			}
			if (StatManager.Instance.GetJobsStarted() > 11 && CutsceneManager.Instance.Play(Cutscenes.Twelve_Jobs_Complete, new CutsceneManager.OnCutsceneCompleteEvent(this.ReturnedFromOtherScreen), false))
			{
				return true;
			}
			if (StatManager.Instance.GetJobsStarted() > 8 && CutsceneManager.Instance.Play(Cutscenes.Nine_Jobs_Complete, new CutsceneManager.OnCutsceneCompleteEvent(this.ReturnedFromOtherScreen), false))
			{
				return true;
			}
			if (StatManager.Instance.GetJobsStarted() > 3 && CutsceneManager.Instance.Play(Cutscenes.Four_Jobs_Complete, new CutsceneManager.OnCutsceneCompleteEvent(this.ReturnedFromOtherScreen), false))
			{
				return true;
			}
			if (StatManager.Instance.GetJobsPassed() > 0 && CutsceneManager.Instance.Play(Cutscenes.Job_Passed, new CutsceneManager.OnCutsceneCompleteEvent(this.ReturnedFromOtherScreen), false))
			{
				return true;
			}
			// Fires when at least one started job was not passed, and only after the Job_Passed
			// check has been declined.
			if (StatManager.Instance.GetJobsPassed() < StatManager.Instance.GetJobsStarted() && CutsceneManager.Instance.Play(Cutscenes.Job_Failed, new CutsceneManager.OnCutsceneCompleteEvent(this.ReturnedFromOtherScreen), false))
			{
				return true;
			}
			// Reached only when nothing played, so the background is refreshed for the plain menu.
			this.m_cutsceneOfficeBackground.UpdateBackground();
			return false;
		}

		/// <summary>
		/// Both layers scale together to 1.2 in x and y, with z left at 1, or back to 1, over 0.5
		/// s. Killing the running tweens first lets a reversal start from the current scale.
		/// </summary>
		private void ZoomScene(bool In)
		{
			this.m_backgroundScalingLayer.DOKill(false);
			this.m_foregroundScalingLayer.DOKill(false);
			if (In)
			{
				this.m_backgroundScalingLayer.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.5f);
				this.m_foregroundScalingLayer.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.5f);
				return;
			}
			this.m_backgroundScalingLayer.DOScale(Vector3.one, 0.5f);
			this.m_foregroundScalingLayer.DOScale(Vector3.one, 0.5f);
		}

		/// <summary>
		/// Yields one frame first, so the load begins on the frame after Update runs the entry
		/// checks.
		/// </summary>
		private IEnumerator StartLoadingHandbookAfterDelay()
		{
			yield return null;
			SceneManager.LoadSceneAsync("Handbook", LoadSceneMode.Additive);
			yield break;
		}

		public Office.FrontEndState State
		{
			get
			{
				return this.m_state;
			}
			private set
			{
				this.m_state = value;
			}
		}

		/// <summary>
		/// Forwards the job select screen's shared state.
		/// </summary>
		public Manager.SharedState SharedState
		{
			get
			{
				return this.m_jobSelectCode.SharedState;
			}
		}

		public static Office Instance;

		[Space(5f)]
		[Header("Handles")]
		public ControlContextButtonBar[] m_buttonBars;

		public ControlContextButton m_selectButton;

		public Transform m_menuOptionRoot;

		public RectTransform m_background;

		public RectTransform m_foreground;

		public ControlContextButton m_leftButton;

		public ControlContextButton[] m_extraLeftButtons;

		public ControlContextButton m_rightButton;

		public ControlContextButton[] m_extraRightButtons;

		public RectTransform m_backgroundScalingLayer;

		public RectTransform m_foregroundScalingLayer;

		public CutsceneOfficeBackground m_cutsceneOfficeBackground;

		public ControlContextButton m_quitButton;

		public ConfirmDialogue _quitConfirmDialogue;

		/// <summary>
		/// Shown while Handbook is highlighted but its scene has not reported loaded.
		/// </summary>
		public GameObject m_handbookLoader;

		[Space(5f)]
		public JobSelect m_jobSelectCode;

		public Challenges m_challengesCode;

		public Gallery m_galleryCode;

		public NewMoney m_newMoneyCode;

		/// <summary>
		/// Serialized for viewing in the inspector; State is the only accessor.
		/// </summary>
		[Space(5f)]
		[Header("Debug")]
		[SerializeField]
		private Office.FrontEndState m_state;

		[SerializeField]
		private bool m_interactive;

		[SerializeField]
		private int m_currentOption;

		/// <summary>
		/// -1 means no highlight is pending.
		/// </summary>
		[SerializeField]
		private int m_newOptionToHighlight;

		[SerializeField]
		private OfficeMenuItem[] m_menuItems;

		/// <summary>
		/// Rewired player 0, used only for the unlock cheat button.
		/// </summary>
		private Player m_player;

		/// <summary>
		/// Seconds spent in None; see Update.
		/// </summary>
		private float m_settleTimer;

		private bool m_handbookLoaded;

		/// <summary>
		/// None is the state before the first entry check; Cutscene is only entered after playback
		/// has started.
		/// </summary>
		public enum FrontEndState
		{
			None,
			Menu,
			JobSelect,
			Cutscene,
			Challenges,
			Handbook,
			NewMoney,
			Gallery,
			Options,
			QuitConfirm
		}
	}
}
