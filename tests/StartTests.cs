/*
 * Tests that starting the game brings up its managers and scenes, that the dev game manager loads
 * slot five as a new game, and that save slots round-trip to disk. Every test calls Begin first,
 * which resets the engine loop, sets GAME_DATA_PATH to a new temp folder name, and collects error
 * and exception log messages into s_problems. Each test then unsubscribes Collect itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
	static List<string> s_problems;

	static void Begin()
	{
		EngineLoop.Reset();
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid()));
		s_problems = new List<string>();
		// Begin replaces s_problems on every call, so a handler left subscribed by an earlier test
		// writes into the current test's list.
		Application.logMessageReceived += Collect;
	}

	static void Collect(string condition, string stackTrace, LogType type)
	{
		if (type == LogType.Error || type == LogType.Exception)
		{
			s_problems.Add(condition);
		}
	}

	[Fact]
	public void TheStartBringsUpTheManagersAndRunsTheBootSet()
	{
		Begin();
		EnginePlayer.LoadFirstScene();
		EngineLoop.Run(120);
		Application.logMessageReceived -= Collect;

		Assert.True(SaveManager.Instance);
		Assert.True(BonusState.Instance);
		Assert.True(StatManager.Instance);
		Assert.True(ChallengeManager.Instance);
		Assert.True(AchievementManager.Instance);
		Assert.True(LiveStreamManager.inst);
		Assert.True(SceneManager.GetSceneByName("Scenes/Menus/Boot").isLoaded);
		Assert.True(SceneManager.GetSceneByName("Cutscenes").isLoaded);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<Manager.GameManager>().SharedState);
		Assert.Empty(s_problems);

		// A set asked for while another is still loading follows it, and the one before goes.
		Manager.GameManager manager = UnityEngine.Object.FindObjectOfType<Manager.GameManager>();
		manager.ChangeScene(Manager.Scenes.CharSelect);
		EngineLoop.Run(2);
		// This request arrives only two frames after the CharSelect request, while that load is
		// still running.
		manager.ChangeScene(Manager.Scenes.WeekBegin);
		EngineLoop.Run(6);
		Assert.True(SceneManager.GetSceneByName("WeekBegin").isLoaded);
		Assert.False(SceneManager.GetSceneByName("CharSelect").isLoaded);
	}

	[Fact]
	public void GameOnlyModeLoadsSlotFiveAsANewGame()
	{
		Begin();
		SaveManager.SetSaveSlot(5);
		new GameObject("MenuCamera").AddComponent<Camera>();
		// No boot scene is loaded first, so the asserts below check that the dev manager alone
		// selects slot five and builds a new save whose player is among the company's employees.
		new GameObject("GameManager").AddComponent<Manager.GameManagerDev>();
		EngineLoop.Run(5);
		Application.logMessageReceived -= Collect;

		Assert.Equal(5, SaveManager.CurrentSaveSlot());
		Assert.True(SaveManager.Instance.SlotHasBeenSelected);
		Assert.Contains(SaveManager.Save.SharedState.PlayerEmployee, SaveManager.Save.SharedState.Company.Employees);
		Assert.False(SceneManager.GetSceneByName("Boot").isLoaded);
		Assert.Empty(s_problems);
	}

	[Fact]
	public void ASaveSlotRoundTripsAndOtherSlotsStayUntouched()
	{
		Begin();
		EnginePlayer.LoadFirstScene();
		var icon = new GameObject("SaveIcon");
		icon.AddComponent<CanvasGroup>();
		new GameObject("Icon").AddComponent<Animator>().transform.SetParent(icon.transform);
		icon.AddComponent<SaveIcon>();
		EngineLoop.Run(2);

		SaveManager.SetSaveSlot(1);
		SaveManager.CreateNewSaveGame();
		SaveManager.Save.SharedState.PlayerEmployee.AddEarnings(4200);
		SaveManager.Save.Options.m_P2Controls = P2Controls.Mouse;
		StatManager.Instance.RegisterInvoice(900);
		// RequestSave only queues the write: the file is absent until the next frame runs.
		SaveManager.RequestSave();
		Assert.False(SaveManager.FileExists(1));
		EngineLoop.RunFrame();
		Assert.True(SaveManager.FileExists(1));
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "saveData", "savegame1.sav")));
		Assert.False(SaveManager.FileExists(2));

		// Clearing the in-memory save first means the 4200 earnings and 900 invoice can only come
		// back from the file on disk.
		SaveManager.CreateNewSaveGame();
		SaveManager.Load();
		Assert.Equal(4200, SaveManager.Save.SharedState.PlayerEmployee.Earnings);
		Assert.Same(SaveManager.Save.SharedState.PlayerEmployee, SaveManager.Save.SharedState.Company.Employees[0]);
		Assert.Equal(P2Controls.Mouse, SaveManager.Save.Options.m_P2Controls);
		Assert.Equal(900, StatManager.Instance.GetHighestInvoice());

		// Slot 2 was never written, so its zero values show that slot 1's data stayed in its own
		// file.
		SaveManager.SetSaveSlot(2);
		SaveManager.Load();
		Assert.Equal(0, SaveManager.Save.SharedState.PlayerEmployee.Earnings);
		Assert.Equal(0, StatManager.Instance.GetHighestInvoice());

		// Once slot 1's file is deleted, loading that slot gives fresh state with zero earnings.
		SaveManager.DeleteFile(1);
		SaveManager.SetSaveSlot(1);
		SaveManager.Load();
		Assert.False(SaveManager.FileExists(1));
		Assert.Equal(0, SaveManager.Save.SharedState.PlayerEmployee.Earnings);
		Application.logMessageReceived -= Collect;
	}
}
