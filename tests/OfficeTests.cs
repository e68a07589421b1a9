/*
 * Drives the office front end through a stepped engine loop: each test starts with Begin, which
 * resets the loop, points game data at a new folder, boots the first scene and builds the objects
 * kept for the whole run by hand. PickSlot then loads a save slot and changes scene the way the
 * save-slot menu does. Each test then makes the requested scene active with EnterScene, builds
 * that scene's objects, runs frames and fires animation events by hand, and checks both live state
 * and the save read back from disk. Every error or exception logged along the way lands in
 * s_problems, and each test ends by asserting that list is empty. PickSlot must come after Begin,
 * because it uses s_manager, and before StartMonth or PassAJob, which need a loaded save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using I2.Loc;
using Manager;
using Menus;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class OfficeTests
{
	/// <summary>
	/// Recreated by each Begin; holds the message and stack trace of every error or exception
	/// logged since then.
	/// </summary>
	static List<string> s_problems;
	/// <summary>
	/// The GameManager the first scene creates; PickSlot, StartMonth and PassAJob change scenes and
	/// shared state through it, so they only work after Begin has set it.
	/// </summary>
	static GameManager s_manager;
	// Handed-in prefabs sit under this inactive holder, so only their copies come alive.
	static GameObject s_assets;

	/// <summary>
	/// Warnings and plain log messages are ignored; only Error and Exception entries count as
	/// problems.
	/// </summary>
	static void Collect(string condition, string stackTrace, LogType type)
	{
		if (type == LogType.Error || type == LogType.Exception)
		{
			s_problems.Add(condition + "\n" + stackTrace);
		}
	}

	static T Place<T>(string name, Component parent = null) where T : Component
	{
		// A null parent is passed on as a null transform rather than dereferenced, so objects can
		// also be placed at the root of the active scene.
		return RunTests.Place<T>(name, parent == null ? null : parent.transform);
	}

	// A button prompt as the menus hold them: a canvas group, the pad's image and the mouse's button.
	static T Prompt<T>(string name, Component parent) where T : Component
	{
		T prompt = Place<T>(name, parent);
		prompt.gameObject.AddComponent<CanvasGroup>();
		Place<Image>("Image", Place<RectTransform>("Controller", prompt));
		Place<RectTransform>("Button", prompt);
		return prompt;
	}

	static Localize Localized(string name, Component parent)
	{
		// The TextMeshProUGUI is added beside the Localize component so the translated text has a
		// text component to land in; tests read it back there, as with the goal label and the
		// loading tip.
		Localize text = Place<Localize>(name, parent);
		text.gameObject.AddComponent<TextMeshProUGUI>();
		return text;
	}

	// Starts the program, then places what the first scene, the title's audio scene and the
	// cutscene scene keep for the whole run: audio, the save icon, the pointer, the event system,
	// the platform presence and the cutscene manager with its wipes.
	static void Begin()
	{
		EngineLoop.Reset();
		// Every run gets a folder named with a fresh GUID, so saves written by one test or one
		// loop pass are never read by another.
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid()));
		s_problems = new List<string>();
		// The handler is removed before it is added, so calling Begin several times, as the zone
		// test does once per case, leaves one subscription and no message is collected twice.
		Application.logMessageReceived -= Collect;
		Application.logMessageReceived += Collect;
		EnginePlayer.LoadFirstScene();
		EngineLoop.Run(5);
		// This is looked up only after five frames, so the first scene has had time to create its
		// manager.
		s_manager = UnityEngine.Object.FindObjectOfType<GameManager>();

		s_assets = new GameObject("Assets");
		// Keeping the holder inactive means the prefabs under it never run their own code, and
		// DontDestroyOnLoad keeps them alive through later scene changes while Resources still
		// hands them out.
		s_assets.SetActive(false);
		UnityEngine.Object.DontDestroyOnLoad(s_assets);
		ControllerButtonSet buttons = Place<ControllerButtonSet>("MouseKeyboard", s_assets.transform);
		buttons.Buttons = new ControllerButtonImagePair[0];
		// Registered under the path the prompts load from, with no button images in the set.
		Resources.AddAsset("ControllerButtonSets/MouseKeyboard", buttons.gameObject);

		new GameObject("PlaylistController").AddComponent<DarkTonic.MasterAudio.PlaylistController>();
		new GameObject("AudioManager").AddComponent<AudioListener>().gameObject.AddComponent<AudioManager>();
		SaveIcon saveIcon = Place<SaveIcon>("SaveIcon");
		saveIcon.gameObject.AddComponent<CanvasGroup>();
		Place<Animator>("Icon", saveIcon);
		MousePointer pointer = Place<MousePointer>("MousePointer", Place<CanvasGroup>("PointerCanvas"));
		pointer.gameObject.AddComponent<Image>();
		pointer._pointers = new[] { new MousePointerTypes(), new MousePointerTypes(), new MousePointerTypes() };
		pointer.m_collision = Place<RectTransform>("Collision");
		new GameObject("EventSystem").AddComponent<EventSystem>();
		new GameObject("SteamRichPresence").AddComponent<SteamRichPresence>();

		GameObject cutscenes = new GameObject("CutsceneManager");
		cutscenes.AddComponent<RectTransform>();
		cutscenes.AddComponent<CanvasGroup>();
		CutsceneSkipButton skip = Prompt<CutsceneSkipButton>("Skip", cutscenes.transform);
		skip.m_counterImage = Place<Image>("Counter", skip);
		Animator wipe = Place<Animator>("GhostWipe", cutscenes.transform);
		wipe.gameObject.AddComponent<CanvasGroup>();
		Animator mask = Place<Animator>("GhostMask", cutscenes.transform);
		mask.gameObject.AddComponent<CanvasGroup>();
		mask.gameObject.AddComponent<Mask>();
		CanvasGroup foreground = Place<CanvasGroup>("BlackForeground", cutscenes.transform);
		foreground.gameObject.AddComponent<Image>();
		CutsceneManager manager = cutscenes.AddComponent<CutsceneManager>();
		// Both the wipe and the mask report their animation end back to the same manager;
		// PlayCutsceneThrough fires the mask's end to reveal a loaded cutscene.
		wipe.gameObject.AddComponent<ScreenWipeGhost>()._cutsceneManager = manager;
		mask.gameObject.AddComponent<ScreenWipeGhost>()._cutsceneManager = manager;
		manager.m_ghostWipeToBlack = wipe;
		manager.m_ghostMask = mask;
		manager.m_blackForegroundCanvasGroup = foreground;
		manager.m_blackBackgroundCanvasGroup = Place<CanvasGroup>("BlackBackground", cutscenes.transform);
		manager.m_blackBarCanvasGroup = Place<CanvasGroup>("BlackBars", cutscenes.transform);
		// The holder sits under the mask, and PlayCutsceneThrough looks for the running Cutscene
		// among its children.
		manager.m_cutsceneHolder = Place<RectTransform>("Holder", mask);
		manager.m_cutsceneSkipButton = skip;
		manager.m_actorColours = new ActorColour[0];
		manager.m_officeBackgrounds = new[] { Place<Image>("Office", cutscenes.transform), Place<Image>("Wrecked", cutscenes.transform) };
		// Two frames let the newly placed components run their start-up before any test step.
		EngineLoop.Run(2);
	}

	// The save-slot menu's pick (CharSelect.Button_SelectSlot, then LoadNextScene after its fade):
	// a new slot goes to the month's start, one with days played to the job map.
	static void PickSlot(int slot)
	{
		SaveManager.SetSaveSlot(slot);
		AudioManager.Instance.PlayUISelect();
		SaveManager.Load();
		LanguageManager.SetLanguageFromSave();
		AWUtils.SetUpControllerAssignment(SaveManager.Save.Options.m_P2Controls);
		AudioManager.Instance.SetVolumeFromSave();
		s_manager.SharedState.SelectChar(GameSetup.Character.Man);
		SaveManager.Instance.SlotHasBeenSelected = true;
		// A slot whose day is still 0 has not begun a month, so it goes to WeekBegin. On a fresh
		// data folder slot 1 is at day 0, which is why the month test can enter WeekBegin straight
		// after PickSlot(1).
		s_manager.ChangeScene(SaveManager.Save.SharedState.Day == 0 ? Scenes.WeekBegin : Scenes.JobSelect);
		// Four frames let the requested scene begin loading; EnterScene adds four more before
		// activating it.
		EngineLoop.Run(4);
	}

	// The month as WeekBegin's Start registers it, and on to the job map as its OnClickStart goes.
	static void StartMonth()
	{
		// The order matches the month start: the stat is counted first, then the shared state
		// starts its week, then the job map is requested.
		StatManager.Instance.RegisterMonthStarted();
		s_manager.SharedState.StartWeek();
		s_manager.ChangeScene(Scenes.JobSelect);
	}

	// A month begun, the office zone opened as the job map unlocks it, a job there confirmed as the
	// map does, passed as the run registers it, and its invoice to pay as the results store it.
	static void PassAJob(int pay)
	{
		StartMonth();
		// The office zone is marked both wanting to unlock and unlocked, as the job map leaves it,
		// so the office sees a zone it can play.
		SaveManager.Save.SharedState.MapZoneWantsToUnlock.Add(JobEnvironment.Office.ToString());
		SaveManager.Save.SharedState.MapZoneUnlocked.Add(JobEnvironment.Office.ToString());
		// Start, then day advance, then pass, in the order a real run reaches them; the start
		// counts against the office environment, as the pin test reads back.
		StatManager.Instance.RegisterJobStarted(JobEnvironment.Office);
		s_manager.SharedState.AdvanceDay();
		StatManager.Instance.RegisterJobPassed(90f, JobEnvironment.Office);
		// Set last, as the amount waiting on the new-money screen; it is banked into earnings only
		// when that screen is continued.
		SaveManager.Save.SharedState.NewMoney = pay;
	}

	static void EnterScene(string path)
	{
		EngineLoop.Run(4);
		// SetActiveScene returns false for a scene that is not loaded, so this assertion also
		// checks the earlier scene change finished. New GameObjects then go into this scene.
		Assert.True(SceneManager.SetActiveScene(SceneManager.GetSceneByName(path)));
	}

	// A cutscene prefab under Resources/Cutscenes: its root and timeline, no actors.
	static void HandInCutscene(Cutscenes cutscene)
	{
		// Placed under the inactive holder, so only the copy the cutscene manager makes from
		// Resources ever runs.
		Cutscene prefab = Place<Cutscene>(cutscene.ToString(), s_assets.transform);
		prefab.gameObject.AddComponent<Animator>();
		Resources.AddAsset("Cutscenes/" + cutscene, prefab.gameObject);
	}

	// The reveal after the cutscene is set up, then the timeline's last event, then the fade out.
	static void PlayCutsceneThrough()
	{
		// A cutscene must already be playing; this helper only finishes one that the code under
		// test has started.
		Assert.True(CutsceneManager.Instance.CutscenePlaying);
		CutsceneManager.Instance.m_ghostMask.GetComponent<ScreenWipeGhost>().AnimationFinished();
		// The cutscene copy is found under the manager's holder, so the reveal above must not move
		// it elsewhere.
		CutsceneManager.Instance.m_cutsceneHolder.GetComponentInChildren<Cutscene>().AnimationEvent();
		// Seventy frames leave room for the fade out before checking the cutscene reports itself
		// finished.
		EngineLoop.Run(70);
		Assert.True(CutsceneManager.Instance.CutsceneFinished);
	}

	// The job-select scene: the office menu (Map), its quit dialogue and background; the job board
	// with the office zone (open from the start) and the park (1000 to open), its close-up pin, the
	// pin prefab and the ghost wipe; the new-money screen with its calendar, jars and coin.
	static Office PlaceOffice()
	{
		// Needs an earlier change to the job map, from PickSlot on a slot with days played,
		// StartMonth or PassAJob.
		EnterScene("Scenes/Menus/JobSelect");
		LocalizationManager.AddTerm("JOBNAME_OFFICE_00", "The Haunted Copier");
		foreach (string term in new[] { "UI_CALENDAR_00", "UI_CALENDAR_01", "UI_CALENDAR_02", "UI_NOTES_00", "UI_GOAL" })
		{
			// Each of these terms translates to its own key in lower case, so an assertion can
			// expect a value such as "ui_goal" without another table.
			LocalizationManager.AddTerm(term, term.ToLower());
		}

		GameObject root = new GameObject("Office");
		root.AddComponent<RectTransform>();
		Office office = root.AddComponent<Office>();
		office.m_buttonBars = new ControlContextButtonBar[0];
		office.m_selectButton = Prompt<ControlContextButton>("Select", office);
		office.m_leftButton = Prompt<ControlContextButton>("Left", office);
		office.m_rightButton = Prompt<ControlContextButton>("Right", office);
		office.m_extraLeftButtons = office.m_extraRightButtons = new ControlContextButton[0];
		office.m_menuOptionRoot = Place<RectTransform>("MenuOptions", office);
		// Map is the only menu item, so OpenMap's Button_Select can only open the job board.
		Place<OfficeMenuItem>("Map", office.m_menuOptionRoot).ItemID = OfficeMenuItemID.Map;
		office.m_background = Place<RectTransform>("Background", office);
		office.m_foreground = Place<RectTransform>("Foreground", office);
		office.m_backgroundScalingLayer = Place<RectTransform>("BackgroundScaling", office);
		office.m_foregroundScalingLayer = Place<RectTransform>("ForegroundScaling", office);
		office.m_cutsceneOfficeBackground = Place<CutsceneOfficeBackground>("OfficeArt", office);
		office.m_cutsceneOfficeBackground.m_background = office.m_cutsceneOfficeBackground.gameObject.AddComponent<Image>();
		office.m_handbookLoader = new GameObject("HandbookLoader");
		ConfirmDialogue quit = Place<ConfirmDialogue>("QuitConfirm", office);
		quit.gameObject.AddComponent<CanvasGroup>();
		quit.m_dialogue = Place<RectTransform>("Dialogue", quit);
		quit.m_controlContextBar = Place<ControlContextButtonBar>("Bar", quit);
		office._quitConfirmDialogue = quit;

		JobSelect board = Place<JobSelect>("JobSelect", office);
		office.m_jobSelectCode = board;
		board.m_officeCode = office;
		board._canvasGroup = Place<CanvasGroup>("Board", board);
		board._closeUpGroup = Place<CanvasGroup>("CloseUp", board);
		board._arm = Place<RectTransform>("Arm", board._canvasGroup);
		board._wall = Place<RectTransform>("Wall", board._canvasGroup);
		board._mapBoard = Place<RectTransform>("MapBoard", board._canvasGroup);
		board._progressUI = Place<RectTransform>("Progress", board._canvasGroup);
		board._shadow = Place<RectTransform>("Shadow", board._canvasGroup);
		board.m_buttonBar = Place<ControlContextButtonBar>("Bar", board._canvasGroup);
		board.m_closeUpButtonBar = Place<ControlContextButtonBar>("CloseUpBar", board._closeUpGroup);
		board._boardAnimator = Place<Animator>("BoardAnimation", board._canvasGroup);
		board._boardAnimator.gameObject.AddComponent<JobMapBoard>()._jobSelect = board;
		board._ghostWipe = Place<Animator>("GhostWipe", board);
		// The wipe starts disabled; the pin test expects it enabled once a job is confirmed, and
		// its end event leads to the loading set.
		board._ghostWipe.enabled = false;
		board._ghostWipe.gameObject.AddComponent<ScreenWipeGhost>()._jobSelect = board;
		board._dayName = Place<TextMeshProUGUI>("Day", board._canvasGroup);
		board._totalMoney = Place<TextMeshProUGUI>("Money", board._canvasGroup);
		board._jobNamesEnvironment = new int[5];
		board._closePin = Place<CanvasGroup>("ClosePin", board._closeUpGroup).transform;
		JobCloseUpPin closeUp = Place<JobCloseUpPin>("CloseUpPin", board._closePin);
		closeUp.gameObject.AddComponent<Image>();
		closeUp.gameObject.AddComponent<Button>();
		closeUp._jobTitle = Place<TextMeshProUGUI>("Title", closeUp);
		closeUp._portal = new GameObject("Portal");
		closeUp._arm = new GameObject("Arm");
		closeUp._bossDifficulty = Place<Image>("Boss", closeUp);
		closeUp._difficulty = new[] { Place<Image>("Pip", closeUp), Place<Image>("Pip", closeUp) };
		board._closeUpPin = closeUp;

		// The pin prefab sits under the inactive holder, so pins found under a zone are the copies
		// the board makes from it.
		JobPinDriver pin = Place<JobPinDriver>("Pin", s_assets.transform);
		pin.gameObject.AddComponent<Image>();
		pin.gameObject.AddComponent<Button>();
		pin.gameObject.AddComponent<CanvasGroup>();
		pin.gameObject.AddComponent<Animator>();
		// One sprite slot, shared by both fields.
		pin._backgrounds = pin._selectedBackgrounds = new Sprite[1];
		pin._portal = Place<RectTransform>("Portal", pin).gameObject;
		pin._bossDifficulty = Place<Image>("Boss", pin);
		pin._difficulty = new[] { Place<Image>("Pip", pin), Place<Image>("Pip", pin) };
		board.PinPrefab = pin.gameObject;

		// Each zone is named after its environment and gets two difficulties, two hooks and a
		// coloured image carrying the disintegration effect; the pin test reads that effect's
		// value as 1 on the locked park.
		JobMapZone Zone(JobEnvironment environment, int unlockAmount)
		{
			JobMapZone zone = Place<JobMapZone>(environment + "Zone", board._canvasGroup);
			zone._environment = environment;
			zone._unlockAmount = unlockAmount;
			zone._difficulties = new[] { Place<JobDifficultyDef>("Easy", zone), Place<JobDifficultyDef>("Hard", zone) };
			zone._colouredImage = Place<Image>("Colour", zone);
			zone._colouredImage.gameObject.AddComponent<_2dxFX_DesintegrationFX>();
			Place<RectTransform>("Hook1", zone);
			Place<RectTransform>("Hook2", zone);
			return zone;
		}
		// The office opens at 0 and the park at 1000. Linking the office to the park is what gives
		// the new-money screen its 1000 target, and why banking 1500 puts the park on the
		// wants-to-unlock list.
		board._mapZones = new[] { Zone(JobEnvironment.Office, 0), Zone(JobEnvironment.Park, 1000) };
		board._mapZones[0]._nextZone = board._mapZones[1];

		NewMoney money = Place<NewMoney>("NewMoney", office);
		office.m_newMoneyCode = money;
		money.m_officeCode = office;
		money.m_jobSelect = board;
		money.m_canvasGroup = Place<CanvasGroup>("NewMoneyScreen", money);
		money.m_canvasGroup.gameObject.AddComponent<Animator>();
		money.m_canvasGroup.gameObject.AddComponent<NewMoneyAnimationHandler>().m_newMoney = money;
		money.m_controlBar = Place<ControlContextButtonBar>("Bar", money.m_canvasGroup);
		money.m_calendarMarkers = Place<RectTransform>("Calendar", money.m_canvasGroup);
		// One marker per day up to SharedState.MAX_DAYS; on day 2 the new-money test expects the
		// second marker shown and the third hidden.
		for (int day = 0; day < SharedState.MAX_DAYS; day++)
		{
			Place<CalendarDayMarker>("Day", money.m_calendarMarkers).gameObject.AddComponent<Image>();
		}
		// Three comments; on day 2 the new-money test expects two of them shown.
		money.m_calendarComments = new[] { Localized("Comment", money.m_canvasGroup), Localized("Comment", money.m_canvasGroup), Localized("Comment", money.m_canvasGroup) };
		money.m_note = Localized("Note", money.m_canvasGroup);
		money.m_targetAmountBackground = Place<RectTransform>("TargetBackground", money.m_canvasGroup);
		money.m_targetAmountLabelText = Localized("TargetLabel", money.m_targetAmountBackground);
		money.m_targetAmountText = Place<TextMeshProUGUI>("Target", money.m_targetAmountBackground);
		money.m_currentAmountText = Place<TextMeshProUGUI>("Current", money.m_canvasGroup);
		money.m_currentAmountPointer = Place<RectTransform>("Pointer", money.m_canvasGroup);
		// Five jars; with 1500 banked against the park's 1000 the test expects the first jar shown
		// and the second hidden.
		money.m_jars = new JarFill[5];
		for (int i = 0; i < money.m_jars.Length; i++)
		{
			money.m_jars[i] = Place<JarFill>("Jar", money.m_canvasGroup);
			money.m_jars[i].m_coinPos = Place<RectTransform>("CoinPos", money.m_jars[i]);
			money.m_jars[i].m_maskTransform = Place<RectTransform>("Mask", money.m_jars[i]);
		}
		money.m_coinHolder = Place<RectTransform>("CoinHolder", money.m_canvasGroup);
		money.m_coinHolder.localPosition = new Vector3(0f, 200f, 0f);
		// The coin prefab sits under the inactive holder, like the pin, so only dropped copies
		// run.
		money.m_coinPrefab = Place<DropCoin>("Coin", s_assets.transform);
		money.m_coinPrefab.gameObject.AddComponent<Image>();
		money.m_coinPrefab.m_coinSprites = new Sprite[1];
		money.m_coinPrefab.m_speed = 600f;
		return office;
	}

	// The first second settles, then the office checks what waits for the player.
	static void Settle()
	{
		// Tests call this before checking the office state: after it, a passed job without its
		// cutscene gives Cutscene, pay still waiting gives NewMoney, and otherwise Menu.
		EngineLoop.Run(62);
	}

	// From the office menu to the map: the board's intro clip ends, the zones that want to unlock
	// play their two-second unlock, and the pins go up.
	static JobSelect OpenMap(Office office)
	{
		Settle();
		Assert.Equal(Office.FrontEndState.Menu, office.State);
		// With Map as the only item, selecting opens the board.
		office.Button_Select();
		EngineLoop.Run(35);
		// The board's intro end is an animation event, so it is fired by hand after the board has
		// had 35 frames to start.
		office.m_jobSelectCode._boardAnimator.GetComponent<JobMapBoard>().IntroAnimationFinished();
		// By Settle's rate of about 62 frames a second, these 130 frames run a little past the
		// two-second unlock.
		EngineLoop.Run(130);
		return office.m_jobSelectCode;
	}

	[Fact]
	public void AMonthStartsSavedAndItsIntroRunsToTheCutsceneThenTheJobMap()
	{
		Begin();
		// On a fresh data folder slot 1 is at day 0, so this goes to WeekBegin, the scene entered
		// next.
		PickSlot(1);
		EnterScene("Scenes/Menus/WeekBegin");
		HandInCutscene(Cutscenes.Start_Month);
		LocalizationManager.AddTerm("INTRO_SUBTITLE_00", "It was a dark and stormy night.");
		GameObject root = new GameObject("WeekBegin");
		root.AddComponent<RectTransform>();
		GameObject videoImage = Place<RawImage>("VideoImage", root.transform).gameObject;
		CutsceneSkipButton skip = Prompt<CutsceneSkipButton>("Skip", root.transform);
		skip.m_counterImage = Place<Image>("Counter", skip);
		SubtitlePlayer subtitles = Place<SubtitlePlayer>("Subtitles", root.transform);
		subtitles.gameObject.AddComponent<CanvasGroup>();
		TextMeshProUGUI subtitle = Place<TextMeshProUGUI>("Text", subtitles);
		// The only subtitle shows from one to four seconds into the video.
		subtitles.m_subtitleData = new[] { new SubtitlePlayer.SubtitleData { m_textKey = "INTRO_SUBTITLE_00", m_startTime = 1f, m_endTime = 4f } };
		WeekBegin week = root.AddComponent<WeekBegin>();
		week.m_videoName = "Intro.mp4";
		week.m_videoRenderTexture = new RenderTexture(1920, 1080, 0);
		week.m_quadRenderer = Place<MeshRenderer>("Quad", root.transform);
		week.m_uiVideoRenderer = videoImage;
		week.m_skipButton = skip;
		week.m_subtitles = subtitles;
		skip.m_weekBeginCode = week;
		// Two frames let WeekBegin start, which registers the month and saves; the reload below
		// checks the file on disk, not only memory.
		EngineLoop.Run(2);

		// The month is registered from day 1 with the level-up and new money reset, and saved.
		SaveManager.Load();
		Assert.Equal(1, StatManager.Instance.GetMonthsStarted());
		// The month starts on day 1, which is why later tests that confirm a job expect day 2.
		Assert.Equal(1, SaveManager.Save.SharedState.Day);
		Assert.Equal(0, SaveManager.Save.SharedState.CurrentXP);
		Assert.Equal(1, SaveManager.Save.SharedState.CurrentXPLevel);
		Assert.Equal(BonusState.Instance.m_Data.LevelUpBase, SaveManager.Save.SharedState.NextXPTarget);
		Assert.Equal(0, SaveManager.Save.SharedState.NewMoney);

		// The intro plays with its subtitle up to its cutscene point, where the ghost wipes it.
		VideoPlayer video = UnityEngine.Object.FindObjectOfType<VideoPlayer>();
		Assert.Equal(Path.Combine(Application.streamingAssetsPath, "Intro.mp4"), video.url);
		// About two seconds in, inside the subtitle's one-to-four-second window.
		EngineLoop.Run(120);
		Assert.Equal("It was a dark and stormy night.", subtitle.text);
		Animator wipe = CutsceneManager.Instance.m_ghostWipeToBlack;
		// Frames run until the wipe animator enters its ScreenWipeGhost state, with a cap of 5000
		// so a missed cutscene point fails the test instead of hanging it.
		for (int frame = 0; frame < 5000 && !wipe.GetCurrentAnimatorStateInfo(0).IsName("ScreenWipeGhost"); frame++)
		{
			EngineLoop.RunFrame();
		}
		// Pins the frame the video had reached when the wipe began.
		Assert.Equal(2100, video.frame);

		// The month's cutscene loads behind the wipe; once revealed the video is put away.
		wipe.GetComponent<ScreenWipeGhost>().AnimationFinished();
		EngineLoop.Run(40);
		Assert.True(videoImage.activeSelf);
		PlayCutsceneThrough();
		Assert.False(videoImage.activeSelf);
		Assert.False(video.gameObject.activeSelf);

		// Then on to the job map, the cutscene recorded as seen.
		EngineLoop.Run(4);
		Assert.True(SceneManager.GetSceneByName("Scenes/Menus/JobSelect").isLoaded);
		Assert.False(SceneManager.GetSceneByName("Scenes/Menus/WeekBegin").isLoaded);
		SaveManager.Load();
		Assert.Contains(Cutscenes.Start_Month, SaveManager.Save.Cutscenes.m_playedScenes);
		Assert.Empty(s_problems);
	}

	[Fact]
	public void AfterAPassedJobTheOfficePlaysItsCutsceneThenNewMoneyAndAsksBeforeQuitting()
	{
		Begin();
		PickSlot(1);
		PassAJob(400);
		Office office = PlaceOffice();
		HandInCutscene(Cutscenes.Job_Passed);
		Settle();
		// A passed job whose cutscene has not been seen sends the office to its cutscene first;
		// three more frames let the cutscene start before it is played through.
		Assert.Equal(Office.FrontEndState.Cutscene, office.State);
		EngineLoop.Run(3);
		PlayCutsceneThrough();

		// The pay waits on the new-money screen until it is continued.
		Assert.Contains(Cutscenes.Job_Passed, SaveManager.Save.Cutscenes.m_playedScenes);
		Assert.Equal(Office.FrontEndState.NewMoney, office.State);
		Assert.True(office.m_newMoneyCode.m_canvasGroup.gameObject.activeSelf);
		// Nothing is banked while the screen waits.
		Assert.Equal(0, SaveManager.Save.SharedState.PlayerEmployee.Earnings);
		// MakeInteractive is the screen clip's animation event, fired by hand; the 200 frames
		// cover the coin drop and the count.
		office.m_newMoneyCode.m_canvasGroup.GetComponent<NewMoneyAnimationHandler>().MakeInteractive();
		EngineLoop.Run(200);
		office.m_newMoneyCode.Button_Continue();
		EngineLoop.Run(40);
		Assert.Equal(Office.FrontEndState.Menu, office.State);
		Assert.Equal(400, SaveManager.Save.SharedState.PlayerEmployee.Earnings);

		// Quitting asks first; only the confirmation quits.
		office.Button_Quit();
		Assert.Equal(Office.FrontEndState.QuitConfirm, office.State);
		Assert.True(office._quitConfirmDialogue.GetComponent<CanvasGroup>().interactable);
		// Thirty frames with the dialogue up show that waiting alone never quits; only the confirm
		// does.
		EngineLoop.Run(30);
		Assert.False(EngineLoop.QuitRequested);
		office._quitConfirmDialogue.Button_Confirm();
		Assert.True(EngineLoop.QuitRequested);
		Assert.Empty(s_problems);
	}

	[Fact]
	public void APinPickedAndConfirmedOnTheMapStartsTheJobAndLoadsTheLoadingSet()
	{
		Begin();
		PickSlot(1);
		StartMonth();
		// The map opens from the office and the office zone unlocks; the park stays shut.
		JobSelect board = OpenMap(PlaceOffice());
		Assert.Equal(JobSelect.JobSelectState.Map, board.State);
		JobPinDriver pin = Assert.Single(board._mapZones[0].GetComponentsInChildren<JobPinDriver>());
		Assert.Empty(board._mapZones[1].GetComponentsInChildren<JobPinDriver>());
		// A value of 1 on the park's effect is how a shut zone is drawn.
		Assert.Equal(1f, board._mapZones[1]._colouredImage.GetComponent<_2dxFX_DesintegrationFX>().Desintegration);
		Assert.Equal("JOBNAME_OFFICE_00", pin.JobParams.Name);

		// The pin's placing clip makes it clickable; a click zooms in, a click on the close-up confirms.
		EngineLoop.Run(2);
		JobParams job = pin.JobParams;
		Assert.True(pin.GetComponent<Animator>().enabled);
		Button button = pin.GetComponent<Button>();
		// Made clickable by hand, as the end of the placing clip would make it.
		button.interactable = true;
		button.onClick.Invoke();
		EngineLoop.Run(2);
		Assert.Equal(JobSelect.JobSelectState.Zoomed, board.State);
		Assert.Equal("The Haunted Copier", board._closeUpPin._jobTitle.text);
		board._closeUpPin.GetComponent<Button>().onClick.Invoke();
		EngineLoop.Run(2);

		// Assert.Same checks it is the pin's own JobParams object, not an equal copy, that the
		// game setup now holds.
		Assert.Same(job, s_manager.SharedState.GameSetup.jobParams);
		Assert.True(board._ghostWipe.enabled);
		SaveManager.Load();
		// The month began on day 1, and confirming the job moved it to day 2.
		Assert.Equal(2, SaveManager.Save.SharedState.Day);
		Assert.True(SaveManager.Save.SharedState.Started);
		Assert.Equal(1, StatManager.Instance.GetJobsStartedEnvironment(JobEnvironment.Office));
		Assert.Contains(JobEnvironment.Office.ToString(), SaveManager.Save.SharedState.MapZoneUnlocked);

		// The ghost wipe's end loads the loading screen's set.
		board._ghostWipe.GetComponent<ScreenWipeGhost>().AnimationFinished();
		EngineLoop.Run(4);
		Assert.True(SceneManager.GetSceneByName("Scenes/GameExtra/Loading").isLoaded);
		Assert.False(SceneManager.GetSceneByName("Scenes/Menus/JobSelect").isLoaded);
		Assert.Empty(s_problems);
	}

	[Fact]
	public void AZoneOffersOneJobUntilAThirdOfTheWayToTheNextAndOnlyTheTutorialOnTheFirstDay()
	{
		// Earnings banked this month, a tutorial set on the zone, and the office zone's pins.
		foreach ((int earnings, bool tutorial, int pins) in new[] { (332, false, 1), (333, false, 2), (333, true, 1) })
		{
			// Begin runs again for each case, so each one starts with a fresh data folder and a
			// fresh problem list.
			Begin();
			PickSlot(1);
			StartMonth();
			SaveManager.Save.SharedState.PlayerEmployee.AddEarnings(earnings);
			Office office = PlaceOffice();
			JobMapZone zone = office.m_jobSelectCode._mapZones[0];
			// Cleared in the cases without a tutorial, so no difficulty can match it.
			zone._tutorial = tutorial ? Place<JobDifficultyDef>("Tutorial", zone) : null;
			OpenMap(office);
			JobPinDriver[] made = zone.GetComponentsInChildren<JobPinDriver>();
			Assert.Equal(pins, made.Length);
			// Every pin uses the tutorial difficulty exactly when one is set, and none does
			// otherwise.
			Assert.All(made, pin => Assert.Equal(tutorial, pin.JobParams.Difficulty == zone._tutorial));
			Assert.Empty(office.m_jobSelectCode._mapZones[1].GetComponentsInChildren<JobPinDriver>());
			Assert.Empty(s_problems);
		}
	}

	[Fact]
	public void ContinuingNewMoneyBanksItUnlocksTheNextZoneAndSaves()
	{
		Begin();
		PickSlot(1);
		PassAJob(1500);
		// This month's first pass has had its cutscene already.
		SaveManager.Save.Cutscenes.m_playedScenes.Add(Cutscenes.Job_Passed);
		Office office = PlaceOffice();
		NewMoney money = office.m_newMoneyCode;
		Settle();
		Assert.Equal(Office.FrontEndState.NewMoney, office.State);

		// Day 2 of the calendar, two of the three comments, and the jar towards the park's 1000.
		Assert.True(money.m_calendarMarkers.GetChild(1).gameObject.activeSelf);
		Assert.False(money.m_calendarMarkers.GetChild(2).gameObject.activeSelf);
		Assert.Equal(2, Array.FindAll(money.m_calendarComments, c => c.gameObject.activeSelf).Length);
		Assert.Equal("ui_goal", money.m_targetAmountLabelText.GetComponent<TextMeshProUGUI>().text);
		// The target is the park's unlock amount, the office zone's next zone.
		Assert.Equal(AWUtils.FormatMoney(1000), money.m_targetAmountText.text);
		Assert.True(money.m_jars[0].gameObject.activeSelf);
		Assert.False(money.m_jars[1].gameObject.activeSelf);

		// The coins drop once the screen's clip is in, and the count ends on the total.
		money.m_canvasGroup.GetComponent<NewMoneyAnimationHandler>().MakeInteractive();
		EngineLoop.Run(200);
		Assert.Equal(AWUtils.FormatMoney(1500), money.m_currentAmountText.text);
		money.Button_Continue();
		EngineLoop.Run(2);

		SaveManager.Load();
		Assert.Equal(1500, SaveManager.Save.SharedState.PlayerEmployee.Earnings);
		// Continuing banks the waiting pay and clears it; 1500 reaches the park's 1000, so the
		// park now wants to unlock.
		Assert.Equal(0, SaveManager.Save.SharedState.NewMoney);
		Assert.Contains(JobEnvironment.Park.ToString(), SaveManager.Save.SharedState.MapZoneWantsToUnlock);

		// Back in the office, the park's unlock is what comes next.
		EngineLoop.Run(35);
		Assert.Equal(Office.FrontEndState.Cutscene, office.State);
		Assert.False(money.m_canvasGroup.gameObject.activeSelf);
		Assert.Empty(s_problems);
	}

	[Fact]
	public void TheSimpleScreenFadesIntoTheJobMapAndTheLoadingScreenShowsATipBeforePlay()
	{
		Begin();
		// Placed before PickSlot so the fade is in place before the first scene change it has to
		// cover.
		SimpleLoadingScreen fade = Place<SimpleLoadingScreen>("SimpleLoadingScreen");
		fade.m_FadeTime = 0.5f;
		fade.m_CanvasGroup = fade.gameObject.AddComponent<CanvasGroup>();
		fade.m_LoadingCanvasGroup = Place<CanvasGroup>("Loading", fade);
		fade.m_LoadingIcon = Place<Image>("Icon", fade.m_LoadingCanvasGroup);
		PickSlot(1);

		// The job map is asked for only once the screen has faded in.
		StartMonth();
		EngineLoop.Run(20);
		// After 20 frames the screen already blocks clicks, but the job map is not even a valid
		// scene yet, because it is not requested until the fade is in.
		Assert.True(fade.m_CanvasGroup.blocksRaycasts);
		Assert.False(SceneManager.GetSceneByName("Scenes/Menus/JobSelect").IsValid());
		EngineLoop.Run(20);
		// By 40 frames the half-second fade is done, and only then has the job map loaded.
		Assert.Equal(1f, fade.m_CanvasGroup.alpha);
		Assert.True(SceneManager.GetSceneByName("Scenes/Menus/JobSelect").isLoaded);

		// A job confirmed on the map (as JobSelect does), then its wipe's end asks for the loading set.
		JobDifficultyDef difficulty = Place<JobDifficultyDef>("Difficulty");
		// Built directly with the difficulty placed above, as the map's confirmation would leave
		// it, so the loading screen has a job to name.
		s_manager.SharedState.GameSetup.jobParams = new JobParams(7, JobEnvironment.Office, difficulty, "JOBNAME_OFFICE_00", false, false, false);
		s_manager.ChangeScene(Scenes.LoadGame);
		EnterScene("Scenes/GameExtra/Loading");
		LocalizationManager.AddTerm("JOBNAME_OFFICE_00", "The Haunted Copier");
		LocalizationManager.AddTerm("TIP_00", "Vacuum the ghosts.");
		// Only these two tips have translations, so the test accepts whichever of them the screen
		// picks.
		LocalizationManager.AddTerm("TIP_03", "Mind the slime.");
		GameObject root = new GameObject("LoadingScreen");
		root.AddComponent<RectTransform>();
		GameObject standard = Place<RectTransform>("Standard", root.transform).gameObject;
		GameObject ghostWorld = Place<RectTransform>("GhostWorld", root.transform).gameObject;
		LoadingScreen loading = root.AddComponent<LoadingScreen>();
		loading._canvasGroup = root.AddComponent<CanvasGroup>();
		loading.loadingMessage = Place<TextMeshProUGUI>("Message", root.transform);
		loading.loadingMessageShadow = Place<TextMeshProUGUI>("Shadow", root.transform);
		loading.background = Place<Image>("Background", root.transform);
		loading._tipLocaliser = Localized("Tip", root.transform);
		loading._camera = Place<Camera>("LoadingCamera", root.transform);
		loading._skyAnimator = Place<Animator>("Sky", root.transform);
		loading._ghostAnimator = Place<Animator>("GhostWipe", root.transform);
		loading._ghostAnimator.gameObject.AddComponent<ScreenWipeGhost>()._loadingScreen = loading;
		loading._standardLoading = standard;
		loading._ghostWorldLoading = ghostWorld;
		loading._vanAnimation = Place<Animator>("Van", standard.transform).gameObject.AddComponent<LoadingVanAnimation>();
		loading._ghostWorldAnimation = Place<Animator>("Portal", ghostWorld.transform).gameObject.AddComponent<LoadingVanAnimation>();
		EngineLoop.Run(1);

		// The message is the job's translated name in quotes.
		Assert.Equal("\"The Haunted Copier\"", loading.loadingMessage.text);
		Assert.Contains(loading._tipLocaliser.Term, new[] { "TIP_00", "TIP_03" });
		Assert.Equal(LocalizationManager.GetTranslation(loading._tipLocaliser.Term), loading._tipLocaliser.GetComponent<TextMeshProUGUI>().text);
		Assert.True(standard.activeSelf);
		Assert.False(ghostWorld.activeSelf);

		// The reverse wipe's end sets the van off and the play set loads; the screen stays over it.
		loading._ghostAnimator.GetComponent<ScreenWipeGhost>().AnimationFinished();
		// The wipe's end starts the van clip at once, before any frame runs.
		Assert.True(loading._vanAnimation.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("VanEnter"));
		EngineLoop.Run(4);
		Assert.True(SceneManager.GetSceneByName("Scenes/Gameplay").isLoaded);
		Assert.False(SceneManager.GetSceneByName("Scenes/GameExtra/Loading").isLoaded);
		// Compared with the Unity == operator; the loading screen is still the live instance after
		// its own scene has unloaded.
		Assert.True(LoadingScreen.Instance == loading);
		Assert.Empty(s_problems);
	}
}
