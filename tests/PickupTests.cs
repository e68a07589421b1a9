/*
 * Tests pickup choice and spawning, the pickup boost timer, breakable scenery, swarm sizing and
 * the vacuum cone by building bare scenes from GameObjects and stepping frames with EngineLoop.
 * Each test calls EngineLoop.Reset before it builds anything. PlaceScene gives a PickupManager the
 * globals and bonus state it reads, and Data builds the pickup prefabs it spawns from. Picks draws
 * a fixed run of choices from a seeded MersenneTwister, so two runs can be compared index by
 * index.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PickupTests
{
	// The gameplay scene's controller, held before its Start (which builds the job's building) so
	// only its play state is in the scene; that state starts as playing.
	static PickupManager PlaceScene(params PickupData[] pickups)
	{
		new GameObject("GameGlobals").AddComponent<GameGlobals>().enabled = false;
		// BonusState is created here because the luck test later writes to
		// BonusState.Instance.m_Data.
		BonusState.CreateBonusState();
		PickupManager manager = new GameObject("PickupManager").AddComponent<PickupManager>();
		manager._pickups = pickups;
		return manager;
	}

	// A pickup prefab as the asset holds it: inactive, with its sprite child.
	static PickupData Data(PickupID id, PickupRarity rarity, int reclaim = 0)
	{
		GameObject prefab = new GameObject(id.ToString());
		// The prefab stays inactive; the spawn test checks that the prefab is still inactive after
		// a copy of it is spawned active.
		prefab.SetActive(false);
		prefab.AddComponent<Pickup>().GenerateSubObjects = false;
		new GameObject("Sprite").transform.SetParent(prefab.transform);
		// ReclaimValue defaults to 0. The lookup test passes 25 and 80 and expects a spawned
		// pickup's RecoveryValue to match.
		return new PickupData { ID = id, Prefab = prefab, Rarity = rarity, ReclaimValue = reclaim };
	}

	static PickupID[] Picks(PickupManager manager, uint seed, bool special)
	{
		// Each call builds a new generator, so the same seed replays the same draws, and any
		// difference between runs comes from the manager's state.
		var rng = new MersenneTwister(seed);
		var picks = new PickupID[300];
		for (int i = 0; i < picks.Length; i++)
		{
			picks[i] = (PickupID)manager.ChoosePickup(rng, special, 0);
		}
		return picks;
	}

	[Fact]
	public void ChoiceRepeatsForASeedLuckMakesItRarerAndAnEmptyRarityFallsDown()
	{
		EngineLoop.Reset();
		PickupManager manager = PlaceScene(Data(PickupID.Burger, PickupRarity.Common), Data(PickupID.Pizza, PickupRarity.Common),
			Data(PickupID.Cake, PickupRarity.Uncommon), Data(PickupID.IcePack, PickupRarity.Uncommon),
			Data(PickupID.EyeOfNewt, PickupRarity.Rare), Data(PickupID.HolyHandGrenade, PickupRarity.Museum));

		PickupID[] plain = Picks(manager, 7, true);
		Assert.Equal(plain, Picks(manager, 7, true));
		Assert.NotEqual(plain, Picks(manager, 8, true));
		// With special false, every one of the 300 picks is common; with special true (next line),
		// none is common.
		Assert.All(Picks(manager, 7, false), id => Assert.Equal(PickupRarity.Common, manager.GetRarityForPickup(id)));
		Assert.DoesNotContain(plain, id => manager.GetRarityForPickup(id) == PickupRarity.Common);

		// Full luck: each roll is the same, pushed up by m_luckRarityShift.
		new GameObject("Player").AddComponent<PlayerControls>();
		// Seed 7 again, so lucky[i] uses the same draw as plain[i]. Each lucky pick must be at
		// least as rare as the plain pick with the same index.
		BonusState.Instance.m_Data.PlayerLuckModifier = 100f;
		PickupID[] lucky = Picks(manager, 7, true);
		for (int i = 0; i < plain.Length; i++)
		{
			Assert.True(manager.GetRarityForPickup(lucky[i]) >= manager.GetRarityForPickup(plain[i]));
		}
		// HolyHandGrenade is the only museum pickup. Without luck it must show up 15 to 45 times
		// in 300 picks, about 5 to 15 percent. With full luck it must show up 80 to 130 times,
		// about 27 to 43 percent.
		Assert.InRange(System.Array.FindAll(plain, id => id == PickupID.HolyHandGrenade).Length, 15, 45);
		Assert.InRange(System.Array.FindAll(lucky, id => id == PickupID.HolyHandGrenade).Length, 80, 130);

		// No museum piece: rare. The rare one unique to the floor, and the uncommon one with no
		// prefab: common.
		PickupData rare = Data(PickupID.EyeOfNewt, PickupRarity.Rare);
		rare.UniquePerFloor = true;
		// Cake has no Prefab, so it counts as unavailable. The list now has no museum entry.
		manager._pickups = new[] { Data(PickupID.Burger, PickupRarity.Common), new PickupData { ID = PickupID.Cake, Rarity = PickupRarity.Uncommon }, rare };
		manager.ResetPickupsForBuilding();
		var rng = new MersenneTwister(3);
		// Museum is asked for and none exists, so the choice falls to rare and returns EyeOfNewt.
		Assert.Equal(PickupID.EyeOfNewt, manager.GetRandomPickupFromRarity(rng, PickupRarity.Museum));
		// EyeOfNewt is unique per floor and was used on the previous line, and the uncommon Cake
		// has no prefab, so the choice falls all the way to the common Burger.
		Assert.Equal(PickupID.Burger, manager.GetRandomPickupFromRarity(rng, PickupRarity.Museum));
		// Resetting for a new building makes the unique EyeOfNewt available again.
		manager.ResetPickupsForBuilding();
		Assert.Equal(PickupID.EyeOfNewt, manager.GetRandomPickupFromRarity(rng, PickupRarity.Rare));
		manager._pickups = new PickupData[0];
		// With no pickups at all, the result is NONE rather than an exception.
		Assert.Equal(PickupID.NONE, manager.GetRandomPickupFromRarity(rng, PickupRarity.Common));
	}

	[Fact]
	public void LookupsOfUnknownIdsAnswerDefaultsAndASpawnedPickupCarriesItsData()
	{
		EngineLoop.Reset();
		PickupManager manager = PlaceScene(Data(PickupID.Burger, PickupRarity.Common, 25), Data(PickupID.Cake, PickupRarity.Rare, 80),
			new PickupData { ID = PickupID.TV, Rarity = PickupRarity.Museum, ReclaimValue = 500 });

		Assert.Equal(80, manager.GetPickupReclaimValue(PickupID.Cake));
		// EyeOfNewt is not in the list, so both lookups give defaults: reclaim 0 and rarity
		// Common.
		Assert.Equal(0, manager.GetPickupReclaimValue(PickupID.EyeOfNewt));
		Assert.Equal(PickupRarity.Rare, manager.GetRarityForPickup(PickupID.Cake));
		Assert.Equal(PickupRarity.Common, manager.GetRarityForPickup(PickupID.EyeOfNewt));

		// The 2D position (30, 40) becomes the world position (30, 40, 0), and the spawned object
		// is parented under the manager.
		Pickup pickup = manager.SpawnPickup(PickupID.Cake, new Vector2(30f, 40f), false);
		Assert.Same(manager.transform, pickup.transform.parent);
		Assert.True(pickup.gameObject.activeInHierarchy);
		Assert.Equal(new Vector3(30f, 40f, 0f), pickup.transform.position);
		Assert.Equal(PickupID.Cake, pickup.ID);
		Assert.Equal(PickupRarity.Rare, pickup.Rarity);
		Assert.Equal(80, pickup.RecoveryValue);
		Assert.False(manager._pickups[1].Prefab.activeSelf);

		// Each of these gives null: the NONE id, an id not in the list, and TV, which is listed
		// but has no prefab.
		Assert.Null(manager.SpawnPickup(PickupID.NONE, Vector2.zero, false));
		Assert.Null(manager.SpawnPickup(PickupID.EyeOfNewt, Vector2.zero, false));
		Assert.Null(manager.SpawnPickup(PickupID.TV, Vector2.zero, false));

		// Popping in grows it from nothing to its prefab's size.
		Pickup popped = manager.SpawnPickup(PickupID.Burger, Vector2.zero, true);
		// A popped-in pickup starts at zero scale. After 30 frames it has reached the prefab's
		// default scale of one.
		Assert.Equal(Vector3.zero, popped.transform.localScale);
		EngineLoop.Run(30);
		Assert.Equal(Vector3.one, popped.transform.localScale);
	}

	[Fact]
	public void PickupBoostRunsDownOnlyWhilePlayingAndANewOneReplacesTheTimeLeft()
	{
		EngineLoop.Reset();
		PickupManager manager = PlaceScene();
		GameObject item = new GameObject("EffectItem");
		item.SetActive(false);
		item.AddComponent<CanvasGroup>();
		BonusEffectItemHUD itemHUD = item.AddComponent<BonusEffectItemHUD>();
		itemHUD.m_item = item.AddComponent<Image>();
		itemHUD.m_fill = item.AddComponent<Image>();
		GameObject panelObject = new GameObject("BonusEffectPanel");
		panelObject.AddComponent<RectTransform>();
		BonusEffectPanelHUD panel = panelObject.AddComponent<BonusEffectPanelHUD>();
		panel.m_effectItemPrefab = item;
		panel.m_images = new Sprite[27];
		// One frame lets the panel start before a boost asks it for a HUD item.
		EngineLoop.RunFrame();

		Assert.False(manager.BoostPickupValue);
		// The argument is in seconds. The comment below treats 30 frames as half a second.
		manager.SetPickupBoost(1f);
		Assert.True(manager.BoostPickupValue);
		Transform shown = panel.transform.Find("BoostPickupValue");
		Assert.True(shown.gameObject.activeSelf);

		EngineLoop.Run(30);
		GameGlobals.Instance.ChangeState(GameGlobals.GameState.GS_Tutorial);
		// While the game is in the tutorial state, the 120 frames do not run the boost down, so
		// half a second is still left.
		EngineLoop.Run(120);
		Assert.True(manager.BoostPickupValue);

		// Half a second was left; the new boost's full second replaces it, on the same HUD item.
		GameGlobals.Instance.ChangeState(GameGlobals.GameState.GS_Playing);
		// The new boost sets the time left to one second. If it were added to the half second
		// left, the boost would still be on at 65 frames.
		manager.SetPickupBoost(1f);
		EngineLoop.Run(45);
		Assert.True(manager.BoostPickupValue);
		// Only one HUD child exists, so the second boost reused the first one's item.
		Assert.Equal(1, panel.transform.childCount);
		EngineLoop.Run(20);
		Assert.False(manager.BoostPickupValue);
		EngineLoop.Run(40);
		// After the boost ends, the HUD item takes up to 40 more frames to hide.
		Assert.False(shown.gameObject.activeSelf);
	}

	[Fact]
	public void SceneryLosesHealthRunsItsEffectsOnEachHitAndBreaksOnceAtZero()
	{
		EngineLoop.Reset();
		GameObject audio = new GameObject("Audio");
		audio.AddComponent<AudioListener>();
		audio.AddComponent<AudioManager>();
		new GameObject("PlaylistController").AddComponent<DarkTonic.MasterAudio.PlaylistController>();
		GameObject plant = new GameObject("Plant");
		plant.SetActive(false);
		BoxCollider2D box = plant.AddComponent<BoxCollider2D>();
		BulletCollision scenery = plant.AddComponent<BulletCollision>();
		GameObject spriteObject = new GameObject("Sprite");
		spriteObject.transform.SetParent(plant.transform);
		SpriteRenderer sprite = spriteObject.AddComponent<SpriteRenderer>();
		spriteObject.AddComponent<DamageEffectChangeSpriteColour>().targetSprite = sprite;
		plant.SetActive(true);
		// Enabling the object sets m_health to StartHealth.
		Assert.Equal(scenery.StartHealth, scenery.m_health);

		// Four damage lowers health by exactly 4 and tints the sprite red through
		// DamageEffectChangeSpriteColour.
		scenery.Damage(4, Vector2.zero, Vector2.zero, false, false, 0);
		Assert.Equal(scenery.StartHealth - 4, scenery.m_health);
		Assert.Equal(Color.red, sprite.color);

		// A bouncing shot does no damage but still shows a hit.
		sprite.color = Color.white;
		scenery.Damage(0, Vector2.zero, Vector2.zero);
		Assert.Equal(scenery.StartHealth - 4, scenery.m_health);
		Assert.Equal(Color.red, sprite.color);

		// One hundred damage takes health to 0, not below it, and disables the collider. The
		// sprite then fades to zero alpha within 70 frames.
		scenery.Damage(100, Vector2.zero, Vector2.zero, true);
		Assert.Equal(0, scenery.m_health);
		Assert.False(box.enabled);
		EngineLoop.Run(70);
		Assert.Equal(0f, sprite.color.a);

		sprite.color = Color.white;
		// Once broken, a further hit changes neither the health nor the sprite colour, so the
		// break and its effects happen only once.
		scenery.Damage(3, Vector2.zero, Vector2.zero);
		Assert.Equal(0, scenery.m_health);
		Assert.Equal(Color.white, sprite.color);
	}

	[Fact]
	public void SwarmAmountScalesWithDifficultyRoundedAndNeverBelowOne()
	{
		EngineLoop.Reset();
		var swarm = new SwarmSpawnData { isASwarm = true };
		swarm.swarmAmount.minValue = 2f;
		swarm.swarmAmount.maxValue = 8f;
		// The amount rises linearly from min to max as difficulty goes from 0 to 20. At 10 it is 2
		// + (8 − 2) × 10 / 20 = 5. From 20 upward it stays at the max.
		Assert.Equal(2, swarm.ScaledSwarmAmount(0));
		Assert.Equal(5, swarm.ScaledSwarmAmount(10));
		Assert.Equal(8, swarm.ScaledSwarmAmount(20));
		Assert.Equal(8, swarm.ScaledSwarmAmount(60));

		swarm.swarmAmount.minValue = 0f;
		swarm.swarmAmount.maxValue = 0.4f;
		// A range of 0 to 0.4 would round to 0, but the amount is raised to at least 1.
		Assert.Equal(1, swarm.ScaledSwarmAmount(1));
		Assert.Equal(1, swarm.ScaledSwarmAmount(20));
	}

	static Suckable PlaceSuckable(float x, float y)
	{
		GameObject thing = new GameObject("Suckable");
		thing.transform.position = new Vector3(x, y, 0f);
		return thing.AddComponent<Suckable>();
	}

	[Fact]
	public void OnlyWhatSitsInTheFiringConeIsSuckedAndImmunityStopsIt()
	{
		EngineLoop.Reset();
		BonusState.CreateBonusState();
		GameObject vacuum = new GameObject("vacuum");
		PolygonCollider2D cone = vacuum.AddComponent<PolygonCollider2D>();
		vacuum.AddComponent<VacuumCollision>();
		// The vacuum sits at the origin with no rotation. Only (20, 100) falls inside its cone.
		// (100, 10) lies to the side, and (0, 200) lies past the cone's reach.
		Suckable inCone = PlaceSuckable(20f, 100f);
		Suckable beside = PlaceSuckable(100f, 10f);
		Suckable tooFar = PlaceSuckable(0f, 200f);
		// One frame lets VacuumCollision mark what lies inside the cone.
		EngineLoop.RunFrame();
		Assert.True(inCone.BeingSucked);
		Assert.False(beside.BeingSucked);
		Assert.False(tooFar.BeingSucked);

		// An immune suckable is dropped the next frame, even though it is still inside the cone.
		inCone.Immune = true;
		EngineLoop.RunFrame();
		Assert.False(inCone.BeingSucked);

		inCone.Immune = false;
		EngineLoop.RunFrame();
		Assert.True(inCone.BeingSucked);
		// Disabling the cone's collider stops the sucking.
		cone.enabled = false;
		EngineLoop.RunFrame();
		Assert.False(inCone.BeingSucked);

		// Turned to face down, the cone misses what was above it.
		cone.enabled = true;
		// A rotation of 180 degrees about z points the cone down, away from the suckable at (20,
		// 100).
		vacuum.transform.rotation = Quaternion.Euler(0f, 0f, 180f);
		EngineLoop.RunFrame();
		Assert.False(inCone.BeingSucked);
	}
}
