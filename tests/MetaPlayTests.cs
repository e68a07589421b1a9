using System;
using System.Collections.Generic;
using System.IO;
using Manager;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MetaPlayTests
{
	static readonly List<string> s_problems = new List<string>();

	static void OnLog(string condition, string stackTrace, LogType type)
	{
		if (type == LogType.Error || type == LogType.Exception)
		{
			s_problems.Add(condition + "\n" + stackTrace);
		}
	}

	// Blank stand-ins for assets live under an inactive holder, so only their copies come alive.
	static GameObject s_assets;

	static GameObject Asset(string name)
	{
		GameObject made = new GameObject(name);
		made.transform.SetParent(s_assets.transform);
		return made;
	}

	static void Begin()
	{
		EngineLoop.Reset();
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid()));
		Listen();
	}

	static void Listen()
	{
		s_problems.Clear();
		Application.logMessageReceived -= OnLog;
		Application.logMessageReceived += OnLog;
		s_assets = new GameObject("Assets");
		s_assets.SetActive(false);
	}

	// The start as the program makes it, with the save icon its first scene shows, then a save slot
	// picked as the save-slot menu picks it.
	static GameManager StartAndPickSlot(int slot)
	{
		EnginePlayer.LoadFirstScene();
		SaveIcon icon = RunTests.Place<SaveIcon>("SaveIcon");
		icon.gameObject.AddComponent<CanvasGroup>();
		RunTests.Place<Animator>("Icon", icon.transform);
		EngineLoop.Run(5);

		GameManager manager = UnityEngine.Object.FindObjectOfType<GameManager>();
		SaveManager.SetSaveSlot(slot);
		SaveManager.Load();
		LanguageManager.SetLanguageFromSave();
		AWUtils.SetUpControllerAssignment(SaveManager.Save.Options.m_P2Controls);
		manager.SharedState.SelectChar(GameSetup.Character.Man);
		return manager;
	}

	// The cutscene scene's manager with its wipes, black covers, holder and skip button.
	static CutsceneManager PlaceCutsceneScene()
	{
		SceneManager.SetActiveScene(SceneManager.GetSceneByName("Cutscenes"));
		ControllerButtonSet buttons = Asset("MouseKeyboard").AddComponent<ControllerButtonSet>();
		buttons.Buttons = new ControllerButtonImagePair[0];
		Resources.AddAsset("ControllerButtonSets/MouseKeyboard", buttons.gameObject);

		CutsceneManager manager = RunTests.Place<CutsceneManager>("CutsceneManager");
		manager.gameObject.AddComponent<CanvasGroup>();
		CanvasGroup Cover(string name)
		{
			return RunTests.Place<CanvasGroup>(name, manager.transform);
		}
		manager.m_ghostWipeToBlack = Cover("GhostWipe").gameObject.AddComponent<Animator>();
		manager.m_ghostMask = Cover("GhostMask").gameObject.AddComponent<Animator>();
		manager.m_ghostMask.gameObject.AddComponent<Mask>();
		manager.m_blackBackgroundCanvasGroup = Cover("BlackBackground");
		manager.m_blackForegroundCanvasGroup = Cover("BlackForeground");
		manager.m_blackForegroundCanvasGroup.gameObject.AddComponent<Image>();
		manager.m_blackBarCanvasGroup = Cover("BlackBar");
		manager.m_cutsceneHolder = RunTests.Place<RectTransform>("Holder", manager.m_ghostMask.transform);

		CutsceneSkipButton skip = RunTests.Place<CutsceneSkipButton>("SkipButton", manager.transform);
		skip.gameObject.AddComponent<CanvasGroup>();
		RunTests.Place<Image>("Image", RunTests.Place<RectTransform>("Controller", skip.transform));
		RunTests.Place<Button>("Button", skip.transform);
		skip.m_counterImage = RunTests.Place<Image>("Counter", skip.transform);
		manager.m_cutsceneSkipButton = skip;
		return manager;
	}

	// A cutscene prefab: its root with the timeline's animator, and the scenes it marks as played.
	static void HandInCutscene(Cutscenes cutscene, params Cutscenes[] marks)
	{
		GameObject prefab = Asset(cutscene.ToString());
		prefab.AddComponent<Animator>();
		prefab.AddComponent<Cutscene>().m_scenesToMarkDone = marks;
		Resources.AddAsset("Cutscenes/" + cutscene, prefab);
	}

	// Asks for the cutscene as the menus do and runs the wipe to black (whose end fires
	// WipeFinished) until the scene plays, its mask reveal ended likewise.
	static Cutscene PlayToTheScene(CutsceneManager manager, Cutscenes cutscene, CutsceneManager.OnCutsceneCompleteEvent ended)
	{
		Assert.True(manager.Play(cutscene, ended));
		EngineLoop.RunFrame();
		manager.WipeFinished();
		EngineLoop.Run(40);
		Assert.True(manager.CutscenePlaying);
		manager.WipeFinished();
		return manager.m_cutsceneHolder.GetComponentInChildren<Cutscene>();
	}

	[Fact]
	public void ACutsceneIsRecordedAndCallsBackAtItsEndOrWhenSkippedAndPlaysOnce()
	{
		Begin();
		StartAndPickSlot(1);
		CutsceneManager manager = PlaceCutsceneScene();
		HandInCutscene(Cutscenes.Challenge_intro);
		HandInCutscene(Cutscenes.Handspook_Intro);
		EngineLoop.Run(2);

		// Played to the end of its timeline, whose last event ends it.
		int ends = 0;
		Cutscene scene = PlayToTheScene(manager, Cutscenes.Challenge_intro, () => ends++);
		Assert.True(scene.GetComponent<Animator>().enabled);
		EngineLoop.Run(30);
		Assert.Equal(0, ends);
		scene.AnimationEvent();
		EngineLoop.Run(70);
		Assert.Equal(1, ends);
		Assert.False(manager.CutscenePlaying);
		Assert.True(scene == null);
		Assert.False(manager.Play(Cutscenes.Challenge_intro, () => ends++));

		// Skipped with the mouse: a click before the button shows is ignored; a press shows it.
		int skipped = 0;
		PlayToTheScene(manager, Cutscenes.Handspook_Intro, () => skipped++);
		manager.m_cutsceneSkipButton.Button_SkipCutscene();
		EngineLoop.Run(90);
		Assert.True(manager.CutscenePlaying);
		Rewired.Player player = Rewired.ReInput.players.GetPlayer(0);
		player.SetButton("UILMB", true, Rewired.ReInput.controllers.Mouse);
		EngineLoop.Run(2);
		player.SetButton("UILMB", false, Rewired.ReInput.controllers.Mouse);
		EngineLoop.Run(40);
		manager.m_cutsceneSkipButton.Button_SkipCutscene();
		EngineLoop.Run(70);
		Assert.Equal(1, skipped);
		Assert.Equal(1, ends);
		Assert.False(manager.CutscenePlaying);

		// Both are in the save on disk and neither plays again.
		SaveManager.Load();
		Assert.Equal(new[] { Cutscenes.Challenge_intro, Cutscenes.Handspook_Intro }, SaveManager.Save.Cutscenes.m_playedScenes);
		Assert.False(manager.Play(Cutscenes.Handspook_Intro, () => skipped++));
		EngineLoop.Run(10);
		Assert.Equal(1, skipped);
		Assert.Empty(s_problems);
	}

	[Fact]
	public void TheFinalZonesTwoPartsPlayAsOneWithOneCallback()
	{
		Begin();
		StartAndPickSlot(1);
		CutsceneManager manager = PlaceCutsceneScene();
		HandInCutscene(Cutscenes.Final_Zone_Unlocked_Part_1);
		HandInCutscene(Cutscenes.Final_Zone_Unlocked_Part_2, Cutscenes.Final_Zone_Unlocked_Part_1);
		EngineLoop.Run(2);

		// The first part ends straight into the second, under the black cover and with no wipe.
		int ends = 0;
		PlayToTheScene(manager, Cutscenes.Final_Zone_Unlocked_Part_1, () => ends++).AnimationEvent();
		EngineLoop.Run(65);
		Assert.True(manager.CutscenePlaying);
		Cutscene second = manager.m_cutsceneHolder.GetComponentInChildren<Cutscene>();
		Assert.StartsWith("Final_Zone_Unlocked_Part_2", second.name);
		Assert.Equal(1f, manager.m_blackBackgroundCanvasGroup.alpha);
		Assert.Equal(0, ends);
		Assert.Empty(SaveManager.Save.Cutscenes.m_playedScenes);

		// The second's end calls back once and records both, so neither plays again.
		manager.WipeFinished();
		second.AnimationEvent();
		EngineLoop.Run(70);
		Assert.Equal(1, ends);
		Assert.Equal(0f, manager.m_blackBackgroundCanvasGroup.alpha);
		SaveManager.Load();
		Assert.Equal(new[] { Cutscenes.Final_Zone_Unlocked_Part_2, Cutscenes.Final_Zone_Unlocked_Part_1 }, SaveManager.Save.Cutscenes.m_playedScenes);
		Assert.False(manager.Play(Cutscenes.Final_Zone_Unlocked_Part_1));
		Assert.Empty(s_problems);
	}

	[Fact]
	public void AnAchievementOfTwoStatsUnlocksOnceBothReachTheirTargets()
	{
		// The achievement manager prefab (an engine asset) with one achievement of two stats, and
		// the term its ticker shows.
		Begin();
		AchievementManager prefab = Asset("AchievementManager").AddComponent<AchievementManager>();
		Sprite icon = new Sprite();
		prefab.m_achievements = new[]
		{
			new AchievementData
			{
				name = AchievementNames.Month_End_1,
				icon = icon,
				stats = new[]
				{
					new AchievementStatData { id = "STAT_MONTHS_STARTED", value = 2 },
					new AchievementStatData { id = "STAT_MONTHS_FAILED", value = 1 },
				},
			},
		};
		Resources.AddAsset("AchievementManager", prefab.gameObject);
		I2.Loc.LocalizationManager.AddTerm("ACHIEVEMENT_MONTH_END_1", "A month gone");
		StartAndPickSlot(2);

		// The ticker and the platform's stats object, kept across scenes.
		AchievementTicker ticker = RunTests.Place<AchievementTicker>("AchievementTicker");
		ticker.gameObject.AddComponent<CanvasGroup>();
		ticker.m_title = RunTests.Place<TextMeshProUGUI>("Title", ticker.transform).gameObject.AddComponent<I2.Loc.Localize>();
		ticker.m_icon = RunTests.Place<Image>("Icon", ticker.transform);
		new GameObject("SteamStats").AddComponent<SteamStatsAndAchievements>();
		EngineLoop.Run(2);

		// The first month starts and fails: one stat at its target, the other not yet.
		StatManager stats = StatManager.Instance;
		stats.RegisterMonthStarted();
		stats.RegisterMonthFailed();
		EngineLoop.Run(5);
		Assert.False(AchievementManager.Instance.HasGotAchievement(AchievementNames.Month_End_1));

		// The second month starts: both stats are at their targets.
		stats.RegisterMonthStarted();
		Assert.True(AchievementManager.Instance.HasGotAchievement(AchievementNames.Month_End_1));
		EngineLoop.Run(40);
		Assert.Equal("A month gone", ticker.m_title.GetComponent<TextMeshProUGUI>().text);
		Assert.Same(icon, ticker.m_icon.sprite);
		Assert.Equal(1f, ticker.GetComponent<CanvasGroup>().alpha);

		// Later changes award it no more; it is in the save on disk.
		stats.RegisterMonthFailed();
		stats.RegisterMonthStarted();
		SaveManager.Load();
		Assert.Equal(new[] { AchievementNames.Month_End_1 }, SaveManager.Save.Achievements.m_achievements);
		Assert.Empty(s_problems);
	}

	// The ghost prefab of the job's enemy type, as blank stand-ins for its art with the parts its
	// script finds by name, and what the gameplay scene holds for enemies to spawn, idle and talk.
	static void PlaceGhostsAndBubbles(EnemyManager enemies)
	{
		GameObject ghost = Resources.Load<GameObject>("Buzznessman");
		GameObject Part(string name)
		{
			GameObject part = new GameObject(name);
			part.transform.SetParent(ghost.transform, false);
			return part;
		}
		ghost.AddComponent<CircleCollider2D>();
		ghost.AddComponent<Suckable>();
		ghost.AddComponent<IdleBehaviour>();
		Part("shadow").AddComponent<SpriteRenderer>();
		GameObject spine = Part("spine");
		spine.AddComponent<MeshRenderer>();
		spine.AddComponent<Spine.Unity.SkeletonAnimation>();
		spine.AddComponent<EnemyAnimationController>();
		Part("angryParticles");
		Part("light").AddComponent<Light>();
		Enemy enemy = ghost.AddComponent<Enemy>();
		enemy.midPosition = Part("mid").transform;
		enemy.startHealth = new ScalingValue { minValue = 100, maxValue = 100 };
		enemy.basicSpeed = enemy.cashReward = enemy.xpReward = enemy._minDazedTime = enemy._maxDazedTime = new ScalingValue();

		enemies.GetEnemyTypeData(EnemyType.Buzznessman).swarmSpawnData = new SwarmSpawnData();
		enemies._healthBarPrefab = Asset("HealthBar");
		enemies._healthBarPrefab.AddComponent<HealthBar>();
		RunTests.Place<RectTransform>("EnemyHealth");
		new GameObject("ShockwaveManager").AddComponent<ShockwaveManager>();
		RunTests.Place<CanvasGroup>("EnemyIntro").gameObject.AddComponent<EnemyIntro>();
		TutorialOverlay tutorials = RunTests.Place<CanvasGroup>("TutorialOverlay").gameObject.AddComponent<TutorialOverlay>();
		tutorials.m_background = RunTests.Place<Image>("Background", tutorials.transform);
		tutorials.m_holder = new GameObject("Holder");
		tutorials.m_holder.transform.SetParent(tutorials.transform);

		SpeechBubble bubble = RunTests.Place<SpeechBubble>("SpeechBubble", Asset("Bubbles").transform);
		bubble.gameObject.AddComponent<CanvasGroup>();
		bubble.myText = RunTests.Place<TextMeshProUGUI>("Text", bubble.transform);
		bubble.m_bubble = RunTests.Place<Image>("Bubble", bubble.transform);
		bubble.m_arrow = RunTests.Place<Image>("Arrow", bubble.transform);
		RunTests.Place<SpeechBubbleManager>("SpeechBubbleManager").bubblePrefab = bubble;
	}

	// The level-up screen with its card, perk slots, vote texts and stars, the world's blanking,
	// the confetti, and the perk tree: one perk of each category.
	static LevelUpScreenHUD PlaceLevelUpScreen(GameGlobals globals)
	{
		LevelUpScreenHUD hud = RunTests.Place<LevelUpScreenHUD>("LevelUpScreen");
		hud.gameObject.AddComponent<Animator>();
		hud.gameObject.AddComponent<CanvasGroup>();
		TextMeshProUGUI Text(string name, Transform parent = null)
		{
			return RunTests.Place<TextMeshProUGUI>(name, parent ?? hud.transform);
		}
		hud._cardJobTitle = Text("JobTitle");
		hud._cardJobTitleNew = Text("JobTitleNew");
		hud._cardRank = Text("Rank");
		hud._cardSkill = Text("Skill");
		hud._cardWarning = Text("Warning");
		hud._cardName = Text("Name");
		hud.myJobTitleText = Text("Title").gameObject.AddComponent<JobTitleAnimator>();
		hud._background = RunTests.Place<SpriteRenderer>("Background", hud.transform);
		hud._particles = RunTests.Place<ParticleSystem>("Particles", hud.transform);
		hud._stage2Canvas = RunTests.Place<CanvasGroup>("Stage2", hud.transform);
		hud._IDCardCanvas = RunTests.Place<CanvasGroup>("IDCard", hud.transform);
		hud._arrowCanvasGroup = RunTests.Place<CanvasGroup>("Arrow", hud.transform);
		hud._bonusVoteTimerText = Text("VoteTimer");
		hud._bonusVoteEndedText = Text("VoteEnded");
		hud._bonusVoteDialogGroup = RunTests.Place<CanvasGroup>("VoteDialog", hud.transform);
		hud._bonusVoteDialogNameTexts = new TextMeshProUGUI[3];
		hud._bonusVoteDialogCmdTexts = new TextMeshProUGUI[3];
		hud.itemSlots = new LevelUpBonusItemSlot[3];
		for (int i = 0; i < 3; i++)
		{
			hud._bonusVoteDialogNameTexts[i] = Text("VoteName", hud._bonusVoteDialogGroup.transform);
			hud._bonusVoteDialogCmdTexts[i] = Text("VoteCommand", hud._bonusVoteDialogGroup.transform);
			LevelUpBonusItemSlot slot = RunTests.Place<LevelUpBonusItemSlot>("Slot", hud._stage2Canvas.transform);
			slot.gameObject.AddComponent<Image>();
			slot.gameObject.AddComponent<CanvasGroup>();
			slot._slotNumber = i;
			slot._title = Text("Title", slot.transform);
			slot._description = Text("Description", slot.transform);
			slot._voteCountBackground = RunTests.Place<Image>("VoteBackground", slot.transform);
			slot._voteCount = Text("VoteCount", slot.transform);
			slot._voteInstruction = Text("VoteInstruction", slot.transform);
			slot._icon = RunTests.Place<Image>("Icon", slot.transform);
			hud.itemSlots[i] = slot;
		}
		LevelUpStar star = RunTests.Place<LevelUpStar>("Star", hud._IDCardCanvas.transform);
		star.gameObject.AddComponent<Image>();
		star._promotedTransform = RunTests.Place<RectTransform>("Promoted", star.transform);
		star._promotedGroup = star._promotedTransform.gameObject.AddComponent<CanvasGroup>();
		star._promotedImage = star._promotedTransform.gameObject.AddComponent<Image>();
		hud._stars = new[] { star };
		hud._perkIcons = new Sprite[4];
		hud._starLevel = new[] { Color.black, Color.white, Color.yellow };

		new GameObject("WorldBlanker").AddComponent<SpriteRenderer>().gameObject.AddComponent<WorldBlanker>();
		new GameObject("PromotionVFX").AddComponent<ParticleSystem>().gameObject.AddComponent<PromotionVFX>();
		PlayerBonus Perk(BonusID id, BonusCategory category)
		{
			return new PlayerBonus { ID = id, Category = category, Enabled = true, BlockedBy = new BonusID[0], Locks = new BonusLocks[0] };
		}
		globals.PlayerBonusTree = new GameObject("PlayerBonusTree").AddComponent<PlayerBonusTreeDef>();
		globals.PlayerBonusTree.PlayerBonusTree = new[]
		{
			Perk(BonusID.Active_Cooling, BonusCategory.Hector),
			Perk(BonusID.Weapon_Accuracy_Up, BonusCategory.Weapon),
			Perk(BonusID.Weapon_Cold, BonusCategory.Misc),
		};
		I2.Loc.LocalizationManager.AddTerm("PERK_ACTIVE_COOLING", "Active cooling");
		I2.Loc.LocalizationManager.AddTerm("PERK_WEAPON_ACCURACY_UP", "Steady aim");
		I2.Loc.LocalizationManager.AddTerm("PERK_WEAPON_COLD", "Cold gun");
		return hud;
	}

	static List<string> Shouts()
	{
		List<string> shown = new List<string>();
		foreach (SpeechBubble bubble in SpeechBubbleManager.Instance.GetComponentsInChildren<SpeechBubble>())
		{
			if (!string.IsNullOrEmpty(bubble.myText.text))
			{
				shown.Add(bubble.myText.text);
			}
		}
		return shown;
	}

	[Fact]
	public void OnStreamAViewersLineIsShoutedByAGhostAndThePerkVotedForIsApplied()
	{
		SaveManager.SetSaveSlot(3);
		GameGlobals globals = RunTests.StartJob(true);
		Listen();
		for (int frame = 0; frame < 60 && !globals.IsPlaying(); frame++)
		{
			EngineLoop.RunFrame();
		}
		Assert.True(globals.IsPlaying());
		PlaceGhostsAndBubbles(EnemyManager.Instance);
		I2.Loc.LocalizationManager.AddTerm("UI_TWITCH_SHOUT_PROMPT", "Chat: make the ghost talk!");

		using (var server = new LiveStreamTests.FakeChatServer())
		{
			// The streaming options: the channel joined, shouts every 30 seconds.
			LiveStreamTwitch.server_host = "127.0.0.1";
			LiveStreamTwitch.server_port = server.Port;
			SaveManager.Save.Options.m_shoutRateIndex = (int)LiveStreamShoutRate._30secs;
			Assert.Equal(LiveStreamConnectResult.Ok, LiveStreamManager.ConnectTwitch("testchan"));
			int streaming = Time.frameCount;
			LiveStreamTests.JoinAs(server, 1);

			Vector2 centre = CameraMover.Instance.m_camera.transform.position;
			EnemyManager.Instance.SpawnExtraEnemy(new[] { EnemyType.Buzznessman }, new[] { centre }, 0f, true);
			EngineLoop.Run(60);
			Enemy ghost = EnemyManager.Instance.GetComponentInChildren<Enemy>();
			Assert.Equal(Enemy.EnemyState.ES_idle, ghost.State);

			// Before the window opens no line is taken for a shout; when it opens the ghost asks.
			LiveStreamTests.Chat(server, "alice", "too early");
			EngineLoop.Run(streaming + 30 * 60 - 10 - Time.frameCount);
			Assert.Empty(Shouts());
			EngineLoop.Run(20);
			Assert.Equal(new[] { "Chat: make the ghost talk!" }, Shouts());
			Assert.Equal(0u, LiveStreamManager.GetShoutMsgCache().msg_count);

			// A command is not shouted; the next line is, by the ghost on screen.
			LiveStreamTests.Chat(server, "bob", "!vote #1");
			LiveStreamTests.Chat(server, "carol", "boo to you");
			LiveStreamTests.PumpUntil(server, () => Shouts().Contains("carol: boo to you"));
			SpeechBubble shout = Array.Find(SpeechBubbleManager.Instance.GetComponentsInChildren<SpeechBubble>(), b => b.myText.text == "carol: boo to you");
			Assert.Equal((Vector2)ghost.transform.position + new Vector2(15f, 70f), (Vector2)shout.transform.position);
			Assert.DoesNotContain(Shouts(), text => text.Contains("vote") || text.Contains("early"));

			// A promotion: the perks go to the vote, the link logs in again for it, the clip runs.
			LevelUpScreenHUD hud = PlaceLevelUpScreen(globals);
			EngineLoop.Run(2);
			globals.AddXP(SaveManager.Save.SharedState.NextXPTarget, Color.white);
			Assert.True(PlayerControls.Instance.CanBePromoted);
			// The player's promote button calls this.
			globals.IncreasePlayerLevel();
			int promoted = Time.frameCount;
			LiveStreamVote vote = LiveStreamManager.GetStream().vote;
			Assert.Equal(new[] { "Active cooling", "Steady aim", "Cold gun" }, vote.options);
			LiveStreamTests.JoinAs(server, 2);
			hud.StartPlayerCelebration();
			hud.FireConfetti();
			hud.StartCardStamp();
			hud.UpdateCardJobTitles();
			hud.AnimatePromotedStar();
			hud.StartSecondStageTransition();
			hud.FirstStageAnimationFinished();

			// Viewers vote; the player's own pick waits for the vote.
			LiveStreamTests.Chat(server, "dave", "!vote #3");
			LiveStreamTests.Chat(server, "erin", "!vote #3");
			LiveStreamTests.Chat(server, "frank", "!vote #1");
			LiveStreamTests.PumpUntil(server, () => vote.results[0] == 1 && vote.results[2] == 2);
			Rewired.Player player = Rewired.ReInput.players.GetPlayer(0);
			player.SetButton("UISubmit", true);
			EngineLoop.Run(2);
			player.SetButton("UISubmit", false);
			Assert.Equal("2", hud.itemSlots[2]._voteCount.text);

			// The vote closes after a minute on this service; the winner is taken, once, however
			// the player presses.
			EngineLoop.Run(promoted + 60 * 60 - 10 - Time.frameCount);
			Assert.True(LiveStreamManager.IsVoteActive(vote));
			Assert.Empty(BonusState.Instance.GetAllUnlocks());
			EngineLoop.Run(20);
			Assert.False(LiveStreamManager.IsVoteActive(vote));
			player.SetButton("UI Left", true);
			player.SetButton("UISubmit", true);
			EngineLoop.Run(2);
			player.SetButton("UI Left", false);
			player.SetButton("UISubmit", false);
			EngineLoop.Run(120);
			BonusWrapper applied = Assert.Single(BonusState.Instance.GetAllUnlocks());
			Assert.Equal(BonusID.Weapon_Cold, applied.Bonus.ID);
			Assert.Equal(1, applied.UseCount);
			Assert.Equal(0.2f * 0.8f, BonusState.Instance.m_Data.GunEnergyDepleteSpeed, 4);
			Assert.Equal(2, SaveManager.Save.SharedState.CurrentXPLevel);
			Assert.False(hud.gameObject.activeSelf);
			Assert.True(globals.IsPlaying());
			Assert.Empty(s_problems);
			Assert.Empty(RunTests.s_exceptions);
			LiveStreamManager.Disconnect();
		}
	}
}
