/*
 * Plays office jobs frame by frame. PlayJob starts a job through RunTests. PlacePlay rebuilds the
 * player and places the HUD, managers and effect prefabs, and then PlaceWaves or PlacePickups
 * changes the office data and the job's floor difficulty. After that, frames run until the player
 * has control. Input goes through Rewired players 0 and 1 with SetButton and SetAxis. Collisions
 * are delivered by Touch, which calls each script's OnTriggerEnter2D through reflection. RunUntil
 * runs frames until a condition holds, failing with the errors OnLog collected in s_errors.
 * s_prefabs is the inactive holder that Prefab parents to; PlacePlay replaces it, so PlacePlay
 * must run before Prefab, PlaceWaves, PlacePickups or PlaceGhost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EnemyTests
{
	static GameObject Inactive(string name)
	{
		GameObject made = new GameObject(name);
		made.SetActive(false);
		return made;
	}

	/// <summary>
	/// Created anew by each PlacePlay call and read by Prefab and PlaceWaves.
	/// </summary>
	static GameObject s_prefabs;

	// A prefab (an engine asset) as a blank placeholder under an inactive holder, so only its copies
	// come alive.
	static T Prefab<T>(string name) where T : Component
	{
		return RunTests.Place<T>(name, s_prefabs.transform);
	}

	// The HUD and managers the player's entrance and play call, beside what RunTests places.
	internal static void PlacePlay()
	{
		s_prefabs = Inactive("Prefabs");
		// The player as its prefab holds it, with its hitbox's collider and hit burst, made anew so it
		// starts again.
		GameObject old = PlayerControls.Instance.gameObject;
		PlayerHitbox hitbox = old.GetComponentInChildren<PlayerHitbox>();
		hitbox.gameObject.AddComponent<CircleCollider2D>();
		hitbox._playerHitCrash = RunTests.Place<PlayerHitCrash>("HitCrash", hitbox.transform);
		hitbox._playerHitCrash.gameObject.AddComponent<RavingBots.CartoonExplosion.CartoonExplosionFX>();
		PlayerAnimationController spine = old.GetComponentInChildren<PlayerAnimationController>();
		// The gun and head overrides share one array of four empty slots.
		spine.gunAngleOverride = spine.headAngleOverride = new Transform[4];
		spine.bigHeadBones = new Transform[0];
		PlayerControls controls = old.GetComponent<PlayerControls>();
		controls.m_moveSpeed = 4f;
		controls.inputDeadzone = new Vector2(0.2f, 0.2f);
		controls._autoAimData = new[] { new AutoAimData { Distance = 300f, AngleTolerance = 10f } };
		controls._fireLight = RunTests.Place<Light>("fireLight", old.transform).gameObject.AddComponent<PlayerFireLight>();
		controls._fireLight.SFLight = new GameObject("SFLight");
		controls._fireLight.SFLight.transform.SetParent(controls._fireLight.transform);
		controls.itemSpawnPoint = old.transform;
		Transform muzzle = RunTests.Place<Transform>("muzzle", old.transform);
		// One muzzle transform fills all four slots, and both fields share that one array.
		controls._fireLocation = controls.m_berylEscape = new[] { muzzle, muzzle, muzzle, muzzle };
		PlayerVacuum vacuum = old.GetComponentInChildren<PlayerVacuum>();
		vacuum.suckLines = new VacuumLine[0];
		vacuum.rotateSpeed = 30f;
		GhostKillExplosion pop = Prefab<GhostKillExplosion>("KillReward");
		pop._main = pop._cloud = pop._sparkles = pop.gameObject.AddComponent<ParticleSystem>();
		vacuum.killRewardPrefab = pop;
		// The original is deactivated before copying, so the copy starts inactive.
		// DestroyImmediate removes the original at once rather than at the end of the frame, and
		// the copy only wakes when set active after being renamed and enabled.
		old.SetActive(false);
		GameObject player = UnityEngine.Object.Instantiate(old);
		UnityEngine.Object.DestroyImmediate(old);
		player.name = "Player";
		player.GetComponent<PlayerControls>().enabled = true;
		player.SetActive(true);

		PlayerLife life = Prefab<PlayerLife>("Life");
		life.gameObject.AddComponent<Image>();
		life.gameObject.AddComponent<CanvasGroup>();
		life.myHeart = RunTests.Place<Image>("Heart", life.transform);
		life.myHeart.gameObject.AddComponent<Canvas>();
		PlayerLivesHUD.Instance.lifePrefab = life.gameObject;

		PlayerInventoryHUD inventory = RunTests.Place<PlayerInventoryHUD>("PlayerInventoryHUD");
		RunTests.Place<CanvasGroup>("FullBackground", inventory.transform);
		// Two inventory slots, each a background image with a Button and a numbered Slot image
		// under it ("Background0", "Slot0", and so on).
		for (int slot = 0; slot < 2; slot++)
		{
			Image background = RunTests.Place<Image>("Background" + slot, inventory.transform);
			RunTests.Place<Image>("Button", background.transform);
			RunTests.Place<Image>("Slot" + slot, background.transform);
		}
		PlayerAvatarHUD avatar = RunTests.Place<PlayerAvatarHUD>("PlayerAvatarHUD");
		avatar.gameObject.AddComponent<Image>();
		avatar.m_avatar = (RectTransform)avatar.transform;
		avatar._sprites = new Sprite[3];
		EnemyManager enemies = EnemyManager.Instance;
		enemies._spawnSwirlPrefab = Prefab<ParticleSystem>("SpawnSwirl").gameObject;
		// The three effect fields share one blank prefab.
		enemies._dazedTransitionPrefab = enemies._angryChargePrefab = enemies._angryActivatedPrefab = Prefab<Transform>("Effect").gameObject;
		enemies._healthBarPrefab = Prefab<HealthBar>("HealthBar").gameObject;
		RunTests.Place<Transform>("EnemyHealth");
		new GameObject("DazedStarsManager").AddComponent<DazedStarsManager>().m_starsPrefab = Prefab<DazedStars>("Stars");
		GhostChunk chunk = Prefab<GhostChunk>("Chunk");
		chunk.gameObject.AddComponent<LineRenderer>();
		new GameObject("GhostChunkManager").AddComponent<GhostChunkManager>().m_chunkPrefab = chunk;
		new GameObject("ShockwaveManager").AddComponent<ShockwaveManager>();
		new GameObject("ExplosionManager").AddComponent<ExplosionManager>();
		new GameObject("FloorSlimeManager").AddComponent<FloorSlimeManager>();
		new GameObject("EnemyProjectileManager").AddComponent<EnemyProjectileManager>();
		PlayerProjectile shot = Prefab<PlayerProjectile>("Shot");
		shot.gameObject.layer = 16;
		shot.gameObject.AddComponent<CircleCollider2D>();
		shot._speed = 600f;
		shot.SpawnsScuff = false;
		new GameObject("PlayerProjectileManager").AddComponent<PlayerProjectileManager>()._projectilePrefab = new[] { shot.gameObject };
		SpeechBubble bubble = Prefab<SpeechBubble>("Bubble");
		bubble.myText = bubble.gameObject.AddComponent<TextMeshProUGUI>();
		bubble.m_bubble = bubble.m_arrow = RunTests.Place<Image>("Bubble", bubble.transform);
		new GameObject("SpeechBubbleManager").AddComponent<SpeechBubbleManager>().bubblePrefab = bubble;
		// Only the Xbox360 set is registered here. The loop loads both sets by path and empties
		// their Buttons arrays, and the next line does the same for the set ControlContextManager
		// holds.
		Resources.AddAsset("ControllerButtonSets/Xbox360", Prefab<ControllerButtonSet>("Xbox360").gameObject);
		foreach (string set in new[] { "Xbox360", "MouseKeyboard" })
		{
			Resources.Load<GameObject>("ControllerButtonSets/" + set).GetComponent<ControllerButtonSet>().Buttons = new ControllerButtonImagePair[0];
		}
		ControlContextManager.Instance.ButtonSet.Buttons = new ControllerButtonImagePair[0];

		// The score's floaters land on the invoice as its lines.
		ScoreHUD score = ScoreHUD.Instance;
		// Passing true includes inactive floaters, and Append adds the score prefab, so each gets
		// a Text child.
		foreach (FloatingScoreHUD floater in score.GetComponentsInChildren<FloatingScoreHUD>(true).Append(score.scorePrefab))
		{
			RunTests.Place<TextMeshProUGUI>("Text", floater.transform);
		}
		score._invoiceBackgrounds = new Sprite[1];
		score._invoiceHolder = score.transform;
		score._invoiceItemPrefab = Prefab<IngameInvoiceItem>("InvoiceItem");
		score._invoiceItemPrefab.gameObject.AddComponent<CanvasGroup>();
		score._invoiceItemPrefab.m_background = score._invoiceItemPrefab.gameObject.AddComponent<Image>();
		score._invoiceItemPrefab.m_name = RunTests.Place<TextMeshProUGUI>("Name", score._invoiceItemPrefab.transform);
		score._invoiceItemPrefab.m_value = RunTests.Place<TextMeshProUGUI>("Value", score._invoiceItemPrefab.transform);

		// The overlay's script starts after its buttons', which it hides.
		RectTransform overlay = RunTests.Place<RectTransform>("TutorialOverlay");
		overlay.gameObject.AddComponent<CanvasGroup>();
		GameObject holderObject = RunTests.Place<RectTransform>("Holder", overlay).gameObject;
		Transform holder = holderObject.transform;
		RectTransform panel = RunTests.Place<RectTransform>("Tutorial", holder);
		RectTransform buttonHolder = RunTests.Place<RectTransform>("ButtonHolder", panel);
		ControllerButton button = RunTests.Place<Image>("Button", buttonHolder).gameObject.AddComponent<ControllerButton>();
		ControlContextButton next = RunTests.Place<CanvasGroup>("Continue", holder).gameObject.AddComponent<ControlContextButton>();
		RunTests.Place<Image>("Image", RunTests.Place<RectTransform>("Controller", next.transform));
		RunTests.Place<RectTransform>("Button", next.transform);
		// TutorialOverlay is added only after its holder, panel and buttons exist.
		TutorialOverlay tutorial = overlay.gameObject.AddComponent<TutorialOverlay>();
		tutorial.m_holder = holderObject;
		tutorial.m_background = RunTests.Place<Image>("Background", holder);
		tutorial.m_characterTransform = RunTests.Place<RectTransform>("Character", holder);
		tutorial.m_tutorialHolder = panel;
		tutorial.m_textCanvasGroup = panel.gameObject.AddComponent<CanvasGroup>();
		tutorial.m_tutorialTextLocalise = RunTests.Place<I2.Loc.Localize>("Text", panel);
		tutorial.m_buttonTransform = buttonHolder;
		tutorial.m_tutorialButton = button;
		tutorial.m_speechArrows = new[] { RunTests.Place<Image>("Arrow", panel) };
		tutorial.m_holeSizes = new[] { 0.1f, 0.2f, 0.3f };
		tutorial.m_continueInstruction = next;
		RunTests.Place<EnemyIntro>("EnemyIntro");

		// The panel of running effects, one item a kind.
		BonusEffectItemHUD effect = Prefab<CanvasGroup>("EffectItem").gameObject.AddComponent<BonusEffectItemHUD>();
		effect.m_item = effect.gameObject.AddComponent<Image>();
		effect.m_fill = RunTests.Place<Image>("Fill", effect.transform);
		BonusEffectPanelHUD effects = RunTests.Place<BonusEffectPanelHUD>("BonusEffectPanel");
		effects.m_effectItemPrefab = effect.gameObject;
		effects.m_images = new Sprite[27];

		// This is the same object registered under "OfficeEnvironment". Its first door type prefab
		// in the first variation's RoomData is tagged "door".
		EnvironmentManager office = Resources.Load<GameObject>("OfficeEnvironment").GetComponent<EnvironmentManager>();
		office.FloorVariations[0].Variations[0].Data.DoorTypePrefabs[0].tag = "door";

		CameraMover camera = CameraMover.Instance;
		camera._uiImage = RunTests.Place<RawImage>("Transition");
		// The room transition array becomes four copies of its first element.
		camera._roomTransition = Enumerable.Repeat(camera._roomTransition[0], 4).ToArray();
		foreach (string banner in new[] { "JobStartedHUD", "RoomClearedHUD", "RandomMessageHUD" })
		{
			GameObject hud = RunTests.Place<CanvasGroup>(banner).gameObject;
			hud.AddComponent<TextMeshProUGUI>();
			// Each banner class is found by name in the Game assembly and added to the object of
			// the same name.
			hud.AddComponent(Type.GetType(banner + ", Game"));
		}
	}

	// An enemy prefab (an engine asset) with blank placeholders for its art: two shots daze it, and
	// with an "explosion" it blows up when the daze ends.
	static void MakeEnemy(GameObject prefab, bool explodes)
	{
		prefab.tag = "enemy";
		prefab.AddComponent<CircleCollider2D>();
		prefab.AddComponent<Suckable>();
		prefab.AddComponent<IdleBehaviour>();
		RunTests.Place<SpriteRenderer>("shadow", prefab.transform);
		EnemyAnimationController spine = RunTests.Place<EnemyAnimationController>("spine", prefab.transform);
		// The ghost material, with the colour its hit flash mixes in.
		spine.gameObject.AddComponent<MeshRenderer>().material = new Material((Shader)null);
		spine.GetComponent<MeshRenderer>().material.SetColor("_ColorMix", Color.black);
		spine.gameObject.AddComponent<Spine.Unity.SkeletonAnimation>();
		RunTests.Place<Transform>("angryParticles", prefab.transform);
		RunTests.Place<Light>("light", prefab.transform);
		// Only an exploding enemy gets the "explosion" child carrying ExplodeOnDazed.
		if (explodes)
		{
			RunTests.Place<ExplodeOnDazed>("explosion", prefab.transform);
		}
		EnemyShotCollision shot = RunTests.Place<EnemyShotCollision>("shotCollision", prefab.transform);
		shot.gameObject.AddComponent<CircleCollider2D>();
		Enemy enemy = prefab.AddComponent<Enemy>();
		enemy.midPosition = enemy.starsPosition = prefab.transform;
		enemy.mainShotCollision = shot;
		// Each ScalingValue has equal min and max, so the value is fixed at any level: 20 health
		// and a 3-second daze.
		enemy.startHealth = new ScalingValue { minValue = 20f, maxValue = 20f };
		enemy.basicSpeed = new ScalingValue { minValue = 1f, maxValue = 1f };
		enemy._minDazedTime = enemy._maxDazedTime = new ScalingValue { minValue = 3f, maxValue = 3f };
		// Cash 50 and XP 30 are what the trap test later expects: 50 from each of two enemies
		// makes a score of 100, and only the caught one gives 30 XP.
		enemy.cashReward = new ScalingValue { minValue = 50f, maxValue = 50f };
		enemy.xpReward = new ScalingValue { minValue = 30f, maxValue = 30f };
		enemy.suckedSpeed = 15f;
	}

	// The office's trap waves: a Buzznessman and a Charger that explodes when its daze ends.
	static void PlaceWaves()
	{
		EnemyTypeData charger = new EnemyTypeData { type = EnemyType.Charger, prefabName = "Charger" };
		GameObject chargerPrefab = new GameObject("Charger");
		chargerPrefab.transform.SetParent(s_prefabs.transform);
		// The Charger prefab is registered under its name, which matches its prefabName.
		Resources.AddAsset("Charger", chargerPrefab);
		FieldInfo typeData = typeof(EnemyManager).GetField("typeData", BindingFlags.NonPublic | BindingFlags.Instance);
		// The first entry of the private typeData array already in the manager is reused as the
		// Buzznessman's type.
		EnemyTypeData buzznessman = ((EnemyTypeData[])typeData.GetValue(EnemyManager.Instance))[0];
		// Both types share one SwarmSpawnData.
		buzznessman.swarmSpawnData = charger.swarmSpawnData = new SwarmSpawnData();
		// The Buzznessman has an intro, played the first time one is seen.
		buzznessman.introPrefabName = "Buzznessman";
		Resources.AddAsset("Intros/Buzznessman", Prefab<Animator>("BuzznessmanIntro").gameObject);
		// The manager's types become exactly these two.
		typeData.SetValue(EnemyManager.Instance, new[] { buzznessman, charger });
		MakeEnemy(Resources.Load<GameObject>("Buzznessman"), false);
		MakeEnemy(chargerPrefab, true);

		EnemyWaveDef wave = Prefab<EnemyWaveDef>("Wave");
		// At most two enemies at once, and one pattern each, so entering a trap room spawns
		// exactly the two the test expects.
		wave.MaxConcurrentEnemies = 2;
		wave.Patterns = new[]
		{
			new EnemySpawnPattern { SpawnLiteralType = EnemyType.Buzznessman },
			new EnemySpawnPattern { SpawnLiteralType = EnemyType.Charger },
		};
		// This reaches the same RoomData that HandInOfficeEnvironment shares between both
		// variations.
		RoomData rooms = Resources.Load<GameObject>("OfficeEnvironment").GetComponent<EnvironmentManager>().FloorVariations[0].Variations[0].Data;
		rooms.WaveDefinitions = new[] { wave };
		rooms.EnemyList = new[] { EnemyType.Buzznessman };
		// Every room but the start is a trap, its enemies of level 1 to 3, deeper into the floor.
		FloorDifficultyDef[] floors = GameGlobals.Instance.SharedState.GameSetup.jobParams.Difficulty.Floors;
		for (int i = 0; i < floors.Length; i++)
		{
			// With Min and Max both 100, the trap-room count is forced.
			floors[i].TrapRooms.Min = floors[i].TrapRooms.Max = 100;
			// Enemy level is drawn linearly between 1 and 3.
			floors[i].EnemyDifficulty.Base = new FloorEnemyDifficultyCurve { Min = 1f, Max = 3f, Distribution = AnimationCurve.Linear(0f, 0f, 1f, 1f) };
		}
	}

	// The pickups (engine assets) the office's rooms are given, one in each room but the start.
	static void PlacePickups()
	{
		// Builds a pickup prefab and copies every public field of the loose effect onto a
		// component of the same type on the pickup. It then destroys the loose effect's object.
		PickupData Data(PickupID id, PickupEffect effect)
		{
			Pickup pickup = Prefab<Pickup>(id.ToString());
			pickup.tag = "pickup";
			pickup.GenerateSubObjects = false;
			pickup.gameObject.AddComponent<CircleCollider2D>();
			RunTests.Place<SpriteRenderer>("Sprite", pickup.transform);
			Component made = pickup.gameObject.AddComponent(effect.GetType());
			foreach (FieldInfo field in effect.GetType().GetFields())
			{
				field.SetValue(made, field.GetValue(effect));
			}
			UnityEngine.Object.DestroyImmediate(effect.gameObject);
			// Only the cash pickup is used on touch; the others go into the inventory.
			pickup.AutoUse = effect is PickupEffect_Cash;
			return new PickupData { ID = id, Prefab = pickup.gameObject, Rarity = PickupRarity.Common };
		}
		// Makes the effect on a loose object so its fields can be set before Data copies them.
		T Effect<T>() where T : PickupEffect
		{
			return new GameObject("Effect").AddComponent<T>();
		}
		PickupEffect_Cash cash = Effect<PickupEffect_Cash>();
		cash.CashReward = 25;
		PickupEffect_Health health = Effect<PickupEffect_Health>();
		health.HealthReward = 1;
		PickupEffect_PlayerSpeedModifier coffee = Effect<PickupEffect_PlayerSpeedModifier>();
		coffee.Effect = PickupEffect_PlayerSpeedModifier.SpeedEffect.Coffee;
		coffee.SpeedMultiplier = 1.5f;
		coffee.Duration = 4f;
		// Three pickups: Burger heals 1, PiggyBank gives 25 cash, and Coffee multiplies speed by
		// 1.5 for 4 seconds.
		PickupManager.Instance._pickups = new[] { Data(PickupID.Burger, health), Data(PickupID.PiggyBank, cash), Data(PickupID.Coffee, coffee) };
		// The scene's pool of hearts that a heal shows.
		Heart heart = Prefab<SpriteRenderer>("Heart").gameObject.AddComponent<Heart>();
		RunTests.Place<HeartManager>("HeartManager").m_heartPrefab = heart;
		FloorDifficultyDef[] floors = GameGlobals.Instance.SharedState.GameSetup.jobParams.Difficulty.Floors;
		for (int i = 0; i < floors.Length; i++)
		{
			// Five items a floor, with Min and Max forced equal.
			floors[i].Items.Min = floors[i].Items.Max = 5;
		}
	}

	// Hands the collision message the engine would send to each script on the receiver.
	internal static void Touch(Component receiver, Collider2D other)
	{
		foreach (MonoBehaviour script in receiver.GetComponents<MonoBehaviour>())
		{
			// The lookup covers public and private methods; scripts without the method are
			// skipped.
			MethodInfo method = script.GetType().GetMethod("OnTriggerEnter2D", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			try
			{
				if (method != null)
				{
					method.Invoke(script, new object[] { other });
				}
			}
			catch (TargetInvocationException e)
			{
				// An exception inside the called method is unwrapped and logged, so OnLog records
				// it and the loop goes on to the other scripts.
				Debug.LogException(e.InnerException);
			}
		}
	}

	static void RunUntil(Func<bool> done, int frames = 600)
	{
		// Stops early once done() holds; by default it gives up after 600 frames.
		for (int frame = 0; frame < frames && !done(); frame++)
		{
			EngineLoop.RunFrame();
		}
		// done() is checked once more, and a failure lists the distinct errors collected so far.
		Assert.True(done(), string.Join("\n", s_errors.Distinct()));
	}

	// Holds the pad's aim on the target and the button down until done, the engine telling the
	// target's shot collision of each shot that reaches it.
	internal static void Hold(string button, Component target, Func<bool> done)
	{
		Player input = ReInput.players.GetPlayer(0);
		// Reuses the first connected joystick, or connects one named "Pad".
		Joystick pad = input.controllers.Joysticks.FirstOrDefault() ?? ReInput.ConnectJoystick("Pad");
		input.SetButton(button, true, pad);
		RunUntil(() =>
		{
			// Walks up to the target and aims at it.
			Vector2 to = target ? (Vector2)(target.transform.position - PlayerControls.Instance.transform.position) : Vector2.zero;
			// The player walks at full stick only while more than 120 units away, and stops closer
			// in.
			Vector2 walk = to.magnitude > 120f ? to.normalized : Vector2.zero;
			input.SetAxis("Move Horizontal", walk.x, pad);
			input.SetAxis("Move Vertical", walk.y, pad);
			input.SetAxis("Aim Horizontal", to.normalized.x, pad);
			input.SetAxis("Aim Vertical", to.normalized.y, pad);
			Enemy enemy = target as Enemy;
			foreach (PlayerProjectile shot in PlayerProjectileManager.Instance.GetComponentsInChildren<PlayerProjectile>())
			{
				// A moving shot within 24 units of the enemy's shot collision is delivered to it
				// by Touch.
				if (enemy && shot.State == PlayerProjectile.ProjectileState.PS_moving && Vector2.Distance(shot.transform.position, enemy.mainShotCollision.transform.position) < 24f)
				{
					Touch(enemy.mainShotCollision, shot.GetComponent<Collider2D>());
				}
			}
			return done();
		});
		// Releasing the button and centring all four axes leaves no input held for the next step.
		input.SetButton(button, false, pad);
		input.SetAxis("Move Horizontal", 0f, pad);
		input.SetAxis("Move Vertical", 0f, pad);
		input.SetAxis("Aim Horizontal", 0f, pad);
		input.SetAxis("Aim Vertical", 0f, pad);
	}

	// Starts an office job as RunTests does, places the rest of the gameplay scene (the trap waves, or
	// the rooms' pickups) and plays it to the player's control; a first job has its tutorials and
	// intros still to see.
	static GameGlobals PlayJob(bool firstJob, bool pickups = false)
	{
		// Removing before adding keeps exactly one subscription across tests.
		Application.logMessageReceived -= OnLog;
		Application.logMessageReceived += OnLog;
		s_errors.Clear();
		GameGlobals globals = RunTests.StartJob(true);
		PlacePlay();
		if (pickups)
		{
			PlacePickups();
		}
		else
		{
			PlaceWaves();
		}
		if (!firstJob)
		{
			// A player back for more: tutorials seen and enemy intros turned off.
			SaveSharedState shared = SaveManager.Save.SharedState;
			shared.TutorialSeen = Enumerable.Repeat(true, shared.TutorialSeen.Length).ToArray();
			SaveManager.Save.Options.m_BossIntros = 0;
		}
		// Waits up to 600 frames for control without asserting; later steps fail if it never came.
		for (int frame = 0; frame < 600 && PlayerControls.Instance.State != PlayerControls.PlayerState.PS_incontrol; frame++)
		{
			EngineLoop.RunFrame();
		}
		return globals;
	}

	static readonly List<string> s_errors = new List<string>();

	static void OnLog(string condition, string stackTrace, LogType type)
	{
		// Errors and exceptions are collected; warnings and plain logs are not.
		if (type == LogType.Error || type == LogType.Exception)
		{
			s_errors.Add(condition + "\n" + stackTrace);
		}
	}

	[Fact]
	public void ATrapRoomsWaveIsShotAndCaughtForItsRewardsAndTheRoomClears()
	{
		GameGlobals globals = PlayJob(false);

		// Through the door: the wave spawns and shuts the room.
		Room trap = EnterTrapRoom(globals);
		Assert.True(trap.IsTrapRoom);
		Enemy[] wave = EnemyManager.Instance.GetComponentsInChildren<Enemy>();
		// Two enemies, one from each pattern of the single wave.
		Assert.Equal(2, wave.Length);
		Assert.All(trap.Doors, d => Assert.False(d.IsOpen));
		Enemy buzz = wave.Single(e => e.TypeData.type == EnemyType.Buzznessman);
		Enemy charger = wave.Single(e => e.TypeData.type == EnemyType.Charger);
		// Both enemies must settle into idle before the damage steps.
		RunUntil(() => buzz.State == Enemy.EnemyState.ES_idle && charger.State == Enemy.EnemyState.ES_idle);

		// A health bomb takes a share of the health left each time, down to its floor.
		EnemyManager.Instance.DoPercentageDamage(0.3f, 0.2f, false);
		EnemyManager.Instance.DoPercentageDamage(0.3f, 0.2f, false);
		// Each bomb takes 30% of the health left: 20 becomes 14 and then 9.8, which is 0.49 of the
		// start and above the 0.2 floor. The check is to 3 decimal places.
		Assert.Equal(buzz.StartHealth * 0.49f, buzz.Health, 3);

		// Shot until dazed, the Charger blows up when its daze ends: its cash, no XP.
		Hold("FirePrimary", charger, () => charger.State == Enemy.EnemyState.ES_dazed);
		// The Charger's object is gone once its 3-second daze ends and it explodes.
		RunUntil(() => !charger);
		SaveSharedState shared = SaveManager.Save.SharedState;
		Assert.Equal(0, shared.CurrentXP);
		Assert.Equal(1, StatManager.Instance.GetEnemyKilled("ENEMY_CHARGER"));
		// The room stays shut while the Buzznessman remains.
		Assert.False(trap.IsCleared);

		// Shot until dazed and caught in the vacuum, the Buzznessman gives its cash and XP.
		Hold("FirePrimary", buzz, () => buzz.State == Enemy.EnemyState.ES_dazed);
		Collider2D nozzle = PlayerControls.Instance.Vacuum.GetComponent<Collider2D>();
		Hold("FireSecondary", buzz, () =>
		{
			// The dazed enemy is delivered to the vacuum's collider once within 20 units of it.
			if (buzz && Vector2.Distance(buzz.transform.position, nozzle.transform.position) < 20f)
			{
				Touch(nozzle, buzz.GetComponent<Collider2D>());
			}
			return !buzz;
		});
		// 30 XP, the Buzznessman's fixed xpReward.
		Assert.Equal(30, shared.CurrentXP);
		Assert.Equal(1, StatManager.Instance.GetEnemyKilled("ENEMY_BUZZNESSMAN"));

		// The last of the only wave: the room is cleared and opens, and the cash lands on the score.
		Assert.True(trap.IsCleared);
		Assert.All(trap.Doors, d => Assert.True(d.IsOpen));
		Assert.Equal(1, StatManager.Instance.GetRoomsCompleted());
		// After 120 frames the two 50 rewards have landed, for a score of 100.
		EngineLoop.Run(120);
		Assert.Equal(100, globals.CurrentScore);
		List<CaptureRecord> captures = globals.Captures.CreateLog();
		Assert.Equal(new[] { EnemyType.Buzznessman, EnemyType.Charger }, captures.Select(c => c.Type));
		Assert.All(captures, c => Assert.Equal(50, c.Money));
		Assert.True(s_errors.Count == 0, string.Join("\n", s_errors.Distinct()));
	}

	// Into the first trap room, as a new player would walk in.
	static Room EnterTrapRoom(GameGlobals globals)
	{
		Room start = globals.CurrentRoom;
		// Every room but the start is a trap, so the start's first door leads into one.
		return WalkTo(globals, start.Doors[0].InDirection.StepBack(start.RoomIndex));
	}

	[Fact]
	public void AnIntroAndATutorialShowOnceOneAtATimeAndAreRememberedInTheSave()
	{
		GameGlobals globals = PlayJob(true);
		EnterTrapRoom(globals);
		Player input = ReInput.players.GetPlayer(0);
		SaveSharedState shared = SaveManager.Save.SharedState;

		// The Buzznessman's intro stops play, and no tutorial opens over it.
		RunUntil(() => EnemyIntro.Instance.IntroShowing);
		// While the intro shows, the game state is GS_EnemyIntro and a tutorial request is
		// refused.
		Assert.Equal(GameGlobals.GameState.GS_EnemyIntro, globals.CurrentState);
		Assert.False(TutorialOverlay.Instance.DisplayTutorial(TutorialOverlay.Tutorial.TU_items, Vector2.zero, TutorialOverlay.HighlightSize.Large));
		EngineLoop.Run(40);
		// Submit is held for a single frame and then released.
		input.SetButton("UISubmit", true);
		EngineLoop.RunFrame();
		input.SetButton("UISubmit", false);
		RunUntil(() => globals.IsPlaying());
		Assert.False(EnemyIntro.Instance.IntroShowing);
		Assert.Contains("Buzznessman", shared.EnemyIntroSeen);

		// Then, after a pause, the shooting tutorial; no intro opens over it.
		RunUntil(() => TutorialOverlay.Instance.CurrentTutorial == TutorialOverlay.Tutorial.TU_shoot);
		Assert.Equal(GameGlobals.GameState.GS_Tutorial, globals.CurrentState);
		// While the tutorial shows, another request is refused just as during the intro.
		Assert.False(TutorialOverlay.Instance.DisplayTutorial(TutorialOverlay.Tutorial.TU_items, Vector2.zero, TutorialOverlay.HighlightSize.Large));
		EngineLoop.Run(120);
		input.SetButton("UISubmit", true);
		EngineLoop.RunFrame();
		input.SetButton("UISubmit", false);
		RunUntil(() => globals.IsPlaying());
		Assert.Equal(TutorialOverlay.Tutorial.TU_none, TutorialOverlay.Instance.CurrentTutorial);

		// Neither shows again, and the save keeps both.
		EngineLoop.Run(300);
		Assert.True(globals.IsPlaying());
		// The save is requested, written during one frame and read back, so the checks below see
		// the reloaded data.
		SaveManager.RequestSave();
		EngineLoop.RunFrame();
		SaveManager.Load();
		Assert.True(SaveManager.Save.SharedState.TutorialSeen[(int)TutorialOverlay.Tutorial.TU_shoot]);
		Assert.Contains("Buzznessman", SaveManager.Save.SharedState.EnemyIntroSeen);
		Assert.True(s_errors.Count == 0, string.Join("\n", s_errors.Distinct()));
	}

	// Through the door of the current room that leads to the given one.
	static Room WalkTo(GameGlobals globals, IntVector2 to)
	{
		Room from = globals.CurrentRoom;
		// Single throws unless exactly one door of the current room leads to the target cell.
		Door door = from.Doors.Single(d => d.InDirection.StepBack(from.RoomIndex).Equals(to));
		Room next = globals.Building.CurrentFloor.GetRoom(to);
		// The door's collider is delivered to the player's "hitbox" child.
		Touch(PlayerControls.Instance.transform.Find("hitbox"), door.GetComponent<Collider2D>());
		// The walk counts as done once the current room is the target and the player has control
		// again.
		RunUntil(() => globals.CurrentRoom == next && PlayerControls.Instance.State == PlayerControls.PlayerState.PS_incontrol);
		return next;
	}

	static Pickup LyingPickup()
	{
		// Exactly one pickup must be lying outside the inventory.
		return PickupManager.Instance.GetComponentsInChildren<Pickup>().Single(p => !p.IsInInventory);
	}

	[Fact]
	public void RoomPickupsAreTouchedIntoTheInventoryOrUsedAndUsesCountInTheStats()
	{
		GameGlobals globals = PlayJob(false, true);
		Player input = ReInput.players.GetPlayer(0);
		Transform hitbox = PlayerControls.Instance.transform.Find("hitbox");

		// The first room's coffee lies at its spawn; touched, it goes into the inventory.
		Room room = WalkTo(globals, new IntVector2(3, 1));
		Pickup coffee = LyingPickup();
		Assert.Equal(PickupID.Coffee, coffee.ID);
		// The pickup lies at the room's origin plus its selected pickup spawn.
		Assert.Equal(room.Origin() + room.SelectedPickupSpawn.position, (Vector2)coffee.transform.position);
		Touch(hitbox, coffee.GetComponent<Collider2D>());
		Assert.Same(coffee, PlayerControls.Instance.Inventory.GetSlot(0));
		Assert.True(room.SelectedPickupSpawn.collected);
		Assert.Equal(1, StatManager.Instance.GetItemCollected(PickupID.Coffee));

		// Used, it speeds the player up for its time, and the use counts.
		input.SetButton("UseItem1", true);
		EngineLoop.RunFrame();
		input.SetButton("UseItem1", false);
		EngineLoop.RunFrame();
		Assert.Null(PlayerControls.Instance.Inventory.GetSlot(0));
		Assert.Equal(1.5f, PlayerControls.Instance.CoffeeMultiplier);
		Assert.Equal(1, StatManager.Instance.GetItemUsed(PickupID.Coffee));
		EngineLoop.Run(250);
		// After 250 frames the coffee effect has ended and the multiplier is back to 0.
		Assert.Equal(0f, PlayerControls.Instance.CoffeeMultiplier);

		// The next room's piggy bank is used at a touch: cash in hand, and it is gone.
		room = WalkTo(globals, new IntVector2(3, 2));
		Pickup piggy = LyingPickup();
		Touch(hitbox, piggy.GetComponent<Collider2D>());
		// One frame passes before the checks, so the piggy bank's destruction has happened;
		// Unity's == null is true for a destroyed object.
		EngineLoop.RunFrame();
		Assert.True(piggy == null);
		// 25, the cash pickup's CashReward.
		Assert.Equal(25, globals.CashInHand);
		Assert.True(room.SelectedPickupSpawn.collected);
		Assert.Null(PlayerControls.Instance.Inventory.GetSlot(0));

		// An enemy shot costs a life; the food the game pops in, touched and used, gives it back,
		// and the use counts.
		PlayerControls player = PlayerControls.Instance;
		int lives = player.Lives;
		Touch(hitbox, PlayTests.EnemyShot());
		EngineLoop.RunFrame();
		Assert.Equal(PlayerControls.PlayerState.PS_damaged, player.State);
		RunUntil(() => player.State == PlayerControls.PlayerState.PS_incontrol);
		Assert.Equal(lives - 1, player.Lives);
		Pickup burger = PickupManager.Instance.SpawnPickup(PickupManager.Instance.GetRandomFood(), player.transform.position, true);
		// Of the three pickups placed, the random food must be the Burger.
		Assert.Equal(PickupID.Burger, burger.ID);
		// One frame passes between spawning the burger and touching it.
		EngineLoop.RunFrame();
		Touch(hitbox, burger.GetComponent<Collider2D>());
		Assert.Same(burger, player.Inventory.GetSlot(0));
		input.SetButton("UseItem1", true);
		EngineLoop.RunFrame();
		input.SetButton("UseItem1", false);
		EngineLoop.RunFrame();
		Assert.Equal(lives, player.Lives);
		Assert.Null(player.Inventory.GetSlot(0));
		Assert.Equal(1, StatManager.Instance.GetItemUsed(PickupID.Burger));
		Assert.True(s_errors.Count == 0, string.Join("\n", s_errors.Distinct()));
	}

	// The second player's ghost as the scene holds it, with blank placeholders for its art, in place
	// of the sleeping one.
	static PlayerGhostControls PlaceGhost()
	{
		UnityEngine.Object.DestroyImmediate(PlayerGhostControls.Instance.gameObject);
		// Built inactive so nothing starts until every field is set and it is activated at the
		// end.
		GameObject ghostObject = Inactive("PlayerGhost");
		ghostObject.AddComponent<Rigidbody2D>();
		ghostObject.AddComponent<CircleCollider2D>();
		RunTests.Place<Transform>("centreBody", ghostObject.transform);
		RunTests.Place<SpriteRenderer>("shadow", ghostObject.transform);
		RunTests.Place<SFLight>("GeneralPlayerLight", ghostObject.transform);
		RunTests.Place<Light>("light", ghostObject.transform);
		RunTests.Place<Suckable>("suckable", ghostObject.transform);
		RunTests.Place<CircleCollider2D>("hitbox", ghostObject.transform).gameObject.AddComponent<PlayerHitbox>();
		PlayerAnimationController spine = RunTests.Place<PlayerAnimationController>("spine", ghostObject.transform);
		spine.gameObject.AddComponent<Spine.Unity.SkeletonAnimation>();
		spine.myMeshRenderer = spine.gameObject.AddComponent<MeshRenderer>();
		spine.gunAngleOverride = spine.headAngleOverride = new Transform[4];
		spine.bigHeadBones = new Transform[0];
		PlayerGhostControls ghost = ghostObject.AddComponent<PlayerGhostControls>();
		// Index 1 is the Rewired player the ghost test drives.
		ghost.m_playerIndex = 1;
		ghost.m_isAGhost = true;
		ghost.m_moveSpeed = 4f;
		ghost.m_spawnHoldButtonTime = ghost.m_despawnHoldButtonTime = 1f;
		ghost.m_boundaryMax = ghost.m_cameraBoundaryMax = Vector2.one;
		ghost.m_fireLocation = new[] { ghostObject.transform, ghostObject.transform, ghostObject.transform, ghostObject.transform };
		ghost.m_dazedStars = RunTests.Place<DazedStars>("stars", ghostObject.transform);
		// The ghost's capture effect reuses the vacuum's kill reward prefab.
		ghost.m_capturePrefab = PlayerControls.Instance.Vacuum.killRewardPrefab;
		ghost.m_escapeEffectPrefab = Prefab<Transform>("Escape").gameObject;
		PlayerTwoHUD hud = RunTests.Place<PlayerTwoHUD>("PlayerTwoHUD");
		hud.m_icon = RunTests.Place<RectTransform>("Icon", hud.transform);
		hud.m_fill = RunTests.Place<RectTransform>("Fill", hud.transform);
		hud.m_barCanvas = hud.gameObject.AddComponent<CanvasGroup>();
		ghost.m_HUD = hud;
		ghostObject.SetActive(true);
		return ghost;
	}

	[Fact]
	public void TheSecondPlayerHoldsToComeAndGoAndMashesFreeOfTheVacuum()
	{
		GameGlobals globals = PlayJob(false);
		PlayerGhostControls ghost = PlaceGhost();
		ReInput.ConnectJoystick("Pad one");
		Joystick second = ReInput.ConnectJoystick("Pad two");
		Player input = ReInput.players.GetPlayer(1);

		// Holding submit on the second pad brings the ghost in beside the player.
		input.SetButton("UISubmit", true, second);
		// 30 frames of holding are not enough; the ghost must still be absent.
		EngineLoop.Run(30);
		Assert.Equal(PlayerGhostControls.PlayerGhostState.PS_none, ghost.State);
		RunUntil(() => ghost.State == PlayerGhostControls.PlayerGhostState.PS_incontrol);
		input.SetButton("UISubmit", false, second);
		Assert.True(ghost.ShouldExist);
		// The ghost arrives within 80 units of the player.
		Assert.InRange(Vector2.Distance(ghost.transform.position, PlayerControls.Instance.transform.position), 0f, 80f);

		// Caught in the player's vacuum, it is trapped until its player mashes submit.
		Hold("FireSecondary", ghost, () => ghost.State == PlayerGhostControls.PlayerGhostState.PS_trapped);
		// Catching the ghost counts one capture.
		Assert.Equal(1, StatManager.Instance.GetBerylCaptures());
		// Ten a tap to reach eighty, less what drains away between taps.
		int taps = 0;
		// The cap of 20 taps lets the loop end even if the ghost never breaks free, so the count
		// check fails rather than hangs.
		while (ghost.State == PlayerGhostControls.PlayerGhostState.PS_trapped && taps < 20)
		{
			input.SetButton("UISubmit", true, second);
			EngineLoop.RunFrame();
			input.SetButton("UISubmit", false, second);
			EngineLoop.RunFrame();
			taps++;
		}
		// Exactly nine taps free it; eight would reach 80 only if nothing drained between taps.
		Assert.Equal(9, taps);
		Assert.Equal(PlayerGhostControls.PlayerGhostState.PS_incontrol, ghost.State);

		// Holding cancel sends it away.
		input.SetButton("UICancel", true, second);
		RunUntil(() => ghost.State == PlayerGhostControls.PlayerGhostState.PS_none);
		input.SetButton("UICancel", false, second);
		Assert.False(ghost.ShouldExist);
		Assert.True(s_errors.Count == 0, string.Join("\n", s_errors.Distinct()));
	}
}
