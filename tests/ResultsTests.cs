using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Manager;
using Menus;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ResultsTests
{
	static readonly List<string> s_problems = new List<string>();

	static void Collect(string condition, string stackTrace, LogType type)
	{
		if (type == LogType.Error || type == LogType.Exception)
		{
			s_problems.Add(condition + "\n" + stackTrace);
		}
	}

	static void CollectFromHere()
	{
		Application.logMessageReceived -= Collect;
		Application.logMessageReceived += Collect;
		s_problems.Clear();
	}

	// Hands in the terms named, each reading as its name in lower case.
	static void HandIn(params string[] terms)
	{
		foreach (string term in terms)
		{
			I2.Loc.LocalizationManager.AddTerm(term, term.ToLower());
		}
	}

	// The objects the menus call that live on across scenes: the event system, Steam's presence, the
	// audio (Master Audio keeps its playlist controller), the save icon and the mouse pointer with the
	// button set its control context loads (an asset handed in).
	static void PlaceKeptObjects()
	{
		UnityEngine.Object.DontDestroyOnLoad(new GameObject("EventSystem").AddComponent<EventSystem>().gameObject);
		new GameObject("SteamRichPresence").AddComponent<SteamRichPresence>();
		UnityEngine.Object.DontDestroyOnLoad(new GameObject("PlaylistController").AddComponent<DarkTonic.MasterAudio.PlaylistController>().gameObject);
		new GameObject("AudioManager").AddComponent<AudioListener>().gameObject.AddComponent<AudioManager>();
		SaveIcon saveIcon = RunTests.Place<SaveIcon>("SaveIcon");
		saveIcon.gameObject.AddComponent<CanvasGroup>();
		RunTests.Place<Animator>("SaveIconAnimation", saveIcon.transform);
		GameObject buttonSets = new GameObject("ButtonSets");
		buttonSets.SetActive(false);
		ControllerButtonSet mouseKeyboard = RunTests.Place<ControllerButtonSet>("MouseKeyboard", buttonSets.transform);
		mouseKeyboard.Buttons = new ControllerButtonImagePair[0];
		Resources.AddAsset("ControllerButtonSets/MouseKeyboard", mouseKeyboard.gameObject);
		MousePointer pointer = RunTests.Place<MousePointer>("MousePointer", RunTests.Place<CanvasGroup>("PointerCanvas").transform);
		pointer.gameObject.AddComponent<Image>();
		pointer._pointers = new[] { new MousePointerTypes(), new MousePointerTypes(), new MousePointerTypes() };
		pointer.m_collision = RunTests.Place<RectTransform>("Collision");
	}

	// Starts the program, picks save slot 1 as the save-slot menu does (a new save), and begins the
	// month as the week's start does.
	static GameManager Begin()
	{
		EngineLoop.Reset();
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
		CollectFromHere();
		EnginePlayer.LoadFirstScene();
		PlaceKeptObjects();
		EngineLoop.Run(5);
		GameManager manager = UnityEngine.Object.FindObjectOfType<GameManager>();

		SaveManager.SetSaveSlot(1);
		AudioManager.Instance.PlayUISelect();
		SaveManager.Load();
		LanguageManager.SetLanguageFromSave();
		AWUtils.SetUpControllerAssignment(SaveManager.Save.Options.m_P2Controls);
		AudioManager.Instance.SetVolumeFromSave();
		manager.SharedState.SelectChar(GameSetup.Character.Man);
		SaveManager.Instance.SlotHasBeenSelected = true;

		StatManager.Instance.RegisterMonthStarted();
		manager.SharedState.StartWeek();
		return manager;
	}

	// A job picked on the board, as JobSelect does when one is confirmed; on the last day, after the
	// month's other jobs.
	static void PickJob(GameManager manager, bool potentialWin, bool lastDay = false)
	{
		while (lastDay && SaveManager.Save.SharedState.Day < SharedState.MAX_DAYS - 1)
		{
			manager.SharedState.AdvanceDay();
		}
		JobDifficultyDef difficulty = RunTests.Place<JobDifficultyDef>("Difficulty");
		UnityEngine.Object.DontDestroyOnLoad(difficulty.gameObject);
		difficulty.Type = JobType.Exterminate;
		manager.SharedState.GameSetup.jobParams = new JobParams(7, JobEnvironment.Office, difficulty, "Test job", potentialWin, false, false);
		StatManager.Instance.RegisterJobStarted(JobEnvironment.Office);
		manager.SharedState.AdvanceDay();
	}

	// Asks for a scene set as the code named does, runs the frames that load it and makes its scene
	// the active one, so the objects placed next belong to it.
	static void GoTo(GameManager manager, string[] set)
	{
		manager.ChangeScene(set);
		EngineLoop.Run(3);
		Assert.True(SceneManager.GetSceneByName(set[0]).isLoaded, set[0]);
		SceneManager.SetActiveScene(SceneManager.GetSceneByName(set[0]));
	}

	static bool Loaded(string[] set)
	{
		return SceneManager.GetSceneByName(set[0]).isLoaded;
	}

	// Hold to skip: its controller prompt and its mouse button.
	static CutsceneSkipButton PlaceSkipButton(Transform parent)
	{
		CutsceneSkipButton skip = RunTests.Place<CutsceneSkipButton>("SkipButton", parent);
		skip.gameObject.AddComponent<CanvasGroup>();
		RunTests.Place<Image>("Image", RunTests.Place<RectTransform>("Controller", skip.transform));
		RunTests.Place<RectTransform>("Button", skip.transform);
		skip.m_counterImage = RunTests.Place<Image>("Counter", skip.transform);
		return skip;
	}

	static ControlContextButtonBar PlaceButtonBar(Transform parent)
	{
		ControlContextButtonBar bar = RunTests.Place<ControlContextButtonBar>("ButtonBar", parent);
		bar.gameObject.AddComponent<CanvasGroup>();
		bar.m_setActiveOnStart = false;
		return bar;
	}

	// The results scene: the invoice with its row and header prefabs (under an inactive holder, so
	// only their copies come alive), the total, the stamp and the money that pops up.
	static JobResults PlaceResults()
	{
		Transform assets = new GameObject("Assets").transform;
		assets.gameObject.SetActive(false);
		ResultInvoiceRow Row(string name, bool priced)
		{
			ResultInvoiceRow row = RunTests.Place<ResultInvoiceRow>(name, assets);
			row.gameObject.AddComponent<CanvasGroup>();
			row._name = RunTests.Place<TextMeshProUGUI>("Name", row.transform);
			if (priced)
			{
				row.gameObject.AddComponent<Image>();
				row._value = RunTests.Place<TextMeshProUGUI>("Value", row.transform);
				row._backgroundSprites = new Sprite[2];
				row._textColours = new[] { Color.black, Color.white };
			}
			return row;
		}

		JobResults results = RunTests.Place<JobResults>("JobResults");
		Transform root = results.transform;
		results._invoiceRowPrefab = Row("InvoiceRow", true);
		results._invoiceHeaderPrefab = Row("InvoiceHeader", false);
		results.m_background = RunTests.Place<Image>("Background", root);
		results.m_foreground = new[] { RunTests.Place<Image>("Foreground", root) };
		results._scrollRect = RunTests.Place<ScrollRect>("Scroll", root);
		results._invoiceHolder = RunTests.Place<RectTransform>("Invoice", results._scrollRect.transform);
		results._totalText = RunTests.Place<TextMeshProUGUI>("Total", root);
		results._moneyPile = new[] { RunTests.Place<CanvasGroup>("MoneyPile", root) };
		results._fadeImage = RunTests.Place<Image>("Fade", root);
		results._paidStamp = RunTests.Place<CanvasGroup>("PaidStamp", root).GetComponent<RectTransform>();
		results._wholeInvoice = RunTests.Place<RectTransform>("WholeInvoice", root);
		results._emailCapture = RunTests.Place<CanvasGroup>("EmailCapture", root).gameObject;
		results.m_popUpMoneyHolder = RunTests.Place<RectTransform>("PopUpMoney", root);
		for (int i = 0; i < 20; i++)
		{
			RunTests.Place<InvoicePopUpMoney>("Money", results.m_popUpMoneyHolder).gameObject.AddComponent<Image>();
		}
		results.m_sprites = new Sprite[1];
		results.m_buttonBar = PlaceButtonBar(root);
		return results;
	}

	static string[] RowNames(JobResults results)
	{
		return results._invoiceHolder.GetComponentsInChildren<ResultInvoiceRow>().Select(row => row._name.text).ToArray();
	}

	// The ratings scene: its two buttons and the list of employees.
	static Ratings PlaceRatings()
	{
		new GameObject("BtnNextDay");
		new GameObject("BtnWeekOver");
		RunTests.Place<TextMeshProUGUI>("DebugList");
		Ratings ratings = new GameObject("Ratings").AddComponent<Ratings>();
		EngineLoop.RunFrame();
		return ratings;
	}

	// The cutscene player the cutscene scene holds: its wipes, black covers, holder and skip button.
	static CutsceneManager PlaceCutsceneManager()
	{
		SceneManager.SetActiveScene(SceneManager.GetSceneByName("Cutscenes"));
		CutsceneManager cutscenes = RunTests.Place<CutsceneManager>("CutsceneManager");
		Transform root = cutscenes.transform;
		cutscenes.gameObject.AddComponent<CanvasGroup>();
		cutscenes.m_ghostWipeToBlack = RunTests.Place<Animator>("GhostWipe", root);
		cutscenes.m_ghostWipeToBlack.gameObject.AddComponent<CanvasGroup>();
		cutscenes.m_ghostMask = RunTests.Place<Animator>("GhostMask", root);
		cutscenes.m_ghostMask.gameObject.AddComponent<CanvasGroup>();
		cutscenes.m_ghostMask.gameObject.AddComponent<Mask>();
		cutscenes.m_cutsceneHolder = RunTests.Place<RectTransform>("Holder", cutscenes.m_ghostMask.transform);
		cutscenes.m_blackBackgroundCanvasGroup = RunTests.Place<CanvasGroup>("BlackBackground", root);
		cutscenes.m_blackForegroundCanvasGroup = RunTests.Place<CanvasGroup>("BlackForeground", root);
		cutscenes.m_blackForegroundCanvasGroup.gameObject.AddComponent<Image>();
		cutscenes.m_blackBarCanvasGroup = RunTests.Place<CanvasGroup>("BlackBars", root);
		cutscenes.m_cutsceneSkipButton = PlaceSkipButton(root);
		return cutscenes;
	}

	static WeekEnd PlaceWeekEnd()
	{
		WeekEnd weekEnd = RunTests.Place<WeekEnd>("WeekEnd");
		weekEnd.m_header = RunTests.Place<TextMeshProUGUI>("Header", weekEnd.transform);
		weekEnd.m_detail = RunTests.Place<TextMeshProUGUI>("Detail", weekEnd.transform);
		weekEnd.m_daysValue = RunTests.Place<TextMeshProUGUI>("Days", weekEnd.transform);
		weekEnd.m_moneyValue = RunTests.Place<TextMeshProUGUI>("Money", weekEnd.transform);
		weekEnd.m_fader = RunTests.Place<CanvasGroup>("Fader", weekEnd.transform);
		weekEnd.m_buttonBar = PlaceButtonBar(weekEnd.transform);
		EngineLoop.RunFrame();
		return weekEnd;
	}

	[Fact]
	public void TheFakeGameSubmitsAWinOrALossRegistersItAndGoesToTheResults()
	{
		foreach (bool win in new[] { true, false })
		{
			GameManager manager = Begin();
			PickJob(manager, false);
			// JobSelect's fake-game switch sends the picked job here instead of the loading screen.
			GoTo(manager, Scenes.FakeGame);
			DebugFakeGame fake = new GameObject("DebugFakeGame").AddComponent<DebugFakeGame>();
			fake._defaultButton = new GameObject("BtnWin");
			EngineLoop.RunFrame();
			Assert.Same(fake._defaultButton, EventSystem.current.currentSelectedGameObject);
			// The handbook's stats may read the fastest job before one is passed.
			Assert.Equal(0f, StatManager.Instance.GetFastestSuccessfulJob());

			(win ? (Action)fake.OnClickWin : fake.OnClickLose)();
			EngineLoop.Run(3);

			GameOverResults results = manager.SharedState.LastResults;
			Assert.Equal(win ? GameOverResults.Overall.COMPLETE : GameOverResults.Overall.DIED, results.OverallResult);
			Assert.Equal(win ? fake.FakeScoreWin : fake.FakeScoreLose, results.Score);
			Assert.Equal(results.Score, SaveManager.Save.SharedState.NewMoney);
			Assert.Equal(win ? 1 : 0, StatManager.Instance.GetJobsPassed());
			Assert.Equal(win ? 1 : 0, StatManager.Instance.GetJobsPassedEnvironment(JobEnvironment.Office));
			Assert.Equal(win ? 60f : 0f, StatManager.Instance.GetFastestSuccessfulJob());
			// Either way the made-up minute is played time.
			Assert.Equal(1, StatManager.Instance.GetTotalPlayTime());
			Assert.True(Loaded(Scenes.JobResults));
			Assert.False(Loaded(Scenes.FakeGame));
			Assert.Empty(s_problems);
		}
	}

	[Fact]
	public void TheInvoiceAddsUpToTheScoreThenNextSavesAndGoesToTheRatings()
	{
		foreach (bool complete in new[] { true, false })
		{
			GameOverResults.Overall result = complete ? GameOverResults.Overall.COMPLETE : GameOverResults.Overall.DIED;
			GameGlobals globals = RunTests.StartJob(true);
			GameManager manager = globals.GameManager;
			for (int frame = 0; frame < 60 && !globals.IsPlaying(); frame++)
			{
				EngineLoop.RunFrame();
			}
			// The environment's end art (an asset) is blank; Master Audio keeps its playlist controller.
			EnvironmentManager.Instance.EndGraphics.foregroundPieces = new Sprite[1];
			UnityEngine.Object.DontDestroyOnLoad(DarkTonic.MasterAudio.PlaylistController.InstanceByName("PlaylistController").gameObject);
			new GameObject("SteamRichPresence").AddComponent<SteamRichPresence>();
			if (complete)
			{
				globals.Captures.OnCapture(EnemyType.Buzznessman, 250);
				globals.CashInHand = 120;
			}
			globals.RegisterJobResult(result);
			globals.StopGame(result);
			EngineLoop.Run(5);
			Assert.Empty(RunTests.s_exceptions);

			CollectFromHere();
			HandIn("INVOICE_HEADER_COMPLETE", "INVOICE_HEADER_CAPTURES", "ENEMY_BUZZNESSMAN", "INVOICE_HEADER_MISC", "INVOICE_CASH");
			SceneManager.SetActiveScene(SceneManager.GetSceneByName("JobResults"));
			JobResults screen = PlaceResults();
			int score = manager.SharedState.LastResults.Score;
			if (!complete)
			{
				// A lost job pays nothing: the last row, a header, still closes the invoice.
				Assert.Equal(0, score);
				EngineLoop.Run(180);
				Assert.Equal(new[] { "invoice_header_misc" }, RowNames(screen));
				Assert.Equal(AWUtils.FormatMoney(0), screen._totalText.text);
				Assert.True(screen.m_buttonBar.Interactive);
				Assert.Empty(s_problems);
				continue;
			}

			// The rows pop in half a second apart; Next comes on once the last paying one (the cash,
			// row 7) has added its value, 5 s in.
			Assert.Equal(1370, score);
			EngineLoop.Run(270);
			Assert.Equal(new[] { "invoice_header_complete", "invoice_header_captures", "enemy_buzznessman x 1", "invoice_header_misc", "invoice_cash" }, RowNames(screen));
			Assert.False(screen.m_buttonBar.Interactive);
			EngineLoop.Run(60);
			Assert.Equal(7, screen.LastPayingRow);
			Assert.Equal(AWUtils.FormatMoney(score), screen._totalText.text);
			Assert.True(screen.m_buttonBar.Interactive);

			// Next saves (the save the job's end wrote is gone first) and goes on to the ratings.
			SaveManager.DeleteFile(SaveManager.CurrentSaveSlot());
			screen.OnClickNext();
			screen.OnClickNext();
			EngineLoop.Run(5);
			Assert.True(SaveManager.FileExists(SaveManager.CurrentSaveSlot()));
			SaveManager.Load();
			Assert.Equal(score, SaveManager.Save.SharedState.NewMoney);
			Assert.True(Loaded(Scenes.Ratings));
			Assert.False(Loaded(Scenes.JobResults));
			Assert.Empty(s_problems);
		}
	}

	[Fact]
	public void EveryKindOfLineIsBilledAndAButtonSkipsTheRestOnceTheFadeIsDone()
	{
		GameManager manager = Begin();
		PickJob(manager, false);
		manager.SharedState.GameSetup.jobParams.Difficulty.Type = JobType.Rescue;
		List<RecoveredItem> items = new List<RecoveredItem> { new RecoveredItem { LocaleKey = "ITEM_LAMP", Cost = 300 } };
		List<ComedyBillable> bills = new List<ComedyBillable> { new ComedyBillable { LocaleKey = "BILL_DOOR", Cost = 75 } };
		manager.SharedState.SubmitResults(new GameOverResults(GameOverResults.Overall.COMPLETE, 4475, new List<CaptureRecord>(), bills, items,
			3, 900, 1000, 2000, 150, 220.5f, 50));
		HandIn("INVOICE_HEADER_COMPLETE", "INVOICE_HEADER_RESCUES", "INVOICE_HEADER_RECOVERY", "ITEM_LAMP", "INVOICE_HEADER_RUSH",
			"INVOICE_HEADER_PENSION", "INVOICE_PENSION_BONUS", "INVOICE_HEADER_MISC", "INVOICE_CASH", "BILL_DOOR");
		I2.Loc.LocalizationManager.AddTerm("INVOICE_TIME_BONUS", "done in {0}");
		GoTo(manager, Scenes.JobResults);
		JobResults screen = PlaceResults();
		EngineLoop.RunFrame();
		Assert.Equal(new[] { "invoice_header_complete", "invoice_header_rescues", "x 3", "invoice_header_recovery", "item_lamp", "invoice_header_rush",
			"done in 3:40", "invoice_header_pension", "invoice_pension_bonus", "invoice_header_misc", "invoice_cash", "bill_door" }, RowNames(screen));
		Assert.Equal(17, screen.LastPayingRow);

		// A press while the screen is still black skips nothing.
		Player player = ReInput.players.GetPlayer(0);
		EngineLoop.Run(29);
		player.SetButton("UISubmit", true);
		EngineLoop.Run(2);
		player.SetButton("UISubmit", false);
		EngineLoop.Run(100);
		Assert.Equal(AWUtils.FormatMoney(2000), screen._totalText.text);
		Assert.False(screen.m_buttonBar.Interactive);

		// Once faded in, a press shows the rest at once: each row adds once, and Next comes on.
		player.SetButton("UICancel", true);
		EngineLoop.Run(2);
		Assert.All(screen._invoiceHolder.GetComponentsInChildren<CanvasGroup>(), row => Assert.Equal(1f, row.alpha));
		Assert.Equal(AWUtils.FormatMoney(4475), screen._totalText.text);
		Assert.True(screen.m_buttonBar.Interactive);
		EngineLoop.Run(600);
		Assert.Equal(AWUtils.FormatMoney(4475), screen._totalText.text);
		Assert.Empty(s_problems);
	}

	[Fact]
	public void TheNextDayGoesToTheJobsAndTheLastDayEndsTheMonthAndBeginsTheNext()
	{
		GameManager manager = Begin();
		PlaceCutsceneManager();
		EngineLoop.RunFrame();
		PickJob(manager, false);

		// JobResults' Next brings the ratings; on day 2 only the next day is offered.
		GoTo(manager, Scenes.Ratings);
		Ratings ratings = PlaceRatings();
		Assert.True(GameObject.Find("BtnNextDay").activeSelf);
		Assert.Null(GameObject.Find("BtnWeekOver"));
		Assert.Equal("BtnNextDay", EventSystem.current.currentSelectedGameObject.name);
		Assert.Equal("<color=#aaffaa>1st : Hector Plasm : " + AWUtils.FormatMoney(0) + "\n<color=white>", GameObject.Find("DebugList").GetComponent<TextMeshProUGUI>().text);
		ratings.OnClickNextDay();
		EngineLoop.Run(3);
		Assert.True(Loaded(Scenes.JobSelect));

		// The month's last job, the high-score one, is passed.
		PickJob(manager, true, true);
		manager.SharedState.SubmitResults(new GameOverResults(GameOverResults.Overall.COMPLETE, 900, new List<CaptureRecord>(),
			new List<ComedyBillable>(), new List<RecoveredItem>(), 0, 0, 0, 900, 0, 100f, 0));
		GoTo(manager, Scenes.Ratings);
		ratings = PlaceRatings();
		Assert.Null(GameObject.Find("BtnNextDay"));
		Assert.Equal("BtnWeekOver", EventSystem.current.currentSelectedGameObject.name);
		ratings.OnClickWeekEnd();

		// The month passed: its cutscene plays (a prefab handed in), wiped in and out by the ghost's
		// animation events, then the next month begins.
		GoTo(manager, Scenes.WeekEnd);
		GameObject prefab = new GameObject("Month_Succeeded_1");
		prefab.SetActive(false);
		prefab.AddComponent<Cutscene>();
		Resources.AddAsset("Cutscenes/Month_Succeeded_1", prefab);
		PlaceWeekEnd();
		Assert.True(CutsceneManager.Instance.m_ghostWipeToBlack.enabled);
		CutsceneManager.Instance.WipeFinished();
		EngineLoop.Run(40);
		Assert.True(CutsceneManager.Instance.CutscenePlaying);
		Cutscene playing = CutsceneManager.Instance.m_cutsceneHolder.GetComponentInChildren<Cutscene>();
		CutsceneManager.Instance.WipeFinished();
		playing.AnimationEvent();
		EngineLoop.Run(70);
		Assert.True(Loaded(Scenes.WeekBegin));
		Assert.False(Loaded(Scenes.WeekEnd));
		SaveManager.Load();
		Assert.Contains(Cutscenes.Month_Succeeded_1, SaveManager.Save.Cutscenes.m_playedScenes);
		Assert.Equal(1, StatManager.Instance.GetMonthsPassed());
		Assert.Equal(SharedState.MAX_DAYS, StatManager.Instance.GetFastestMonthPassed());

		// A month whose last job could not win it fails; with its cutscene seen before, the results
		// panel shows instead, and its button begins the next month.
		StatManager.Instance.RegisterMonthStarted();
		manager.SharedState.StartWeek();
		SaveManager.Save.Cutscenes.m_playedScenes.Add(Cutscenes.Month_Failed_Without_Reaching_End);
		PickJob(manager, false, true);
		HandIn("UI_MONTHEND_FAILURE", "UI_MONTHEND_FAILURE_DETAIL");
		GoTo(manager, Scenes.WeekEnd);
		WeekEnd weekEnd = PlaceWeekEnd();
		Assert.Equal(1, StatManager.Instance.GetMonthsFailed());
		Assert.Equal(2, StatManager.Instance.GetMonthsEnded());
		EngineLoop.Run(40);
		Assert.Equal("ui_monthend_failure", weekEnd.m_header.text);
		Assert.Equal("ui_monthend_failure_detail", weekEnd.m_detail.text);
		Assert.Equal((SharedState.MAX_DAYS - 1).ToString(), weekEnd.m_daysValue.text);
		Assert.True(weekEnd.m_buttonBar.Interactive);
		weekEnd.OnClickNewWeek();
		EngineLoop.Run(40);
		Assert.True(Loaded(Scenes.WeekBegin));
		Assert.Empty(s_problems);
	}

	[Fact]
	public void TheCreditsRunOnTheirTimersAndAnyAttractModeInputGoesToTheJobs()
	{
		// The options' Credits button brings the credits: a page with its own time, then one on the
		// default time.
		GameManager manager = Begin();
		GoTo(manager, Scenes.Credits);
		Credits credits = RunTests.Place<Credits>("Credits");
		credits.gameObject.AddComponent<CanvasGroup>();
		credits.m_defaultDisplayTime = 3f;
		credits.m_skipButton = PlaceSkipButton(credits.transform);
		credits.m_skipButton.m_creditsCode = credits;
		CanvasGroup[] pages = new CanvasGroup[2];
		for (int i = 0; i < pages.Length; i++)
		{
			pages[i] = RunTests.Place<CreditsPage>("Page" + i, credits.transform).gameObject.AddComponent<CanvasGroup>();
			pages[i].gameObject.SetActive(false);
		}
		pages[0].GetComponent<CreditsPage>().m_displayTime = 2f;
		EngineLoop.Run(60);
		Assert.Equal(new[] { 1f, 0f }, pages.Select(page => page.alpha));
		EngineLoop.Run(95);
		Assert.Equal(new[] { 0f, 1f }, pages.Select(page => page.alpha));
		EngineLoop.Run(140);
		Assert.True(Loaded(Scenes.Credits));
		// Closing fades out over 2 s before the jobs are asked for.
		EngineLoop.Run(15);
		Assert.False(Loaded(Scenes.JobSelect));
		EngineLoop.Run(120);
		Assert.True(Loaded(Scenes.JobSelect));
		Assert.False(Loaded(Scenes.Credits));
		Assert.True(credits == null);
		Assert.Empty(s_problems);

		// Attract mode, which no scene set names, leaves for the jobs on any of its buttons or a key.
		foreach (string button in new[] { "Pause", "FirePrimary", "FireSecondary", "UISubmit", "UICancel", null })
		{
			manager = Begin();
			new GameObject("AttractMode").AddComponent<AttractMode>();
			EngineLoop.Run(10);
			Assert.False(Loaded(Scenes.JobSelect));
			if (button == null)
			{
				Input.SetKey(KeyCode.F, true);
			}
			else
			{
				ReInput.players.GetPlayer(0).SetButton(button, true);
			}
			EngineLoop.Run(4);
			Assert.True(Loaded(Scenes.JobSelect), button ?? "a key");
			Assert.Empty(s_problems);
		}
	}
}
