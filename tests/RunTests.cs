using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Manager;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class RunTests
{
	internal static readonly List<string> s_exceptions = new List<string>();

	static void OnLog(string condition, string stackTrace, LogType type)
	{
		if (type == LogType.Exception)
		{
			s_exceptions.Add(condition + "\n" + stackTrace);
		}
	}

	// An object of the HUD's kind (with a RectTransform) holding T, under parent if given.
	internal static T Place<T>(string name, Transform parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		go.AddComponent<RectTransform>();
		if (parent != null)
		{
			go.transform.SetParent(parent, false);
		}
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	// The gameplay scene as the run needs it: the scene set loaded, the environment prefab (an engine
	// asset) handed in as blank stand-ins for the art, two floors to build, and the managers, HUD
	// and player that building, starting and ending the job call.
	internal static void PlaceGameplayScene(GameManager manager, JobDifficultyDef difficulty)
	{
		manager.ChangeScene(Scenes.PlayGame);
		EngineLoop.Run(3);
		SceneManager.SetActiveScene(SceneManager.GetSceneByName("Gameplay"));

		GameObject assets = BuildingTests.HandInOfficeEnvironment(false);
		GameObject Make(string name, GameObject parent = null)
		{
			GameObject made = new GameObject(name);
			made.transform.SetParent((parent ?? assets).transform);
			return made;
		}
		Resources.AddAsset("ControllerButtonSets/MouseKeyboard", Make("MouseKeyboard").AddComponent<ControllerButtonSet>().gameObject);

		AnimationCurve curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		difficulty.Floors = Enumerable.Repeat(new FloorDifficultyDef
		{
			RoomNumbers = new FloorRoomNumbersDef { Min = 6, Max = 6, Distribution = curve, ExtraDoorChance = 0.25f },
			TrapRooms = new FloorTrapRoomsDef { Max = 50, Distribution = curve, MinWaves = 1, MaxWaves = 3, WaveDistribution = curve, MinDistanceFromEntrance = 1 },
			Hostages = new FloorHostagesDef { Distribution = curve },
			Items = new FloorItemsDef(),
		}, 2).ToArray();

		EnemyManager enemies = BuildingTests.PlaceBuildingManagers();
		EnemyTypeData buzznessman = new EnemyTypeData { type = EnemyType.Buzznessman, prefabName = "Buzznessman" };
		Resources.AddAsset("Buzznessman", Make("Buzznessman"));
		typeof(EnemyManager).GetField("typeData", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(enemies, new[] { buzznessman });
		// The minimap's room glyph, its overlays all one blank group.
		MapHUDRoom glyph = Make("MapRoom").AddComponent<MapHUDRoom>();
		CanvasGroup overlay = glyph.gameObject.AddComponent<CanvasGroup>();
		glyph.gameObject.AddComponent<Image>();
		glyph._discovered = glyph._visited = glyph._trap = glyph._current = overlay;
		glyph._hostage = glyph._exit = glyph._item = new[] { overlay, overlay };
		glyph._doors = new[] { Make("MapDoor"), Make("MapDoor"), Make("MapDoor"), Make("MapDoor") };
		glyph._spriteDiscovered = glyph._spriteVisited = glyph._spriteTrap = new Sprite[1];
		MapHUD map = Place<MapHUD>("MapHUD");
		map.roomPrefab = glyph.gameObject;
		map.mapRoot = (RectTransform)map.transform;

		Place<LevelNameHUD>("LevelNameHUD").gameObject.AddComponent<TextMeshProUGUI>();
		CameraMover camera = Place<CameraMover>("CameraMover");
		camera.m_camera = camera.gameObject.AddComponent<Camera>();
		camera.m_audio = camera.transform;
		camera._roomTransition = new[] { camera.gameObject.AddComponent<CameraTransitions.CameraTransitionsAssistant>() };
		camera.gameObject.AddComponent<CameraShake>();
		// The second player (the ghost) is not in this job: only its instance is called.
		Place<PlayerGhostControls>("PlayerGhost").enabled = false;
		Place<FloorClearedHUD>("FloorClearedHUD").gameObject.AddComponent<CanvasGroup>();
		Place<DoorExitMarkerManagerHUD>("DoorExitMarkers").m_markerPrefab = Place<RectTransform>("Marker");
		Place<GameplayHUD>("GameplayHUD").gameObject.AddComponent<CanvasGroup>();
		MousePointer pointer = Place<MousePointer>("MousePointer", Place<CanvasGroup>("PointerCanvas").transform);
		pointer.gameObject.AddComponent<Image>();
		pointer._pointers = new[] { new MousePointerTypes(), new MousePointerTypes(), new MousePointerTypes() };
		pointer.m_collision = Place<RectTransform>("Collision");

		new GameObject("PlaylistController").AddComponent<DarkTonic.MasterAudio.PlaylistController>();
		new GameObject("AudioManager").AddComponent<AudioListener>().gameObject.AddComponent<AudioManager>();
		Place<PlayerLivesHUD>("PlayerLivesHUD");
		SaveIcon saveIcon = Place<SaveIcon>("SaveIcon");
		saveIcon.gameObject.AddComponent<CanvasGroup>();
		Place<Animator>("SaveIconAnimation", saveIcon.transform);
		PlayerControls player = Place<PlayerControls>("Player");
		player.gameObject.AddComponent<CapsuleCollider2D>();
		player.gameObject.AddComponent<Rigidbody2D>();
		new GameObject("centreBody").transform.SetParent(player.transform);
		Place<SpriteRenderer>("shadow", player.transform);
		Place<SpriteRenderer>("sprite", player.transform);
		PlayerVacuum vacuum = Place<PlayerVacuum>("vacuum", player.transform);
		vacuum.gameObject.AddComponent<CircleCollider2D>();
		vacuum.sizeCurve = curve;
		vacuum.coolDownJets = new PlayerCoolDownJet[0];
		vacuum.vacuumWindZone = new GameObject("WindZone");
		vacuum.vacuumCollision = Place<VacuumCollision>("collision", vacuum.transform);
		vacuum.vacuumCollision.gameObject.AddComponent<PolygonCollider2D>();
		Place<MeshRenderer>("vacuumlines", vacuum.transform).gameObject.AddComponent<Spine.Unity.SkeletonAnimation>();
		new GameObject("VacuumCircleRoot");
		VacuumBar bar = Place<VacuumBar>("VacuumBar");
		bar.gameObject.AddComponent<CanvasGroup>();
		bar._warning = Place<TextMeshProUGUI>("Warning", bar.transform);
		bar._percentage = Place<TextMeshProUGUI>("Percentage", bar.transform);
		bar._ice = Place<Image>("Ice", bar.transform);
		bar._coldBar = Place<Image>("Cold", bar.transform);
		bar._fill = bar._fillMask = bar._marker = Place<RectTransform>("Fill", bar.transform);
		PlayerAnimationController animation = Place<PlayerAnimationController>("spine", player.transform);
		animation.gameObject.AddComponent<SimpleSpriteEffects>();
		animation.gameObject.AddComponent<Spine.Unity.SkeletonAnimation>();
		animation.myMeshRenderer = animation.gameObject.AddComponent<MeshRenderer>();
		player._fireLocation = new[] { player.transform, player.transform, player.transform, player.transform };
		Place<PlayerTorch>("torch", player.transform);
		Place<PlayerHitbox>("hitbox", player.transform);
		Place<PlayerFeet>("feet", player.transform);
	}

	// Starts the program, loads the save and begins a week as the menus do, then places the
	// gameplay scene's controller with the HUD and player it calls, and the job to play: with
	// wholeScene an office job in the whole gameplay scene, else a park job whose building fails.
	internal static GameGlobals StartJob(bool wholeScene = false)
	{
		EngineLoop.Reset();
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
		Application.logMessageReceived -= OnLog;
		Application.logMessageReceived += OnLog;
		s_exceptions.Clear();

		EnginePlayer.LoadFirstScene();
		EngineLoop.Run(5);
		GameManager manager = UnityEngine.Object.FindObjectOfType<GameManager>();
		SaveManager.Load();
		manager.SharedState.StartWeek();

		JobDifficultyDef difficulty = Place<JobDifficultyDef>("Difficulty");
		difficulty.Type = JobType.Exterminate;
		difficulty.CompleteReward = 1000;
		JobEnvironment environment = JobEnvironment.Park;
		if (wholeScene)
		{
			environment = JobEnvironment.Office;
			PlaceGameplayScene(manager, difficulty);
		}
		manager.SharedState.GameSetup.jobParams = new JobParams(7, environment, difficulty, "Test job", false, false, false);

		ScoreHUD score = Place<ScoreHUD>("ScoreHUD");
		score._totalScore = Place<TextMeshProUGUI>("Total", score.transform);
		score._upperDivider = Place<Image>("Divider", score.transform);
		score._floaterHolder = score.transform;
		score.scorePrefab = Place<FloatingScoreHUD>("Floater");
		score.scorePrefab.gameObject.SetActive(false);

		PlayerXPHUD xp = Place<PlayerXPHUD>("PlayerXPHUD");
		xp.gameObject.AddComponent<CanvasGroup>();
		((RectTransform)xp.transform).sizeDelta = new Vector2(300, 20);
		xp._fill = Place<RectTransform>("Fill", xp.transform);
		xp._smallChunkHolder = Place<RectTransform>("Chunks", xp.transform);
		xp._comboMultiplier = Place<TextMeshProUGUI>("Combo", xp.transform);
		xp._smallChunkPrefab = Place<ScoreBarChunk>("Chunk");
		xp._smallChunkPrefab.gameObject.AddComponent<Image>();
		xp._smallChunkPrefab.gameObject.SetActive(false);

		PauseMenu pause = Place<PauseMenu>("PauseMenu");
		pause.gameObject.AddComponent<CanvasGroup>();
		pause.SaveLocation = Place<TextMeshProUGUI>("SaveLocation", pause.transform);
		pause.ButtonBars = new ControlContextButtonBar[0];
		pause.CiviliansObject = new GameObject("Civilians");
		pause.RoomsCleared = Place<TextMeshProUGUI>("RoomsCleared", pause.transform);
		pause.ConfirmDialogue = Place<ConfirmDialogue>("ConfirmDialogue", pause.transform);
		pause.ConfirmDialogue.gameObject.AddComponent<CanvasGroup>();
		pause.ConfirmDialogue.m_controlContextBar = pause.ConfirmDialogue.gameObject.AddComponent<ControlContextButtonBar>();

		GameGlobals globals;
		if (wholeScene)
		{
			globals = Place<GameGlobals>("GameGlobals");
			// The player starts (its inventory and vacuum are read at the start and end of the job),
			// but its own entrance, which needs the HUD and art of lives, inventory, avatar and
			// elevator, is not under test: it stops before play starts.
			EngineLoop.RunFrame();
			PlayerControls.Instance.enabled = false;
			return globals;
		}

		// The player is not under test: it needs its art's children to start, so it stays asleep.
		Place<PlayerControls>("Player").enabled = false;

		globals = Place<GameGlobals>("GameGlobals");
		EngineLoop.Run(5);

		// Only the building fails: this job's environment prefab (an engine asset) is not handed in.
		Assert.All(s_exceptions, e => Assert.Contains("BuildingGenerator", e));
		return globals;
	}

	[Fact]
	public void StatesTellPlayFromMenusAndPauseOnlyWhilePlaying()
	{
		GameGlobals globals = StartJob();

		// Nobody has control while the job is built behind the loading screen.
		Assert.True(globals.IsEngineCutscene());
		Assert.True(globals.InAnyMenu());
		Assert.False(globals.IsPlaying());

		globals.PlayEngineCutscene(false);
		Assert.True(globals.IsPlaying());
		Assert.False(globals.InAnyMenu());
		Assert.False(globals.IsEngineCutscene());

		var menus = new[] { GameGlobals.GameState.GS_Tutorial, GameGlobals.GameState.GS_EnemyIntro,
			GameGlobals.GameState.GS_SelectingBonus, GameGlobals.GameState.GS_BonusSelected, GameGlobals.GameState.GS_InEngineCutscene };
		foreach (GameGlobals.GameState state in menus)
		{
			globals.ChangeState(state);
			globals.Pause();
			Assert.Equal(state, globals.CurrentState);
			Assert.True(globals.InAnyMenu());
			Assert.False(globals.IsPlaying());
			Assert.Equal(state == GameGlobals.GameState.GS_InEngineCutscene, globals.IsEngineCutscene());
		}

		// Dying and the end of the game are not menus, so their animations run on.
		foreach (GameGlobals.GameState state in new[] { GameGlobals.GameState.GS_PlayerDied, GameGlobals.GameState.GS_GameOver })
		{
			globals.ChangeState(state);
			globals.Pause();
			Assert.Equal(state, globals.CurrentState);
			Assert.False(globals.InAnyMenu());
			Assert.False(globals.IsPlaying());
		}

		globals.PlayEngineCutscene(true);
		Assert.True(globals.IsEngineCutscene());
		globals.PlayEngineCutscene(false);

		// Pausing from play opens the pause menu (whose summary needs the building, which this job has
		// not got, so the menu itself is not under test here).
		Record.Exception(() => globals.Pause());
		Assert.Equal(GameGlobals.GameState.GS_Paused, globals.CurrentState);
		Assert.True(globals.InAnyMenu());
	}

	[Fact]
	public void ScoreAndXPAddUpAndTheLevelTargetMakesThePromotionReady()
	{
		GameGlobals globals = StartJob();
		globals.PlayEngineCutscene(false);

		globals.AddScore(250, Color.green);
		globals.AddScore(100, Color.green);
		Assert.Equal(350, globals.CurrentScore);
		Assert.Equal(AWUtils.FormatMoney(350), ScoreHUD.Instance._totalScore.text);

		// The week starts with the bonus state's base target.
		SaveSharedState shared = SaveManager.Save.SharedState;
		Assert.Equal(150, shared.NextXPTarget);

		globals.AddXP(100, Color.red);
		EngineLoop.Run(40);
		Assert.Equal(100, shared.CurrentXP);
		Assert.False(PlayerControls.Instance.CanBePromoted);
		Assert.Equal(200f, PlayerXPHUD.Instance._fill.sizeDelta.x, 1);

		globals.AddXP(50, Color.red);
		Assert.Equal(150, shared.CurrentXP);
		Assert.True(PlayerControls.Instance.CanBePromoted);
		Assert.Empty(s_exceptions.FindAll(e => !e.Contains("BuildingGenerator")));
	}

	[Fact]
	public void TheJobResultIsRegisteredOnce()
	{
		GameGlobals globals = StartJob();
		globals.PlayEngineCutscene(false);

		globals.RegisterJobResult(GameOverResults.Overall.COMPLETE);
		globals.RegisterJobResult(GameOverResults.Overall.COMPLETE);
		globals.RegisterJobResult(GameOverResults.Overall.DIED);
		Assert.Equal(1, StatManager.Instance.GetJobsPassed());
		Assert.Equal(1, StatManager.Instance.GetJobsPassedEnvironment(JobEnvironment.Park));
		// The player took no damage.
		Assert.Equal(1, StatManager.Instance.GetJobsPassedNoDamage());

		// A fail registered first stands: the pass after it counts for nothing.
		globals = StartJob();
		globals.PlayEngineCutscene(false);
		globals.RegisterJobResult(GameOverResults.Overall.DIED);
		globals.RegisterJobResult(GameOverResults.Overall.COMPLETE);
		Assert.Equal(0, StatManager.Instance.GetJobsPassed());
	}

	[Fact]
	public void AJobIsBuiltPlayedAndEndsInTheResults()
	{
		GameGlobals globals = StartJob(true);
		GameManager manager = globals.GameManager;
		Assert.True(globals.IsEngineCutscene());
		for (int frame = 0; frame < 60 && !globals.IsPlaying(); frame++)
		{
			EngineLoop.RunFrame();
		}
		Assert.True(globals.IsPlaying());

		// Both floors are built and play starts on the first, in the start room.
		Building building = globals.Building;
		Assert.Equal(2, building.FloorObjects.Count);
		Assert.Same(building.FloorObjects[0].GetComponent<Floor>(), building.CurrentFloor);
		Assert.True(globals.CurrentRoom.IsStartRoom);
		Assert.Equal(2, LevelNameHUD.Instance.TotalFloors);

		// The clock runs with play and stops once the result is registered.
		float start = globals.MissionTime;
		EngineLoop.Run(90);
		Assert.Equal(start + 1.5f, globals.MissionTime, 3);
		globals.AddScore(300, Color.green);
		globals.Captures.OnCapture(EnemyType.Buzznessman, 250);
		globals.CashInHand = 120;
		globals.RegisterJobResult(GameOverResults.Overall.COMPLETE);
		float time = globals.MissionTime;
		EngineLoop.Run(30);
		Assert.Equal(time, globals.MissionTime);

		globals.StopGame(GameOverResults.Overall.COMPLETE);
		EngineLoop.Run(5);

		// The invoice: the job's reward, the capture and the cash in hand (no rush bonus, pension
		// or rescues this week); the running score shown on the HUD is not added again.
		GameOverResults results = manager.SharedState.LastResults;
		Assert.Equal(GameOverResults.Overall.COMPLETE, results.OverallResult);
		Assert.Equal(1000, results.CompleteBonus);
		Assert.Equal(250, Assert.Single(results.CaptureLog).Money);
		Assert.Equal(120, results.CashInHand);
		Assert.Equal((int)time, results.MissionTime);
		Assert.Equal(1000 + 250 + 120, results.Score);

		// Saved with the money to pay, and on to the results with the gameplay scene gone.
		Assert.True(SaveManager.FileExists(SaveManager.CurrentSaveSlot()));
		SaveManager.Load();
		Assert.Equal(results.Score, SaveManager.Save.SharedState.NewMoney);
		Assert.True(SceneManager.GetSceneByName("JobResults").isLoaded);
		Assert.False(SceneManager.GetSceneByName("Gameplay").isLoaded);
		Assert.True(GameGlobals.Instance == null);
		Assert.Empty(s_exceptions);
	}
}
