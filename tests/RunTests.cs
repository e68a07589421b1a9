using System;
using System.Collections.Generic;
using System.IO;
using Manager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RunTests
{
	static readonly List<string> s_exceptions = new List<string>();

	static void OnLog(string condition, string stackTrace, LogType type)
	{
		if (type == LogType.Exception)
		{
			s_exceptions.Add(condition + "\n" + stackTrace);
		}
	}

	// An object of the HUD's kind (with a RectTransform) holding T, under parent if given.
	static T Place<T>(string name, Transform parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		go.AddComponent<RectTransform>();
		if (parent != null)
		{
			go.transform.SetParent(parent, false);
		}
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	// Starts the program, loads the save and begins a week as the menus do, then places the
	// gameplay scene's controller with the HUD and player it calls, and the job to play.
	static GameGlobals StartJob()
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
		manager.SharedState.GameSetup.jobParams = new JobParams(7, JobEnvironment.Park, difficulty, "Test job", false, false, false);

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

		// The player is not under test: it needs its art's children to start, so it stays asleep.
		Place<PlayerControls>("Player").enabled = false;

		GameGlobals globals = Place<GameGlobals>("GameGlobals");
		EngineLoop.Run(5);

		// Only the building fails headless: its environment prefab is an asset that isn't shipped.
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

		// Pausing from play opens the pause menu (whose summary needs the building that can't be
		// made headless, so the menu itself is not under test here).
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
}
