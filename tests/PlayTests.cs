using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Manager;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PlayTests
{
	static readonly List<string> s_problems = new List<string>();

	static void OnLog(string condition, string stackTrace, LogType type)
	{
		if (type == LogType.Error || type == LogType.Exception)
		{
			s_problems.Add(type + ": " + condition + "\n" + stackTrace);
		}
	}

	static T Part<T>(Component parent, string name) where T : Component
	{
		return RunTests.Place<T>(name, parent.transform);
	}

	// The whole player as the scene holds it, in place of the one the run's tests keep asleep: its
	// hitbox with a collider and crash effect, its fire light, speed, knockback and hit slow-motion.
	static PlayerControls PlacePlayer()
	{
		UnityEngine.Object.DestroyImmediate(PlayerControls.Instance.gameObject);
		PlayerControls player = RunTests.Place<PlayerControls>("Player");
		player.gameObject.AddComponent<CapsuleCollider2D>();
		player.gameObject.AddComponent<Rigidbody2D>();
		player.m_moveSpeed = 4f;
		player.inputDeadzone = new Vector2(0.2f, 0.2f);
		player.damageKnockbackDistance = 40f;
		player._hitTimeDialationAmount = 0.5f;
		player._hitTimeDialationDuration = 0.5f;
		Part<Transform>(player, "centreBody");
		Part<SpriteRenderer>(player, "shadow");
		Part<SpriteRenderer>(player, "sprite");
		PlayerVacuum vacuum = Part<PlayerVacuum>(player, "vacuum");
		vacuum.gameObject.AddComponent<CircleCollider2D>();
		vacuum.sizeCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		vacuum.coolDownJets = new PlayerCoolDownJet[0];
		vacuum.suckLines = new VacuumLine[0];
		vacuum.vacuumWindZone = new GameObject("WindZone");
		vacuum.vacuumCollision = Part<VacuumCollision>(vacuum, "collision");
		vacuum.vacuumCollision.gameObject.AddComponent<PolygonCollider2D>();
		Part<MeshRenderer>(vacuum, "vacuumlines").gameObject.AddComponent<Spine.Unity.SkeletonAnimation>();
		PlayerAnimationController animation = Part<PlayerAnimationController>(player, "spine");
		animation.gameObject.AddComponent<SimpleSpriteEffects>();
		animation.gameObject.AddComponent<Spine.Unity.SkeletonAnimation>();
		animation.myMeshRenderer = animation.gameObject.AddComponent<MeshRenderer>();
		animation.gunAngleOverride = animation.headAngleOverride = new Transform[4];
		animation.bigHeadBones = new Transform[0];
		player._fireLocation = new[] { player.transform, player.transform, player.transform, player.transform };
		player._fireLight = Part<PlayerFireLight>(player, "FireLight");
		player._fireLight.gameObject.AddComponent<Light>();
		player._fireLight.SFLight = new GameObject("SFLight");
		Part<PlayerTorch>(player, "torch").gameObject.AddComponent<SFLight>();
		PlayerHitbox hitbox = Part<PlayerHitbox>(player, "hitbox");
		hitbox.gameObject.AddComponent<CircleCollider2D>();
		hitbox._playerHitCrash = Part<PlayerHitCrash>(hitbox, "HitCrash");
		hitbox._playerHitCrash.gameObject.AddComponent<RavingBots.CartoonExplosion.CartoonExplosionFX>();
		Part<PlayerFeet>(player, "feet");
		return player;
	}

	// Sets each reference the scene fills and the placement left empty to a blank part of the
	// field's kind under the component (with the text a title animator formats).
	static T Fill<T>(T component) where T : Component
	{
		foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			bool isPart = field.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(field.FieldType);
			if (!isPart || field.GetValue(component) as UnityEngine.Object != null)
			{
				continue;
			}
			RectTransform part = Part<RectTransform>(component, field.Name);
			if (field.FieldType == typeof(JobTitleAnimator))
			{
				part.gameObject.AddComponent<TextMeshProUGUI>();
			}
			field.SetValue(component, field.FieldType == typeof(GameObject) ? part.gameObject
				: part.GetComponents<Component>().FirstOrDefault(field.FieldType.IsInstanceOfType) ?? part.gameObject.AddComponent(field.FieldType));
		}
		return component;
	}

	// The rest of the gameplay scene that play calls: the managers that changing rooms clears, the
	// HUD of lives, inventory and avatar, the end screens, the pause menu's panels and the
	// level-up screen, with their prefabs under an inactive holder.
	static void PlacePlay()
	{
		GameObject assets = new GameObject("PlayAssets");
		assets.SetActive(false);
		PlacePlayer();

		PlayerProjectile shot = Part<PlayerProjectile>(assets.transform, "Shot");
		shot.gameObject.AddComponent<CircleCollider2D>();
		shot._speed = 600f;
		new GameObject("PlayerProjectileManager").AddComponent<PlayerProjectileManager>()._projectilePrefab = new[] { shot.gameObject };
		new GameObject("EnemyProjectileManager").AddComponent<EnemyProjectileManager>();
		SpeechBubble bubble = Fill(Part<SpeechBubble>(assets.transform, "Bubble"));
		bubble.gameObject.AddComponent<CanvasGroup>();
		RunTests.Place<SpeechBubbleManager>("SpeechBubbleManager").bubblePrefab = bubble;
		GhostChunk chunk = Part<LineRenderer>(assets.transform, "Chunk").gameObject.AddComponent<GhostChunk>();
		new GameObject("GhostChunkManager").AddComponent<GhostChunkManager>().m_chunkPrefab = chunk;
		new GameObject("ShockwaveManager").AddComponent<ShockwaveManager>();
		new GameObject("FloorSlimeManager").AddComponent<FloorSlimeManager>();
		new GameObject("ExplosionManager").AddComponent<ExplosionManager>();
		new GameObject("ScuffSpawner").AddComponent<ScuffSpawner>();
		new GameObject("WorldBlanker").AddComponent<SpriteRenderer>().gameObject.AddComponent<WorldBlanker>();
		new GameObject("PromotionVFX").AddComponent<ParticleSystem>().gameObject.AddComponent<PromotionVFX>();
		new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();

		// The camera's room transitions, one a direction, shown on a UI image.
		CameraMover camera = CameraMover.Instance;
		camera._roomTransition = Enumerable.Repeat(camera._roomTransition[0], 4).ToArray();
		camera._uiImage = RunTests.Place<RawImage>("TransitionImage");

		PlayerLife heart = Part<PlayerLife>(assets.transform, "Life");
		heart.gameObject.AddComponent<Image>();
		heart.gameObject.AddComponent<CanvasGroup>();
		heart.myHeart = Part<Canvas>(heart, "Heart").gameObject.AddComponent<Image>();
		heart.BrokenHeart = new Sprite();
		PlayerLivesHUD.Instance.lifePrefab = heart.gameObject;
		PlayerInventoryHUD inventory = RunTests.Place<PlayerInventoryHUD>("PlayerInventoryHUD");
		Part<CanvasGroup>(inventory, "FullBackground");
		for (int i = 0; i < 2; i++)
		{
			Image background = Part<Image>(inventory, "Background" + i);
			Part<Image>(background, "Button");
			Part<Image>(background, "Slot" + i);
		}
		PlayerAvatarHUD avatar = Fill(RunTests.Place<PlayerAvatarHUD>("PlayerAvatarHUD"));
		avatar.gameObject.AddComponent<Image>();
		avatar._sprites = new Sprite[3];
		RunTests.Place<JobStartedHUD>("JobStartedHUD").gameObject.AddComponent<CanvasGroup>();
		RunTests.Place<RoomClearedHUD>("RoomClearedHUD").gameObject.AddComponent<CanvasGroup>().gameObject.AddComponent<TextMeshProUGUI>();
		RunTests.Place<RandomMessageHUD>("RandomMessageHUD").gameObject.AddComponent<CanvasGroup>().gameObject.AddComponent<TextMeshProUGUI>();
		Fill(FloorClearedHUD.Instance);

		JobCompleteMessage complete = Fill(RunTests.Place<JobCompleteMessage>("JobCompleteMessage"));
		complete.m_completeMessageAnimator._highlightHex = "FFCC00";
		complete.m_foreground = new[] { Part<Image>(complete, "Foreground") };
		GameOverMessage gameOver = Fill(RunTests.Place<GameOverMessage>("GameOverMessage"));
		gameOver.gameObject.AddComponent<CanvasGroup>();
		gameOver._foreground = new[] { Part<Image>(gameOver, "Foreground") };

		PauseMenu pause = Fill(PauseMenu.Instance);
		pause.PerkList.m_listPrefab = Part<TextMeshProUGUI>(assets.transform, "Perk");
		Fill(pause.PerkList).m_contentHolder = pause.PerkList.m_mask;
		pause.Challenges = new SimpleChallengeInfo[0];
		Fill(pause.ConfirmDialogue);

		// The level-up screen with three perk slots and three stars, and the bonus tree the game
		// globals hand it: one perk of each category.
		LevelUpScreenHUD screen = Fill(RunTests.Place<LevelUpScreenHUD>("LevelUpScreenHUD"));
		screen.gameObject.AddComponent<Animator>();
		screen.gameObject.AddComponent<CanvasGroup>();
		screen.myJobTitleText._highlightHex = "FF0000";
		screen._bonusVoteDialogNameTexts = screen._bonusVoteDialogCmdTexts = new TextMeshProUGUI[0];
		screen._perkIcons = new Sprite[4];
		screen._starLevel = new[] { Color.black, Color.white, Color.yellow };
		screen.itemSlots = new LevelUpBonusItemSlot[3];
		screen._stars = new LevelUpStar[3];
		for (int i = 0; i < 3; i++)
		{
			screen.itemSlots[i] = Fill(Part<LevelUpBonusItemSlot>(screen, "Slot" + i));
			screen.itemSlots[i].gameObject.AddComponent<Image>().gameObject.AddComponent<CanvasGroup>();
			screen.itemSlots[i]._slotNumber = i;
			screen._stars[i] = Fill(Part<LevelUpStar>(screen, "Star" + i));
			screen._stars[i].gameObject.AddComponent<Image>();
		}
		PlayerBonus Perk(BonusID id, BonusCategory category)
		{
			return new PlayerBonus { ID = id, Category = category, Enabled = true, UseLimit = 5, BlockedBy = new BonusID[0], Locks = new BonusLocks[0] };
		}
		GameGlobals.Instance.PlayerBonusTree = new GameObject("PlayerBonusTree").AddComponent<PlayerBonusTreeDef>();
		GameGlobals.Instance.PlayerBonusTree.PlayerBonusTree = new[]
		{
			Perk(BonusID.Heart_Add, BonusCategory.Hector), Perk(BonusID.Multi_Shot, BonusCategory.Weapon), Perk(BonusID.Map_Traps, BonusCategory.Misc),
		};
	}

	// Starts the whole job as the run's tests do, completes the gameplay scene with the player and
	// what play calls, and plays on until the player has control.
	static GameGlobals StartPlaying()
	{
		GameGlobals globals = RunTests.StartJob(true);
		Application.logMessageReceived -= OnLog;
		Application.logMessageReceived += OnLog;
		s_problems.Clear();

		// Music outlives the gameplay scene, as the audio manager that looks it up every frame does.
		UnityEngine.Object.DontDestroyOnLoad(GameObject.Find("PlaylistController"));
		// The door and lift prefabs carry their tags; the end screens' art is blank.
		EnvironmentManager environment = Resources.Load<GameObject>("OfficeEnvironment").GetComponent<EnvironmentManager>();
		environment.EndGraphics = new JobEndGraphicSet { foregroundPieces = new Sprite[1], particleColourRange = new[] { Color.red, Color.yellow } };
		foreach (GameObject entrance in environment.FloorVariations[0].Variations[0].Data.DoorTypePrefabs)
		{
			entrance.tag = entrance.GetComponent<Elevator>() ? "elevator" : "door";
		}
		PlacePlay();
		RunUntil(() => PlayerControls.Instance.State == PlayerControls.PlayerState.PS_incontrol);
		return globals;
	}

	static void RunUntil(Func<bool> done, int frames = 600)
	{
		for (int frame = 0; frame < frames && !done(); frame++)
		{
			EngineLoop.RunFrame();
		}
		Assert.True(done(), "player " + PlayerControls.Instance.State + ", game " + GameGlobals.Instance.CurrentState + "\n" + string.Join("\n", s_problems.Take(2)));
	}

	// A button held for one frame, as the input stand-in reads it from the next frame on.
	static void Press(string action)
	{
		Rewired.Player input = ReInput.players.GetPlayer(0);
		input.SetButton(action, true);
		EngineLoop.RunFrame();
		input.SetButton(action, false);
		EngineLoop.RunFrame();
	}

	// The physics step's messages to each script on a body whose collider others' triggers touch
	// (both enabled, or the engine sends nothing), then the frame they come in.
	static void Touch(Component body, params Collider2D[] others)
	{
		Assert.True(body.GetComponent<Collider2D>().enabled);
		foreach (Collider2D other in others)
		{
			Assert.True(other.enabled);
			foreach (MonoBehaviour script in body.GetComponents<MonoBehaviour>())
			{
				MethodInfo message = script.GetType().GetMethod("OnTriggerEnter2D", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (message != null)
				{
					message.Invoke(script, new object[] { other });
				}
			}
		}
		EngineLoop.RunFrame();
	}

	// Through a door, walked out of one room and into the next.
	static void WalkThrough(Door door)
	{
		Touch(PlayerControls.Instance.GetComponentInChildren<PlayerHitbox>(), door.GetComponent<BoxCollider2D>());
		RunUntil(() => PlayerControls.Instance.State == PlayerControls.PlayerState.PS_incontrol);
	}

	// An enemy's shot: anything on the enemy projectile layer hurts the player it touches.
	internal static Collider2D EnemyShot()
	{
		GameObject shot = new GameObject("EnemyShot");
		shot.layer = 11;
		return shot.AddComponent<CircleCollider2D>();
	}

	static void AssertCleanLog()
	{
		Assert.True(s_problems.Count == 0, string.Join("\n", s_problems.Take(1)));
	}

	static void AssertEndedInTheResults(GameManager manager, GameOverResults.Overall result)
	{
		RunUntil(() => SceneManager.GetSceneByName("JobResults").isLoaded, 900);
		Assert.False(SceneManager.GetSceneByName("Gameplay").isLoaded);
		Assert.Equal(result, manager.SharedState.LastResults.OverallResult);
		AssertCleanLog();
	}

	[Fact]
	public void AJobIsWonFloorByFloorAndTheVictoryEndsItInTheResults()
	{
		GameGlobals globals = StartPlaying();
		I2.Loc.LocalizationManager.AddTerm("UI_JOBCOMPLETE", "Won!");
		Building building = globals.Building;
		PlayerControls player = PlayerControls.Instance;
		foreach (GameObject floorObject in building.FloorObjects.ToArray())
		{
			Floor floor = floorObject.GetComponent<Floor>();
			Assert.Same(floor, building.CurrentFloor);
			Room start = floor.CurrentRoom;
			Elevator exit = start.FindElevatorInDirection(Direction.South);
			Assert.False(exit.GetComponent<BoxCollider2D>().enabled);

			// Into the next room. The rooms' last waves die, this room's last, and the enemy manager
			// marks each room cleared as its last wave dies (no enemies are handed in): the floor is
			// cleared and its exit opens.
			Door door = start.Doors[0];
			WalkThrough(door);
			Room next = floor.CurrentRoom;
			Assert.NotSame(start, next);
			foreach (Room room in Enumerable.Range(0, 25).Select(i => floor.GetRoom(i % 5, i / 5)).Where(room => room != null && room != next))
			{
				room.MarkCleared();
			}
			Assert.False(floor.IsCleared);
			next.MarkCleared();
			Assert.True(floor.IsCleared);
			Assert.Equal(Room.ExitStates.OpenExit, start.ExitState);

			// Back in the start room the lift stands open, and the player walks into it.
			WalkThrough(next.FindDoorInDirection(door.InDirection.Opposite()));
			Assert.Same(start, floor.CurrentRoom);
			Touch(player.GetComponentInChildren<PlayerHitbox>(), exit.GetComponent<BoxCollider2D>());
			RunUntil(() => player.State == PlayerControls.PlayerState.PS_incontrol || player.State == PlayerControls.PlayerState.PS_victory);
		}

		// The last lift ends the job: the complete screen shows its title and the pass is
		// registered at once, while the game goes on until the screen is done.
		Assert.Equal(PlayerControls.PlayerState.PS_victory, player.State);
		Assert.Equal(2, StatManager.Instance.GetFloorsCompleted());
		Assert.Equal(1, StatManager.Instance.GetJobsPassed());
		Assert.True(JobCompleteMessage.Instance.gameObject.activeSelf);
		Assert.Equal("<color=#FFCC00>W</color>o<color=#FFCC00>n</color>!", JobCompleteMessage.Instance.m_completeMessageAnimator.GetComponent<TextMeshProUGUI>().text);
		EngineLoop.Run(30);
		Assert.Equal(GameGlobals.GameState.GS_Playing, globals.CurrentState);

		// The screen's animation lets it be skipped; cancel skips to its end, which stops the game.
		GameManager manager = globals.GameManager;
		JobCompleteMessage.Instance.Skippable();
		Press("UICancel");
		Assert.Equal(GameGlobals.GameState.GS_GameOver, globals.CurrentState);
		AssertEndedInTheResults(manager, GameOverResults.Overall.COMPLETE);
		Assert.Equal(1000, manager.SharedState.LastResults.CompleteBonus);
		Assert.Equal(1, StatManager.Instance.GetJobsPassed());
	}

	[Fact]
	public void QuittingFromThePauseMenuOrLosingEveryLifeEndsTheJobAsDied()
	{
		GameGlobals globals = StartPlaying();
		PlayerControls player = PlayerControls.Instance;
		Press("Pause");
		Assert.Equal(GameGlobals.GameState.GS_Paused, globals.CurrentState);
		Assert.True(PauseMenu.Instance.gameObject.activeSelf);
		Assert.Equal("1 / 6", PauseMenu.Instance.RoomsCleared.text);
		Assert.Equal("0 / 2", PauseMenu.Instance.FloorsCleared.text);
		EngineLoop.Run(10);
		Assert.Equal(PlayerControls.PlayerState.PS_inamenu, player.State);

		// Quit, then the confirmation: the menu closes and the player has no life left.
		PauseMenu.Instance.Button_QuitToJobSelect();
		EngineLoop.Run(10);
		PauseMenu.Instance.ConfirmDialogue.Button_Confirm();
		RunUntil(() => player.State == PlayerControls.PlayerState.PS_dead);
		Assert.Equal(0, player.Lives);
		Assert.Equal(GameGlobals.GameState.GS_PlayerDied, globals.CurrentState);
		// Nothing pressed: the demotion goes on to the results by itself.
		EngineLoop.Run(540);
		Assert.Equal(GameGlobals.GameState.GS_PlayerDied, globals.CurrentState);
		Assert.True(GameOverMessage.Instance.gameObject.activeSelf);
		AssertEndedInTheResults(globals.GameManager, GameOverResults.Overall.DIED);
		Assert.Equal(0, StatManager.Instance.GetJobsPassed());

		// Hit after hit, each once the last one's invincibility is over, to the last life.
		globals = StartPlaying();
		player = PlayerControls.Instance;
		Collider2D shotCollider = EnemyShot();
		while (player.Lives > 0)
		{
			RunUntil(() => !player.Invincible && player.State == PlayerControls.PlayerState.PS_incontrol);
			Touch(player.GetComponentInChildren<PlayerHitbox>(), shotCollider);
		}
		RunUntil(() => player.State == PlayerControls.PlayerState.PS_dead);
		Assert.Equal(GameGlobals.GameState.GS_PlayerDied, globals.CurrentState);

		// Cancel is not heard in the demotion's first three seconds; after them it goes to the
		// results at once.
		Press("UICancel");
		Assert.Equal(GameGlobals.GameState.GS_PlayerDied, globals.CurrentState);
		EngineLoop.Run(180);
		Press("UICancel");
		Assert.Equal(GameGlobals.GameState.GS_GameOver, globals.CurrentState);
		AssertEndedInTheResults(globals.GameManager, GameOverResults.Overall.DIED);
	}

	[Fact]
	public void XPAtTheTargetReadiesAPromotionWhosePerkIsAppliedOnceBeforePlayResumes()
	{
		GameGlobals globals = StartPlaying();
		I2.Loc.LocalizationManager.AddTerm("JOB_TITLE_01", "Intern");
		I2.Loc.LocalizationManager.AddTerm("JOB_TITLE_02", "Temp");
		PlayerControls player = PlayerControls.Instance;
		SaveSharedState shared = SaveManager.Save.SharedState;

		// Promote does nothing until XP reaches the target.
		Press("Promote");
		Assert.Equal(GameGlobals.GameState.GS_Playing, globals.CurrentState);
		globals.AddXP(shared.NextXPTarget, Color.white);
		Assert.True(player.CanBePromoted);

		// Promote opens the perk screen with the next title and one perk of each category.
		Press("Promote");
		Assert.Equal(GameGlobals.GameState.GS_SelectingBonus, globals.CurrentState);
		Assert.Equal(2, shared.CurrentXPLevel);
		Assert.Equal(0, shared.CurrentXP);
		Assert.False(player.CanBePromoted);
		LevelUpScreenHUD screen = LevelUpScreenHUD.Instance;
		Assert.True(screen.gameObject.activeSelf);
		Assert.Equal("<color=#FF0000>T</color>e<color=#FF0000>m</color>p<color=#FF0000>!</color>", screen.myJobTitleText.GetComponent<TextMeshProUGUI>().text);
		Assert.Equal(new[] { BonusCategory.Hector, BonusCategory.Weapon, BonusCategory.Misc }, screen.bonusSlots.Select(b => b.Category));

		// The screen's animation plays its events to the second stage, then right and submit pick
		// the third perk; only one pick counts.
		screen.StartPlayerCelebration();
		screen.FireConfetti();
		screen.AnimatePromotedStar();
		screen.StartCardStamp();
		screen.UpdateCardJobTitles();
		screen.StartSecondStageTransition();
		screen.FirstStageAnimationFinished();
		Press("UI Right");
		Press("UISubmit");
		screen.SelectSlot(0);
		Assert.Equal(PlayerControls.PlayerState.PS_inamenu, player.State);
		RunUntil(() => player.State == PlayerControls.PlayerState.PS_incontrol);

		Assert.Equal(GameGlobals.GameState.GS_Playing, globals.CurrentState);
		Assert.False(screen.gameObject.activeSelf);
		Assert.Equal(1, BonusState.Instance.GetBonusUseCount(globals.PlayerBonusTree.Bonus(2)));
		Assert.Equal(0, BonusState.Instance.GetBonusUseCount(globals.PlayerBonusTree.Bonus(0)));
		Assert.True(BonusState.Instance.m_Data.MapShowsTraps);

		// The next promotion's middle perk, an extra shot, costs damage a shot.
		globals.AddXP(shared.NextXPTarget, Color.white);
		Press("Promote");
		screen.StartSecondStageTransition();
		screen.FirstStageAnimationFinished();
		Press("UISubmit");
		RunUntil(() => player.State == PlayerControls.PlayerState.PS_incontrol);
		Assert.Equal(2, BonusState.Instance.m_Data.GunBulletsPerShot);
		Assert.Equal(6f, BonusState.Instance.m_Data.GunDamagePerShot);
		AssertCleanLog();
	}

	[Fact]
	public void ThePlayerMovesAndFiresFromInputAndAHitCostsOneLifeAtATime()
	{
		StartPlaying();
		PlayerControls player = PlayerControls.Instance;
		Rewired.Player input = ReInput.players.GetPlayer(0);

		// The stick right: four units a frame (the scene's speed), while in control.
		Vector2 from = player.transform.position;
		input.SetAxis("Move Horizontal", 1f);
		EngineLoop.Run(30);
		input.SetAxis("Move Horizontal", 0f);
		EngineLoop.Run(2);
		Assert.Equal(from + new Vector2(120f, 0f), (Vector2)player.transform.position);

		// Fire held for two thirds of a second, aimed with the mouse up the screen: a shot at once
		// and one each quarter second after, all flying up, each heating the gun.
		Input.SetMousePosition(CameraMover.Instance.m_camera.WorldToScreenPoint(player.transform.position + new Vector3(0f, 300f, 0f)));
		input.SetButton("FirePrimary", true);
		EngineLoop.Run(40);
		input.SetButton("FirePrimary", false);
		EngineLoop.RunFrame();
		PlayerProjectile[] shots = PlayerProjectileManager.Instance.GetComponentsInChildren<PlayerProjectile>();
		Assert.Equal(3, shots.Length);
		Assert.All(shots, shot => Assert.True(shot.Direction.y > 0.99f));
		Assert.Equal(3, shots.Count(shot => shot.transform.position.y > player.transform.position.y));
		// Three shots of 0.2 heat in a gun of 7.5: 8%, which the bar shows truncated.
		Assert.Equal("7%", VacuumBar.Instance._percentage.text);

		// Two enemy shots in one physics step cost one life, and a third while the player is
		// invincible after it none; the heart for that life breaks.
		PlayerHitbox hitbox = player.GetComponentInChildren<PlayerHitbox>();
		int lives = player.Lives;
		Assert.True(player.NoDamage);
		Touch(hitbox, EnemyShot(), EnemyShot());
		Assert.Equal(lives - 1, player.Lives);
		Assert.False(player.NoDamage);
		RunUntil(() => player.State == PlayerControls.PlayerState.PS_incontrol);
		Assert.True(player.Invincible);
		Touch(hitbox, EnemyShot());
		Assert.Equal(lives - 1, player.Lives);
		EngineLoop.Run(60);
		PlayerLife[] hearts = PlayerLivesHUD.Instance.GetComponentsInChildren<PlayerLife>();
		Assert.Equal(lives, hearts.Length);
		Assert.Same(hearts[lives - 1].BrokenHeart, hearts[lives - 1].myHeart.sprite);
		Assert.NotSame(hearts[0].BrokenHeart, hearts[0].myHeart.sprite);
		AssertCleanLog();
	}
}
