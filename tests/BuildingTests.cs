/*
 * Tests of building generation, run without a real scene. Build resets the engine loop, points
 * saves at a new folder, places the managers that generation calls and registers a small office
 * environment whose only room layout is Layout. It then gives the job one floor definition per
 * hostage count and ticks the generator once per frame until its private step reaches 7, failing
 * if any exception was logged along the way. The facts compare Describe strings across builds to
 * check that a seed gives the same building. They also read floors through FloorOf and Rooms to
 * check doors, the tutorial floor, hostages and tile positions.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Xunit;

public class BuildingTests
{
	// North row first: 8 enemy spawn, 6 obstacle, 4 hostage spawn, 3 pickup spawn, 2 hole.
	internal static readonly string[] Layout =
	{
		"800000000008",
		"000000000000",
		"000600000000",
		"000000400000",
		"020000000030",
		"800000000008",
	};

	// The managers of the gameplay scene that generating a building calls.
	internal static EnemyManager PlaceBuildingManagers()
	{
		EnemyManager enemies = new GameObject("EnemyManager").AddComponent<EnemyManager>();
		// The private typeData field is set through reflection to an empty array, so the manager
		// starts with no enemy types.
		typeof(EnemyManager).GetField("typeData", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(enemies, new EnemyTypeData[0]);
		new GameObject("PickupManager").AddComponent<PickupManager>();
		new GameObject("HostageManager").AddComponent<HostageManager>();
		LightingController lighting = new GameObject("LightingController").AddComponent<LightingController>();
		lighting.gameObject.AddComponent<SpriteRenderer>();
		lighting.PlayerLight = lighting.gameObject.AddComponent<SFLight>();
		new GameObject("HeavyVignette").AddComponent<SpriteRenderer>().transform.SetParent(lighting.transform);
		new GameObject("VignetteFlasher").AddComponent<VignetteFlasher>();
		// Build discards this return value.
		return enemies;
	}

	// Hands in the office environment prefab (an engine asset) as blank stand-ins for its art. The
	// prefabs sit under the inactive holder returned, so only their copies come alive.
	internal static GameObject HandInOfficeEnvironment(bool tutorial)
	{
		GameObject assets = new GameObject("Assets");
		assets.SetActive(false);
		// Every piece goes under the inactive holder unless a parent is given, so nothing made
		// here runs until it is copied.
		GameObject Make(string name, GameObject parent = null)
		{
			GameObject made = new GameObject(name);
			made.transform.SetParent((parent ?? assets).transform);
			return made;
		}

		GameObject walls = Make("Walls");
		walls.AddComponent<RoomWalls>();
		Make("GradientOverlay", walls).AddComponent<SpriteRenderer>();
		PaletteDef palette = Make("Palette").AddComponent<PaletteDef>();
		palette.FloorHighlight = new Color[4];

		GameObject door = Make("Door");
		door.AddComponent<BoxCollider2D>();
		door.AddComponent<MeshRenderer>();
		// The Door's animation field is given the SkeletonAnimation added to the same object.
		door.AddComponent<Door>()._SkeletonAnimation = door.AddComponent<Spine.Unity.SkeletonAnimation>();
		GameObject elevator = Make("Elevator");
		elevator.AddComponent<BoxCollider2D>();
		elevator.AddComponent<Elevator>();
		Make("blocker", door).AddComponent<BoxCollider2D>();
		Make("background", door);
		foreach (string part in new[] { "blocker", "background", "Doors", "OuterParts" })
		{
			Make(part, elevator);
		}

		RoomPrefab roomPrefab = Make("RoomPrefab").AddComponent<RoomPrefab>();
		Transform spot = Make("Spot", roomPrefab.gameObject).transform;
		// The wall prefab is referred to by the string "Walls", the name given to the walls object
		// above.
		roomPrefab.WallPrefab = "Walls";
		roomPrefab.BoundsMin = new Vector2(-360, -180);
		roomPrefab.BoundsMax = new Vector2(360, 180);
		// Props and RandomEnemySpawns share one empty array.
		roomPrefab.Props = roomPrefab.RandomEnemySpawns = new Transform[0];
		// The single Spot transform serves as every enemy, pickup and hostage spawn.
		roomPrefab.EnemySpawns = roomPrefab.PickupSpawns = roomPrefab.HostageSpawns = new[] { spot };

		RoomData data = Make("OfficeRooms").AddComponent<RoomData>();
		data.Layouts = new[] { new RoomLayout { Rows = Layout } };
		// Only the tutorial gets room prefabs: five references to the same one. Other jobs build
		// rooms from Layouts, and the tile test checks that such a room's RoomPrefab is null.
		data.Prefabs = tutorial ? Enumerable.Repeat(roomPrefab, 5).ToArray() : new RoomPrefab[0];
		data.RoomPalettes = new[] { palette };
		data.RoomWallPrefabs = new[] { walls };
		data.PropPrefabs = new[] { Make("Prop") };
		data.DoorTypePrefabs = new[] { door, elevator };
		// Both edge detail arrays share one empty array.
		data.EdgeDetailSize1Prefabs = data.EdgeDetailSize2Prefabs = new GameObject[0];
		data.WallScuffs = new Sprite[0];
		data.WaveDefinitions = new EnemyWaveDef[0];

		EnvironmentManager environment = Make("OfficeEnvironment").AddComponent<EnvironmentManager>();
		// The object is registered under "OfficeEnvironment" before its fields are filled. Later
		// loads of that name return this same object, which is how EnemyTests reaches its
		// RoomData.
		Resources.AddAsset("OfficeEnvironment", environment.gameObject);
		environment.HostagePrefabs = new[] { Make("Hostage") };
		environment.AudioGroupPrefabs = new GameObject[0];
		ParallaxHolder parallax = Make("ParallaxHolder").AddComponent<ParallaxHolder>();
		// All three layer arrays share one empty array.
		parallax.RandomisedLayers = parallax.PermanantLayers = parallax.PickOneLayers = new ParallaxLayer[0];
		environment.ParallaxHolder = parallax.gameObject;
		// Two variations, as the tutorial puts some rooms in the second.
		EnvironmentVariationData variation = new EnvironmentVariationData { Data = data };
		// Both variation slots hold the same object, so every room of either variation draws from
		// the one RoomData.
		environment.FloorVariations = new[] { new FloorVariationData { Variations = new[] { variation, variation } } };
		return assets;
	}

	// Places the managers of the gameplay scene and hands in the environment prefab (an engine
	// asset) as blank stand-ins for the art, then runs the generator a tick a frame up to step 7,
	// which starts play.
	static Building Build(uint seed, JobType type, bool tutorial, params int[] hostagesPerFloor)
	{
		// Fixes each floor at exactly 8 rooms. Each hostage count adds one floor: Build(1234,
		// Exterminate, false, 0, 0) makes two floors without hostages, and Build(1, Rescue, true,
		// 1) makes one floor asking for one hostage.
		return Build(seed, type, tutorial, 8, 8, hostagesPerFloor);
	}

	static Building Build(uint seed, JobType type, bool tutorial, int minRooms, int maxRooms, int[] hostagesPerFloor)
	{
		// Build resets the engine loop itself, so a test can build several times in a row and
		// compare the results.
		EngineLoop.Reset();
		// Each build gets a fresh data folder, named by a new GUID under the temp path, for the
		// save that follows.
		System.Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), System.Guid.NewGuid().ToString()));
		SaveManager.CreateSaveManager();
		BonusState.CreateBonusState();
		SaveManager.CreateNewSaveGame();
		PlaceBuildingManagers();
		HandInOfficeEnvironment(tutorial);

		JobDifficultyDef difficulty = new GameObject("Difficulty").AddComponent<JobDifficultyDef>();
		difficulty.Type = type;
		difficulty.Tutorial = tutorial;
		// This one linear 0-to-1 curve serves as every distribution below.
		AnimationCurve curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		// Min and Max are both the floor's hostage count, so the count is fixed. Every door has an
		// extra chance of 1 in the tutorial and 0.25 otherwise. Up to 50 trap rooms get 1 to 3
		// waves each, and the tutorial asks for 2 items.
		difficulty.Floors = hostagesPerFloor.Select(hostages => new FloorDifficultyDef
		{
			RoomNumbers = new FloorRoomNumbersDef { Min = minRooms, Max = maxRooms, Distribution = curve, ExtraDoorChance = tutorial ? 1f : 0.25f },
			TrapRooms = new FloorTrapRoomsDef { Max = 50, Distribution = curve, MinWaves = 1, MaxWaves = 3, WaveDistribution = curve, MinDistanceFromEntrance = 1 },
			Hostages = new FloorHostagesDef { Min = hostages, Max = hostages, Distribution = curve },
			Items = new FloorItemsDef { Min = tutorial ? 2 : 0, Max = tutorial ? 2 : 0 },
		}).ToArray();

		JobParams job = new JobParams(seed, JobEnvironment.Office, difficulty, "Test job", false, false, false);
		// The scene's controller is there (the managers ask it whether play is on), but it is the
		// test, not its Start, that drives the generator.
		GameGlobals globals = new GameObject("GameGlobals").AddComponent<GameGlobals>();
		globals.enabled = false;
		BuildingGenerator generator = new BuildingGenerator(globals.gameObject, job);
		// _step is private, so it is read through reflection; play starts when it reaches 7.
		FieldInfo step = typeof(BuildingGenerator).GetField("_step", BindingFlags.NonPublic | BindingFlags.Instance);
		var exceptions = new List<string>();
		// Only LogType.Exception entries are collected; errors and warnings pass.
		Application.LogCallback collect = (condition, trace, type) => { if (type == LogType.Exception) exceptions.Add(condition + "\n" + trace); };
		Application.logMessageReceived += collect;
		// Each pass gives the generator one Tick and then runs one engine frame.
		while ((int)step.GetValue(generator) < 7)
		{
			generator.Tick();
			EngineLoop.RunFrame();
		}
		// The handler is removed before the assert, so a failing build leaves no listener behind
		// for the next one.
		Application.logMessageReceived -= collect;
		// Distinct shows a repeated exception only once in the failure message.
		Assert.True(exceptions.Count == 0, string.Join("\n---\n", exceptions.Distinct()));
		return generator.Building;
	}

	static Floor FloorOf(Building building, int index)
	{
		// FloorObjects holds one object per floor, and its Floor component is returned.
		return building.FloorObjects[index].GetComponent<Floor>();
	}

	static List<Room> Rooms(Floor floor)
	{
		// Scans a 5 by 5 grid row by row, with x = i % 5 and y = i / 5; for example i = 7 gives
		// (2,1). Empty cells are dropped, so rooms come in y-then-x order, which the tutorial's
		// expected lists follow.
		return Enumerable.Range(0, 25).Select(i => floor.GetRoom(i % 5, i / 5)).Where(room => room != null).ToList();
	}

	// The room a door leads to, as "x,y".
	static string Next(Room room, Door door)
	{
		// StepBack applied to the room's index in the door's InDirection gives the neighbouring
		// cell. The door-symmetry check uses the same step.
		IntVector2 next = door.InDirection.StepBack(room.RoomIndex);
		return next.x + "," + next.y;
	}

	// Each room with where its doors lead, its exit and what the generator drew for it.
	static string Describe(Building building)
	{
		// The result is a fingerprint such as "start 2,4 | 2,3: 2,2 2,4 v0 o0 d1". Two builds
		// match only if every room's doors, exit, variation, overlay, distance, hostage, pickup
		// and trap waves match.
		StringBuilder text = new StringBuilder("start " + building.StartingRoom.x + "," + building.StartingRoom.y);
		for (int f = 0; f < building.FloorObjects.Count; f++)
		{
			foreach (Room room in Rooms(FloorOf(building, f)))
			{
				text.Append(" | " + room.RoomIndex.x + "," + room.RoomIndex.y + ": " + string.Join(" ", room.Doors.Select(door => Next(room, door))));
				text.Append((room.Elevators.Count > 0 ? " exit" : "") + " v" + room.VariationIndex + " o" + room.OverlayIndex + " d" + room.DistanceToEntrance);
				text.Append((room.WantHostage ? " hostage" : "") + (room.WantPickup ? " pickup" : "") + (room.IsTrapRoom ? " trap" + room.TrapWaves : ""));
			}
		}
		return text.ToString();
	}

	[Fact]
	public void TheJobSeedGivesTheSameBuildingWithEveryDoorMatchedByOneFacingBack()
	{
		EngineLoop.Reset();
		// Uses the params overload, so the two zeros make two floors of 8 rooms without hostages.
		Building building = Build(1234, JobType.Exterminate, false, 0, 0);
		string plan = Describe(building);
		for (int f = 0; f < 2; f++)
		{
			Floor floor = FloorOf(building, f);
			Assert.Equal(8, Rooms(floor).Count);
			Room start = floor.GetRoom(building.StartingRoom);
			Assert.True(start.IsStartRoom);
			// The start room has exactly one elevator, facing south, and no door leads south.
			Assert.Equal(Direction.South, Assert.Single(start.Elevators).InDirection);
			Assert.Null(start.FindDoorInDirection(Direction.South));
			foreach (Room room in Rooms(floor))
			{
				// With 8 rooms a floor, no room can be more than 7 steps from the entrance.
				Assert.InRange(room.DistanceToEntrance, 0, 7);
				foreach (Door door in room.Doors)
				{
					IntVector2 next = door.InDirection.StepBack(room.RoomIndex);
					Assert.True(Floor.IsValidPosition(next));
					// Every door must land on a valid cell whose room has a door facing back the
					// opposite way.
					Assert.NotNull(floor.GetRoom(next).FindDoorInDirection(door.InDirection.Opposite()));
				}
			}
		}

		Assert.Equal(plan, Describe(Build(1234, JobType.Exterminate, false, 0, 0)));
		// A different seed must change at least something in the plan.
		Assert.NotEqual(plan, Describe(Build(99, JobType.Exterminate, false, 0, 0)));

		// A floor's room count is drawn between its Min and Max.
		Building spread = Build(1234, JobType.Exterminate, false, 2, 12, new[] { 0, 0 });
		Assert.All(new[] { 0, 1 }, f => Assert.InRange(Rooms(FloorOf(spread, f)).Count, 2, 12));
	}

	[Fact]
	public void TheTutorialIsTheSameFixedFloorWhateverTheJobSeed()
	{
		EngineLoop.Reset();
		Building tutorial = Build(1, JobType.Rescue, true, 1);
		string plan = Describe(tutorial);
		// The tutorial always starts at (2,4), whatever the seed.
		Assert.Equal(new IntVector2(2, 4), tutorial.StartingRoom);
		Floor floor = FloorOf(tutorial, 0);
		Assert.Equal(7, floor.RoomsTotal);
		// Doors are sorted per room, so only the links are compared, not their order.
		string[] links = Rooms(floor).Select(room => room.RoomIndex.x + "," + room.RoomIndex.y + ":" + string.Join(" ", room.Doors.Select(door => Next(room, door)).OrderBy(p => p))).ToArray();
		Assert.Equal(new[] { "1,0:1,1", "1,1:1,0 2,1", "2,1:1,1 2,2 3,1", "3,1:2,1", "2,2:2,1 2,3", "2,3:2,2 2,4", "2,4:2,3" }, links);
		Assert.True(floor.GetRoom(2, 2).WantHostage && floor.GetRoom(1, 0).WantPickup && floor.GetRoom(3, 1).WantPickup);
		// In Rooms order, the cells (1,0), (3,1) and (2,2) are in the second variation: the two
		// pickup rooms and the hostage room.
		Assert.Equal(new[] { 1, 0, 0, 1, 1, 0, 0 }, Rooms(floor).Select(room => room.VariationIndex));

		// A very different seed still gives the identical plan.
		Assert.Equal(plan, Describe(Build(987654, JobType.Rescue, true, 1)));
	}

	[Fact]
	public void RescueFloorsCountTheirHostagesAndOtherJobsHaveNone()
	{
		EngineLoop.Reset();
		// Hostage counts 2 and 0 make two floors.
		Building building = Build(1234, JobType.Rescue, false, 2, 0);
		HostageManager hostages = HostageManager.Instance;

		// The second floor asks for none, but a rescue floor always gets one.
		for (int f = 0; f < 2; f++)
		{
			Floor floor = FloorOf(building, f);
			List<Room> rooms = Rooms(floor);
			List<Room> held = rooms.Where(room => room.WantHostage).ToList();
			// For f = 0 the count is 2; for f = 1 it is 1, even though the floor asked for 0.
			Assert.Equal(2 - f, floor.HostageTotal);
			Assert.Equal(floor.HostageTotal, held.Count);
			int deepest = rooms.Max(room => room.DistanceToEntrance);
			// At least one hostage room sits at the floor's greatest distance from the entrance.
			Assert.Contains(held, room => room.DistanceToEntrance == deepest);
			foreach (Room room in held)
			{
				Assert.True(room.IsTrapRoom);
				Assert.True(room.DistanceToEntrance >= 2);
				// Tile (6,2) reads Layout[3][6], which is '4', the hostage spawn.
				Assert.Equal(room.RoomGround.GetPosition(6, 2), room.SelectedHostageSpawn.position);
			}

			hostages.OnBeginFloor(floor);
			Assert.Equal(2 - f, hostages.TotalOnFloor);
			Assert.False(hostages.AllRescued);
			// A rescue reported from a room without a hostage returns false and counts nothing.
			Assert.False(hostages.OnHostageRescued(rooms.First(room => !room.WantHostage)));
			Assert.Equal(0, hostages.RescuedOnFloor);
		}

		building = Build(1234, JobType.Exterminate, false, 2, 0);
		Floor first = FloorOf(building, 0);
		Assert.Equal(0, first.HostageTotal);
		Assert.DoesNotContain(Rooms(first), room => room.WantHostage);
		HostageManager.Instance.OnBeginFloor(first);
		// With zero hostages on the floor, AllRescued holds at once.
		Assert.True(HostageManager.Instance.AllRescued);
	}

	[Fact]
	public void ARoomsTilesAndPositionsFollowItsLayout()
	{
		EngineLoop.Reset();
		Building building = Build(1234, JobType.Exterminate, false, 0);
		Room room = FloorOf(building, 0).GetRoom(building.StartingRoom);
		RoomGround ground = room.RoomGround;
		Assert.Null(room.RoomPrefab);
		// Tiles are 60 units apart: the 12 columns run from -330 to 330 and the 6 rows from -150
		// to 150, each centre 30 in from the edge of a 720 by 360 area.
		Assert.Equal(new Vector2(-330, -150), ground.GetPosition(0, 0));
		Assert.Equal(new Vector2(330, 150), ground.GetPosition(11, 5));
		for (int tile = 0; tile < 72; tile++)
		{
			// For tile 30, x = 6 and y = 2, which reads Layout[3][6] = '4', so that tile must not
			// be blank.
			char layout = Layout[5 - tile / 12][tile % 12];
			// Only empty '0' tiles and enemy-spawn '8' tiles count as blank.
			Assert.True((layout == '0' || layout == '8') == ground.IsTileBlank(tile % 12, tile / 12), "tile " + tile);
		}
		// Coordinates outside the 12 by 6 grid are reported as not blank.
		Assert.False(ground.IsTileBlank(-1, 0) || ground.IsTileBlank(12, 0) || ground.IsTileBlank(0, 6));

		// Tile (3,3) is Layout[2][3], the '6' obstacle, and the prop copy named "Prop(Clone)" must
		// sit exactly at its position.
		Assert.Equal((Vector3)ground.GetPosition(3, 3), room.RootTransform().Find("Prop(Clone)").position);
	}
}
