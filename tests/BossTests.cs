using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Manager;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BossTests
{
	static readonly List<string> s_errors = new List<string>();

	static void OnLog(string condition, string stackTrace, LogType type)
	{
		if (type == LogType.Error || type == LogType.Exception)
		{
			s_errors.Add(condition + "\n" + stackTrace);
		}
	}

	static void RunUntil(Func<bool> done, int frames = 900)
	{
		for (int frame = 0; frame < frames && !done(); frame++)
		{
			EngineLoop.RunFrame();
		}
		Assert.True(done(), string.Join("\n", s_errors.Distinct()));
	}

	static T Part<T>(string name, Component parent) where T : Component
	{
		return RunTests.Place<T>(name, parent.transform);
	}

	// The boss prefab (an engine asset) of blank placeholders: its floating form takes shots only
	// while it rains fireballs, its blob form at any time.
	static GameObject MakeBoss(Transform holder)
	{
		Transform boss = Part<CircleCollider2D>("Boss", holder).transform;
		boss.tag = "enemy";
		boss.gameObject.AddComponent<Suckable>();
		Part<SpriteRenderer>("shadow", boss);
		EnemyAnimationController spine = Part<EnemyAnimationController>("spine", boss);
		spine.gameObject.AddComponent<MeshRenderer>().material = new Material((Shader)null);
		spine.GetComponent<MeshRenderer>().material.SetColor("_ColorMix", Color.black);
		spine.gameObject.AddComponent<Spine.Unity.SkeletonAnimation>();
		Part<Transform>("angryParticles", boss);
		Part<Light>("light", boss);
		EnemyShotCollision shot = Part<EnemyShotCollision>("shotCollision", boss);
		Enemy enemy = boss.gameObject.AddComponent<Enemy>();
		enemy._isABoss = true;
		enemy._iCanGetDazed = false;
		enemy.midPosition = enemy.starsPosition = boss;
		enemy.mainShotCollision = shot;
		enemy.startHealth = enemy.basicSpeed = new ScalingValue { minValue = 1f, maxValue = 1f };
		enemy.cashReward = enemy.xpReward = new ScalingValue();
		enemy.percentageOfHealthToRegen = 0f;
		Idle_Boss idle = boss.gameObject.AddComponent<Idle_Boss>();
		idle.m_HoverMaxHealth = 40f;
		idle.m_BlobMaxHealth = 60f;
		idle.m_collidersToTurnOffOnDeath = new Collider2D[] { shot.gameObject.AddComponent<CircleCollider2D>() };
		idle.m_HoverSmashDamageCollision = Part<Transform>("smashDamage", boss).gameObject;
		idle.m_HoverSmashCollision = Part<Transform>("smash", boss).gameObject;
		idle.m_BlobCollision = Part<Transform>("blob", boss).gameObject;
		idle.m_floorCrackRoot = Part<Transform>("cracks", boss);
		idle.m_floorCracks = new[] { Part<SpriteRenderer>("crack", idle.m_floorCrackRoot) };
		idle.m_crackSprites = new Sprite[1];
		return boss.gameObject;
	}

	// The fight's controller as the boss arena's walls (an engine asset) hold it: its intro
	// animator, the name card, where camera and player go in each phase, one place of each kind to
	// spawn pickups, fireballs and tentacles (blank attacks), and its waves all attacks.
	static void MakeBossFight(Transform walls, Transform holder)
	{
		BossFightController fight = Part<Animator>("BossFight", walls).gameObject.AddComponent<BossFightController>();
		fight.m_introName = Part<TextMeshPro>("IntroName", fight);
		fight.m_cameraSpawnPhaseMovePosition = fight.m_cameraIntroPhaseMovePosition = fight.m_cameraTransformPhaseMovePosition = Part<Transform>("Camera", fight);
		fight.m_playerSpawnPhaseMovePosition = fight.m_playerTransformPhaseMovePosition = Part<Transform>("Player", fight);
		fight.m_pickupPositions = new[] { Part<Transform>("Pickup", fight).gameObject };
		fight.m_soulPosition = Part<Transform>("Soul", fight).gameObject;
		fight.m_soulPosition.transform.localPosition = new Vector2(0f, 120f);
		GameObject Spots(string name)
		{
			Transform spots = Part<Transform>(name, fight);
			Part<Transform>("Spot", spots);
			return spots.gameObject;
		}
		fight.m_hoverFireballPositions = fight.m_hoverEnemyPositions = new[] { Spots("Fireballs") };
		fight.m_blobTentaclePositions = fight.m_blobEnemyPositions = new[] { Spots("Tentacles") };
		fight.m_hoverWaves = fight.m_blobWaves = new[] { BossFightController.NextWaveType.Special };
		fight.m_hoverTimeAfterFireballWave = 6f;
		BossSpawnAttack attack = Part<BossSpawnAttack>("Attack", holder);
		attack.m_targetDisplayTimePreAttack = attack.m_targetDisplayTimeDuringAttack = 1f;
		attack.m_attackObject = Part<Transform>("Strike", attack).gameObject;
		fight.m_fireballPrefab = fight.m_tentaclePrefab = attack.gameObject;
	}

	// The ghost world's boss job as its map zone makes it: one floor of one room, the hand-made
	// arena, under the same blank pieces as the office; the boss and its soul handed in where the
	// code loads them, and the names it shows.
	static void PlaceBossJob(GameManager manager)
	{
		Transform holder = Part<Transform>("BossAssets", RunTests.Place<Transform>("Inactive"));
		holder.parent.gameObject.SetActive(false);
		GameObject environment = Resources.Load<GameObject>("OfficeEnvironment");
		Resources.AddAsset("GhostEnvironment", environment);
		RoomData rooms = environment.GetComponent<EnvironmentManager>().FloorVariations[0].Variations[0].Data;
		Transform walls = UnityEngine.Object.Instantiate(rooms.RoomWallPrefabs[0], holder).transform;
		walls.name = "BossWalls";
		MakeBossFight(walls, holder);
		RoomPrefab arena = Part<RoomPrefab>("BossArena", holder);
		arena.WallPrefab = walls.name;
		arena.BoundsMin = new Vector2(-360, -180);
		arena.BoundsMax = new Vector2(360, 180);
		arena.Props = arena.EnemySpawns = arena.RandomEnemySpawns = arena.PickupSpawns = arena.HostageSpawns = new Transform[0];
		rooms.Layouts = new RoomLayout[0];
		rooms.Prefabs = new[] { arena };
		rooms.RoomWallPrefabs = rooms.RoomWallPrefabs.Append(walls.gameObject).ToArray();

		JobDifficultyDef difficulty = RunTests.Place<JobDifficultyDef>("BossDifficulty");
		difficulty.Difficulty = JobDifficulty.Six;
		difficulty.Type = JobType.Exterminate;
		difficulty.CompleteReward = 5000;
		AnimationCurve curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		difficulty.Floors = new[]
		{
			new FloorDifficultyDef
			{
				RoomNumbers = new FloorRoomNumbersDef { Min = 1, Max = 1, Distribution = curve },
				TrapRooms = new FloorTrapRoomsDef { Distribution = curve, MinWaves = 1, MaxWaves = 1, WaveDistribution = curve, MinDistanceFromEntrance = 1 },
				Hostages = new FloorHostagesDef { Distribution = curve },
				Items = new FloorItemsDef(),
			},
		};
		manager.SharedState.GameSetup.jobParams = new JobParams(11, JobEnvironment.Ghost, difficulty, "Boss job", true, false, false);

		Resources.AddAsset("Boss", MakeBoss(holder));
		FieldInfo typeData = typeof(EnemyManager).GetField("typeData", BindingFlags.NonPublic | BindingFlags.Instance);
		EnemyTypeData boss = new EnemyTypeData { type = EnemyType.Boss, prefabName = "Boss" };
		typeData.SetValue(EnemyManager.Instance, ((EnemyTypeData[])typeData.GetValue(EnemyManager.Instance)).Append(boss).ToArray());
		HealthBar bar = Part<CanvasGroup>("BossHealthBar", holder).gameObject.AddComponent<HealthBar>();
		bar.m_followEnemy = false;
		bar.m_name = Part<TextMeshProUGUI>("Name", bar);
		EnemyManager.Instance._bossHealthBarPrefab = bar.gameObject;
		FloorTarget target = Part<SpriteRenderer>("FloorTarget", holder).gameObject.AddComponent<FloorTarget>();
		EnemyManager.Instance._floorTarget = target.gameObject;

		Pickup soul = Part<CircleCollider2D>("BerylSoul", holder).gameObject.AddComponent<Pickup>();
		soul.tag = "pickup";
		soul.GenerateSubObjects = false;
		soul.AutoUse = true;
		soul.gameObject.AddComponent<PickupEffect_BerylsSoul>();
		Part<SpriteRenderer>("Sprite", soul);
		PickupManager.Instance._pickups = new[] { new PickupData { ID = PickupID.BerylSoul, Prefab = soul.gameObject, Rarity = PickupRarity.Common } };
		GameplayHUD.Instance.m_topHalfGroup = Part<CanvasGroup>("TopHalf", GameplayHUD.Instance);
		// The player's speech bubble fades as a whole.
		SpeechBubbleManager.Instance.bubblePrefab.gameObject.AddComponent<CanvasGroup>();
		// Music outlives the gameplay scene, as the audio manager that looks it up every frame does.
		UnityEngine.Object.DontDestroyOnLoad(GameObject.Find("PlaylistController"));
		new GameObject("WorldBlanker").AddComponent<SpriteRenderer>().gameObject.AddComponent<WorldBlanker>();
		// The intros the scene holds: none (a serialized list, so empty rather than missing).
		typeof(EnemyIntro).GetField("intros", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(EnemyIntro.Instance, new List<IntroReference>());

		// The ghost world opens only to a player who has been through the other worlds' jobs, with
		// their tutorials seen.
		SaveSharedState shared = SaveManager.Save.SharedState;
		shared.TutorialSeen = Enumerable.Repeat(true, shared.TutorialSeen.Length).ToArray();
		I2.Loc.LocalizationManager.AddTerm("ENEMY_BOSS", "The Manager");
		I2.Loc.LocalizationManager.AddTerm("SP_P_ENEMY_02", "Who are you?");
	}

	[Fact]
	public void TheBossIsIntroducedBeatenInBothFormsAndItsSoulEndsTheJobInTheResults()
	{
		Application.logMessageReceived -= OnLog;
		Application.logMessageReceived += OnLog;
		s_errors.Clear();
		GameGlobals office = RunTests.StartJob(true);
		GameManager manager = office.GameManager;
		EnemyTests.PlacePlay();
		// The job picked is the ghost world's boss job instead: the scene's controller is placed
		// anew on it (of the office job it had only asked for the environment).
		UnityEngine.Object.DestroyImmediate(office.gameObject);
		PlaceBossJob(manager);
		GameGlobals globals = RunTests.Place<GameGlobals>("GameGlobals");

		// The player walks out of the lift into the dark arena; a moment later the cutscene
		// spawns the boss and plays its intro with its name on the card.
		RunUntil(() => BossFightController.Instance && BossFightController.Instance.IsInIntro);
		BossFightController fight = BossFightController.Instance;
		Enemy boss = fight.Boss;
		Assert.Single(globals.Building.FloorObjects);
		Assert.True(globals.CurrentRoom.IsBossFight);
		Assert.True(globals.IsEngineCutscene());
		Assert.True(fight.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("BossIntro"));
		Assert.Equal("The Manager", fight.m_introName.text);
		Assert.Equal("The Manager", boss.HealthBar.m_name.text);
		Assert.False(boss.CanTakeDamage());

		// The intro's animation events: the boss floats, and the fight starts with the player's
		// reaction and the boss's health bar.
		fight.BossGoToIdle();
		fight.BossIntroFinished();
		Assert.True(globals.IsPlaying());
		Assert.Equal("Who are you?", SpeechBubbleManager.Instance.GetComponentInChildren<SpeechBubble>().myText.text);
		EngineLoop.Run(20);
		Assert.Equal(1f, boss.HealthBar.Canvas.alpha);

		// Floating, it can only be hurt while it rains fireballs, first after its initial delay and
		// from then on after the pause that follows a fireball wave; shot down, it turns into the blob.
		RunUntil(() => boss.CanTakeDamage());
		RunUntil(() => !boss.CanTakeDamage());
		float waveEnded = Time.time;
		RunUntil(() => boss.CanTakeDamage());
		Assert.True(Time.time - waveEnded > 6f);
		RunUntil(() => EnemyManager.Instance.GetComponentInChildren<BossSpawnAttack>());
		Assert.Equal((Vector2)PlayerControls.Instance.transform.position, (Vector2)EnemyManager.Instance.GetComponentInChildren<BossSpawnAttack>().transform.position);
		EnemyTests.Hold("FirePrimary", boss, () => globals.IsEngineCutscene());
		Assert.Equal(0f, boss.Health);
		RunUntil(() => globals.IsPlaying());
		Assert.Equal(60f, boss.StartHealth);
		Assert.Empty(EnemyManager.Instance.GetComponentsInChildren<BossSpawnAttack>());

		// The blob is shot down too: it dies, the room is cleared and its soul drops.
		EnemyTests.Hold("FirePrimary", boss, () => boss.Health < 1f);
		RunUntil(() => PickupManager.Instance.GetComponentInChildren<Pickup>());
		Assert.True(globals.CurrentRoom.IsCleared);
		Assert.True(globals.Building.CurrentFloor.IsCleared);
		Assert.Equal(1, StatManager.Instance.GetEnemyKilled("ENEMY_BOSS"));
		Assert.Equal(0, StatManager.Instance.GetJobsPassed());

		// The player walks onto the soul, which completes the job at once; three seconds on, the
		// game stops and the results come.
		Pickup soul = PickupManager.Instance.GetComponentInChildren<Pickup>();
		Assert.Equal(PickupID.BerylSoul, soul.ID);
		Transform player = PlayerControls.Instance.transform;
		Player input = ReInput.players.GetPlayer(0);
		Joystick pad = input.controllers.Joysticks.First();
		RunUntil(() =>
		{
			Vector2 to = (soul.transform.position - player.position) / 8f;
			Vector2 walk = to.magnitude > 1f ? to.normalized : Vector2.zero;
			input.SetAxis("Move Horizontal", walk.x, pad);
			input.SetAxis("Move Vertical", walk.y, pad);
			return walk == Vector2.zero && PlayerControls.Instance.State == PlayerControls.PlayerState.PS_incontrol;
		});
		EnemyTests.Touch(player.Find("hitbox"), soul.GetComponent<Collider2D>());
		Assert.Equal(1, StatManager.Instance.GetJobsPassedEnvironment(JobEnvironment.Ghost));
		Assert.True(globals.IsEngineCutscene());
		EngineLoop.Run(170);
		Assert.True(globals.IsEngineCutscene());
		RunUntil(() => SceneManager.GetSceneByName("JobResults").isLoaded);
		Assert.False(SceneManager.GetSceneByName("Gameplay").isLoaded);
		GameOverResults results = manager.SharedState.LastResults;
		Assert.Equal(GameOverResults.Overall.COMPLETE, results.OverallResult);
		Assert.Equal(5000, results.CompleteBonus);
		Assert.Equal(5000, results.Score);
		SaveManager.Load();
		Assert.Equal(5000, SaveManager.Save.SharedState.NewMoney);
		Assert.True(s_errors.Count == 0, string.Join("\n", s_errors.Distinct()));
	}
}
