/*
 * Builds and runs one floor of a building as a 5 by 5 grid of rooms held in a flat array. Generate
 * comes first: it grows a connected layout by a random walk from the starting room, adds extra
 * doors between neighbouring rooms, generates each room and computes each room's door-step
 * distance to the entrance. AddHostages, AddTraps and AddPickups read those distances, and
 * AddTraps also reads each room's WantHostage flag. In play, StartRoomTransition or
 * StartFloorTransition records a target room and clears the shared managers, and
 * FinishRoomTransition later makes the target room the current one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Floor : MonoBehaviour
{
	public Building Building { get; private set; }

	public int Index { get; private set; }

	/// <summary>
	/// Resolved from the stored position on each read, so during a transition it still returns the
	/// room being left until FinishRoomTransition moves the position.
	/// </summary>
	public Room CurrentRoom
	{
		get
		{
			return this.GetRoom(this._CurrentRoomPosition);
		}
	}

	public Room TargetRoom
	{
		get
		{
			return this.GetRoom(this._TargetRoomPosition);
		}
	}

	public bool IsTutorial { get; private set; }

	public bool IsCleared { get; private set; }

	public int HostageTotal { get; private set; }

	public int PickupTotal { get; private set; }

	public int TrapRoomTotal { get; private set; }

	/// <summary>
	/// Counts rooms made by MakeRoom; in the non-tutorial path Generate resets it to 1 after the
	/// start room is made.
	/// </summary>
	public int RoomsTotal { get; private set; }

	/// <summary>
	/// Raised by OnRoomCleared; the floor counts as cleared once this reaches RoomsTotal.
	/// </summary>
	public int RoomsCleared { get; private set; }

	public int FBICardDifficultyModifier { get; set; }

	/// <summary>
	/// Row-major: x plus y times the grid width, so (2,3) maps to 2 + 3 * 5 = 17.
	/// </summary>
	public static int ConvertXYToIndex(int indexX, int indexY)
	{
		return indexX + indexY * LEVEL_SIZE_X;
	}

	public static int ConvertXYToIndex(IntVector2 index)
	{
		return index.x + index.y * LEVEL_SIZE_X;
	}

	public static bool IsValidPosition(IntVector2 pos)
	{
		return pos.x >= 0 && pos.x < LEVEL_SIZE_X && pos.y >= 0 && pos.y < LEVEL_SIZE_Y;
	}

	/// <summary>
	/// No bounds check: an index outside 0..24 throws, and an x outside the grid wraps into another
	/// row, e.g. (5,0) gives cell 5, the same as (0,1). Callers that may step off the grid test
	/// IsValidPosition first. Empty cells return null.
	/// </summary>
	public Room GetRoom(int IndexX, int IndexY)
	{
		return this._RoomGrid[Floor.ConvertXYToIndex(IndexX, IndexY)];
	}

	public Room GetRoom(IntVector2 position)
	{
		return this._RoomGrid[Floor.ConvertXYToIndex(position)];
	}

	/// <summary>
	/// Called once per cleared room. When the count reaches RoomsTotal the floor is flagged
	/// cleared; the exit opens here only when ActivateExit is set and the job type is Exterminate.
	/// </summary>
	public void OnRoomCleared(bool ActivateExit)
	{
		this.RoomsCleared++;
		if (this.RoomsCleared >= this.RoomsTotal)
		{
			this.IsCleared = true;
			StatManager.Instance.RegisterFloorCleared();
            if (ActivateExit && GameGlobals.Instance.Building.JobParams.Difficulty.Type == JobType.Exterminate)
            {
                this.ActivateFloorExit();
            }
		}
	}

	public void SetTargetRoomPosition(IntVector2 position)
	{
		this._TargetRoomPosition = position;
		Debug.Log(" _TargetRoomPosition has been set by external script (" + this._TargetRoomPosition.x + "," + this._TargetRoomPosition.y + ")");
	}

	/// <summary>
	/// Starts a door transition: picks the target room, stops and then deletes all transient
	/// actors, and returns the door the player should appear at in the target room. The current
	/// position stays unchanged; FinishRoomTransition commits the move.
	/// </summary>
	public Door StartRoomTransition(Door door)
	{
		if (GameGlobals.Instance.DoRandomNavigation)
		{
			// Random navigation may jump to any room with a door on the matching side, not only
			// the neighbour.
			this._TargetRoomPosition = this.GetRandomRoomPosToConnectWithDoor(door);
		}
		else
		{
			// Stepping back from the door's InDirection gives the cell behind the door;
			// CalculateRoomDistances finds neighbours the same way.
			this._TargetRoomPosition = DirectionMethods.StepBack(door.InDirection, this._CurrentRoomPosition);
		}
		Room currentRoom = this.GetRoom(this._CurrentRoomPosition);
		Room targetRoom = this.GetRoom(this._TargetRoomPosition);
		EnemyManager.Instance.OnLeaveRoom();
		PlayerProjectileManager.Instance.StopAllProjectiles();
		EnemyProjectileManager.Instance.StopAllProjectiles();
		SpeechBubbleManager.Instance.ClearAll();
		// The arrival door faces the opposite way: leaving through a door whose InDirection is
		// East arrives at the target's West-facing door.
		Door arrivalDoor = targetRoom.FindDoorInDirection(DirectionMethods.Opposite(door.InDirection));
		// Grabbed while the current room is still on, before it is turned off below.
		CameraMover.Instance.GrabTransitionTexture();
		currentRoom.TurnOff(Room.RoomTurnOff.Immediate);
		EnemyManager.Instance.DeleteAllEnemies(false);
		PlayerProjectileManager.Instance.DeleteAllProjectiles();
		EnemyProjectileManager.Instance.DeleteAllProjectiles();
		ShockwaveManager.Instance.DeleteAllShockwaves();
		PickupManager.Instance.DestroyAllPickups(false);
		FloorSlimeManager.Instance.DeleteAllSlime();
		ExplosionManager.Instance.DeleteAllExplosions();
		return arrivalDoor;
	}

	/// <summary>
	/// Starts an elevator change: the target becomes this floor's starting room position, the
	/// current room fades instead of switching off at once, and most deletions wait for
	/// FinishFloorTransition. Returns the target room's elevator facing the same direction as the
	/// one used.
	/// </summary>
	public Elevator StartFloorTransition(Elevator elevator)
	{
		this._TargetRoomPosition = this.Building.StartingRoom;
		Room currentRoom = this.GetRoom(this._CurrentRoomPosition);
		Room targetRoom = this.GetRoom(this._TargetRoomPosition);
		EnemyManager.Instance.OnLeaveRoom();
		PlayerProjectileManager.Instance.StopAllProjectiles();
		EnemyProjectileManager.Instance.StopAllProjectiles();
		SpeechBubbleManager.Instance.ClearAll();
		currentRoom.TurnOff(Room.RoomTurnOff.Fade);
		ExplosionManager.Instance.DeleteAllExplosions();
		return targetRoom.FindElevatorInDirection(elevator.InDirection);
	}

	/// <summary>
	/// Second half of the floor transition; unlike FinishRoomTransition it does not move the
	/// current position or spawn enemies.
	/// </summary>
	public void FinishFloorTransition()
	{
		EnemyManager.Instance.DeleteAllEnemies(false);
		PlayerProjectileManager.Instance.DeleteAllProjectiles();
		EnemyProjectileManager.Instance.DeleteAllProjectiles();
		ShockwaveManager.Instance.DeleteAllShockwaves();
		PickupManager.Instance.DestroyAllPickups(false);
		FloorSlimeManager.Instance.DeleteAllSlime();
		ExplosionManager.Instance.DeleteAllExplosions();
	}

	/// <summary>
	/// Commits a room transition: finishes turning off the old room, makes the target current and,
	/// unless SpawnGhostsNow is false, spawns that room's enemies. Must follow StartRoomTransition
	/// so the target position is set.
	/// </summary>
	public void FinishRoomTransition(bool SpawnGhostsNow = true)
	{
		Room room = this.GetRoom(this._CurrentRoomPosition);
		room.FinishTurnOff();
		this._CurrentRoomPosition = this._TargetRoomPosition;
		room = this.GetRoom(this._CurrentRoomPosition);
		if (SpawnGhostsNow)
		{
			EnemyManager.Instance.SpawnEnemies(room);
		}
		// Projectiles and explosions are cleared again after the room switch.
		PlayerProjectileManager.Instance.DeleteAllProjectiles();
		ExplosionManager.Instance.DeleteAllExplosions();
	}

	public void ActivateFloorExit()
	{
		Debug.Log("[ActivateFloorExit] The floor exit is now available.");
		IntVector2 startingRoom = this.Building.StartingRoom;
		this.GetRoom(startingRoom).ActivateExit();
        // The HUD flag is true only when the building's current floor is the last entry in
        // FloorObjects.
        FloorClearedHUD.Instance.SwitchOn(this.Building.CurrentFloor.Index == this.Building.FloorObjects.Count - 1);
	}

	/// <summary>
	/// Activates the floor that Generate left inactive and sets up each room's HUD. Hostage, trap
	/// and item reveals come from either the bonus state or the building; the full room reveal
	/// comes only from the building.
	/// </summary>
	public void TurnOn()
	{
		base.gameObject.SetActive(true);
		for (int i = 0; i < this._RoomGrid.Length; i++)
		{
			Room room = this._RoomGrid[i];
			if (room != null)
			{
				room.SetupHUD();
			}
		}
		if (BonusState.Instance.m_Data.MapShowsHostages || this.Building.MapShowsHostages)
		{
			this.RevealHostages();
		}
		if (BonusState.Instance.m_Data.MapShowsTraps || this.Building.MapShowsTraps)
		{
			this.RevealTraps();
		}
		if (BonusState.Instance.m_Data.MapShowsItems || this.Building.MapShowsItems)
		{
			this.RevealSpecialItems();
		}
		if (this.Building.MapShowsAllRooms)
		{
			this.RevealRooms();
		}
	}

	/// <summary>
	/// Lets every room react, then deactivates and destroys the floor object, so the floor can't be
	/// reused afterwards.
	/// </summary>
	public void OnLeaveFloor()
	{
		for (int i = 0; i < this._RoomGrid.Length; i++)
		{
			Room room = this._RoomGrid[i];
			if (room != null)
			{
				room.OnLeaveFloor();
			}
		}
		base.gameObject.SetActive(false);
		global::UnityEngine.Object.Destroy(base.gameObject);
	}

	public void RevealRooms()
	{
		for (int i = 0; i < this._RoomGrid.Length; i++)
		{
			Room room = this._RoomGrid[i];
			if (room != null)
			{
				room.SetDiscovered();
			}
		}
	}

	public void RevealHostages()
	{
		for (int i = 0; i < this._RoomGrid.Length; i++)
		{
			Room room = this._RoomGrid[i];
			if (room != null)
			{
				room.RevealHostageHUD();
			}
		}
	}

	public void RevealTraps()
	{
		for (int i = 0; i < this._RoomGrid.Length; i++)
		{
			Room room = this._RoomGrid[i];
			if (room != null)
			{
				room.RevealTrapHUD();
			}
		}
	}

    public void RevealSpecialItems()
    {
        for (int i = 0; i < this._RoomGrid.Length; i++)
        {
            Room room = this._RoomGrid[i];
            if (room != null)
            {
                room.RevealItemHUD();
            }
        }
    }

    /// <summary>
    /// Unlike RevealRooms, also marks every room visited and shows all hostage, trap and item
    /// markers.
    /// </summary>
    public void RevealWholeMap()
    {
        for (int i = 0; i < this._RoomGrid.Length; i++)
        {
            Room room = this._RoomGrid[i];
            if (room != null)
            {
                room.SetDiscovered();
                room.MarkVisited();
                room.RevealHostageHUD();
                room.RevealTrapHUD();
                room.RevealItemHUD();
            }
        }
    }

    public void ClearTraps()
	{
		for (int i = 0; i < this._RoomGrid.Length; i++)
		{
			Room room = this._RoomGrid[i];
			if (room != null)
			{
				room.ClearTrap();
			}
		}
	}

	/// <summary>
	/// Tries up to 50 random cells, skipping empty ones, the start room and the current room; after
	/// 50 misses it returns the room at the building's starting position. It draws from
	/// UnityEngine.Random, not the floor's MersenneTwister, so the pick does not follow the
	/// generation seed.
	/// </summary>
	public Room GetRandomRoom()
	{
		int gridIndex = UnityEngine.Random.Range(0, _RoomGrid.Length);
		bool found = false;
		int attempts = 0;
		while (!found && attempts < 50)
		{
            attempts++;
            gridIndex = UnityEngine.Random.Range(0, _RoomGrid.Length);
            if (_RoomGrid[gridIndex] != null)
            {
                if (_RoomGrid[gridIndex].IsStartRoom == true)
                {
                    continue;
                }
                else if (_RoomGrid[gridIndex].RoomIndex.Equals(CurrentRoom.RoomIndex) == true)
                {
                    continue;
                }
            }
            else
                continue;
			found = true;
		}
		if (found)
		{
			return _RoomGrid[gridIndex];
		}
		return GetRoom(GameGlobals.Instance.Building.StartingRoom);
	}

	/// <summary>
	/// Resets the pickup and enemy managers for the new floor, builds the layout, and leaves every
	/// room off and the floor object inactive until TurnOn.
	/// </summary>
	public void Generate(Building building, int floorIndex, MersenneTwister rng, IntVector2 startingRoom)
	{
		this.Building = building;
		this.Index = floorIndex;
		this.IsTutorial = this.Building.IsTutorial;
		// Passed to each room's Generate; parented to this floor and inactive from the start.
		global::UnityEngine.GameObject blankingRoot = new global::UnityEngine.GameObject("Blanking Sheets");
		blankingRoot.transform.SetParent(base.gameObject.transform);
		blankingRoot.SetActive(false);
		this.IsCleared = false;
		PickupManager.Instance.ResetPickupsForFloor();
		EnemyManager.Instance.ResetEnemiesForFloor();
		EnvironmentManager.Instance.SetFloor(this.Index);
		this._CurrentRoomPosition = startingRoom;
		// Every cell starts null; only MakeRoom fills cells.
		this._RoomGrid = new Room[LEVEL_SIZE_X * LEVEL_SIZE_Y];
		IntVector2 roomPos = startingRoom;
		this.MakeRoom(rng, roomPos, true);
		if (this.IsTutorial)
		{
			// The tutorial places six fixed rooms beside the start; MakeRoom adds no doors, so
			// unlike the random walk these calls only place rooms.
			this.MakeRoom(rng, new IntVector2(2, 3), false);
			this.MakeRoom(rng, new IntVector2(2, 2), false);
			this.MakeRoom(rng, new IntVector2(2, 1), false);
			this.MakeRoom(rng, new IntVector2(1, 1), false);
			this.MakeRoom(rng, new IntVector2(1, 0), false);
			this.MakeRoom(rng, new IntVector2(3, 1), false);
		}
		else
		{
			FloorRoomNumbersDef roomNumbers = building.JobParams.Difficulty.Floors[this.Index].RoomNumbers;
			// The spread (Max - Min) is added to Min. With Min 6, Max 10 and a curve
			// value of 0.5 this gives 2 + 6 = 8.
			int roomCount = Mathf.FloorToInt(roomNumbers.Distribution.Evaluate(rng.Float()) * (roomNumbers.Max - roomNumbers.Min)) + roomNumbers.Min;
			Debug.Log("Floor " + floorIndex + " roomCount: " + roomCount);
			int attempts = 0;
			// Counts only the start room before the walk adds more.
			this.RoomsTotal = 1;
			// Random walk: each step either moves through an existing door or carves a new room
			// with doors on both sides, and a failed step restarts from the start room. The
			// 500-attempt cap can leave RoomsTotal below roomCount when steps keep hitting
			// occupied or off-grid cells.
			while (this.RoomsTotal < roomCount && attempts < 500)
			{
				if (!this.MakeRoomInRandomDirection(rng, ref roomPos))
				{
					roomPos = startingRoom;
				}
				attempts++;
			}
		}
		// The walk links each new room by a single door, giving a tree; this pass records every
		// wall between adjacent rooms once, then turns a share of them into doors, adding loops.
		this._extraDoorList = new List<Floor.ExtraDoor>();
		this.m_tempExtraDoor = default(Floor.ExtraDoor);
		Debug.Log("Extra door generation pass - " + this.Building.JobParams.Difficulty.Floors[this.Index].RoomNumbers.ExtraDoorChance + "%");
		// roomPos is reused as the scan cursor; its walk value is no longer needed.
		roomPos.x = 0;
		while (roomPos.x < LEVEL_SIZE_X)
		{
			roomPos.y = 0;
			while (roomPos.y < LEVEL_SIZE_Y)
			{
				int index = Floor.ConvertXYToIndex(roomPos);
				if (this._RoomGrid[index] != null)
				{
					this.FindExtraDoorsInAllDirections(roomPos);
				}
				roomPos.y++;
			}
			roomPos.x++;
		}
		this.MakeExtraDoors(rng);
		int startRoomIndex = Floor.ConvertXYToIndex(startingRoom);
		Room startRoom = this._RoomGrid[startRoomIndex];
		// The start room's north side is kept free of room doors by both MakeRoomInRandomDirection
		// and FindExtraDoorsInAllDirections, leaving it for this exit.
		startRoom.AddExit(Direction.North, rng);
		for (int j = 0; j < this._RoomGrid.Length; j++)
		{
			Room room = this._RoomGrid[j];
			if (room != null)
			{
				room.Generate(rng, base.gameObject, blankingRoot);
			}
		}
		// Runs after the rooms are generated and reads each room's Doors list.
		this.CalculateRoomDistances(startRoomIndex);
		Debug.Log("RoomsTotal " + this.RoomsTotal);
		// A single-room floor leaves its start room uncleared; otherwise the start room is marked
		// cleared at once.
		if (this.RoomsTotal == 1)
		{
		}
		else
		{
			this._RoomGrid[startRoomIndex].MarkCleared(true, false);
		}
		// Every room is switched off and the floor deactivated; TurnOn later reactivates the
		// object.
		for (int k = 0; k < this._RoomGrid.Length; k++)
		{
			Room room = this._RoomGrid[k];
			if (room != null)
			{
				room.TurnOff(Room.RoomTurnOff.Immediate);
			}
		}
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Hands out up to hostageCount hostages, one per room. The first goes to the deepest
	/// qualifying room, the rest to random other candidates; if candidates run out, HostageTotal
	/// stays below hostageCount. Outside the tutorial, a candidate needs hostage spawns and a
	/// distance of at least two door steps from the entrance.
	/// </summary>
	public void AddHostages(int hostageCount, MersenneTwister rng)
	{
		this.HostageTotal = 0;
		int deepestIndex = -1;
		int deepestDistance = 0;
		List<Room> candidateRooms = new List<Room>();
		if (this.IsTutorial)
		{
			candidateRooms.Add(this.GetRoom(2, 2));
		}
		else
		{
			for (int i = 0; i < this._RoomGrid.Length; i++)
			{
				Room room = this._RoomGrid[i];
				if (room != null && room.HasAnyHostageSpawns() && room.DistanceToEntrance >= 2)
				{
					candidateRooms.Add(room);
					// The strict comparison keeps the first room found at the greatest distance.
					if (room.DistanceToEntrance > deepestDistance)
					{
						deepestDistance = room.DistanceToEntrance;
						deepestIndex = candidateRooms.Count - 1;
						Debug.Log("------- Deepest room: " + deepestDistance + " storing room " + deepestIndex);
					}
				}
			}
		}
		while (this.HostageTotal < hostageCount && candidateRooms.Count > 0)
		{
			int index;
			if (deepestIndex != -1)
			{
				index = deepestIndex;
				deepestIndex = -1;
				Debug.Log("------- Deepest room: " + deepestDistance + " using room ");
			}
			else
			{
				index = rng.Range(0, candidateRooms.Count);
				Debug.Log("Picked random room: " + index);
			}
			candidateRooms[index].AddHostage(rng);
			this.HostageTotal++;
			// Removing the chosen room means each room is picked at most once.
			candidateRooms.RemoveAt(index);
		}
		for (int j = 0; j < this._RoomGrid.Length; j++)
		{
			Room room = this._RoomGrid[j];
			if (room != null && room.WantHostage)
			{
				Debug.Log(string.Concat(new object[]
				{
					" Hostage in room: ",
					room.RoomIndex.x,
					"x",
					room.RoomIndex.y,
					"  depth: ",
					room.DistanceToEntrance
				}));
			}
		}
	}

    /// <summary>
    /// Every room flagged WantHostage becomes a trap room with waves scaled by its relative depth.
    /// Random other rooms then fill up to the target count with one wave each.
    /// </summary>
    public void AddTraps(MersenneTwister rng)
	{
		this.TrapRoomTotal = 0;
		FloorTrapRoomsDef trapRooms = this.Building.JobParams.Difficulty.Floors[this.Index].TrapRooms;
		List<Room> candidateRooms = new List<Room>();
		int roomCount = 0;
		if (this.IsTutorial)
		{
			candidateRooms.Add(this.GetRoom(2, 3));
			candidateRooms.Add(this.GetRoom(2, 2));
			// In the tutorial the trap share is taken of a fixed count of 7 rather than of the
			// rooms scanned.
			roomCount = 7;
		}
		else
		{
			for (int i = 0; i < this._RoomGrid.Length; i++)
			{
				Room room = this._RoomGrid[i];
				if (room != null)
				{
					roomCount++;
					if (room.WantHostage)
					{
						room.IsTrapRoom = true;
						// E.g. MinWaves 1, MaxWaves 3 and a curve value of 0.8 at this room's
						// depth: RoundToInt(0.8 * 2) = 2, plus 1 gives 3 waves.
						room.TrapWaves = Mathf.RoundToInt(trapRooms.WaveDistribution.Evaluate(room.DistanceToEntrancePercent) * (trapRooms.MaxWaves - trapRooms.MinWaves)) + trapRooms.MinWaves;
						Debug.Log(string.Concat(new object[]
						{
							"Room ",
							room.RoomIndex.x,
							"x",
							room.RoomIndex.y,
							" % to entrance: ",
							room.DistanceToEntrancePercent,
							" waves: ",
							room.TrapWaves
						}));
						this.TrapRoomTotal++;
					}
					else if (room.DistanceToEntrance >= Mathf.Max(1, trapRooms.MinDistanceFromEntrance))
					{
						candidateRooms.Add(room);
					}
				}
			}
		}
		// Percent of all rooms, start room included: 12 rooms at 25% gives RoundToInt(12 * 0.25) =
		// 3 trap rooms.
		int trapRoomPercent = Mathf.RoundToInt(trapRooms.Distribution.Evaluate(rng.Float()) * (trapRooms.Max - trapRooms.Min)) + trapRooms.Min;
		int trapCount = Mathf.RoundToInt(roomCount * (trapRoomPercent / 100f));
		Debug.Log(string.Concat(new object[]
		{
			"Floor ",
			this.Index,
			" trapRoomPercent: ",
			trapRoomPercent,
			" trapCount: ",
			trapCount,
			" (of ",
			roomCount,
			" rooms) possible trap rooms: ",
			candidateRooms.Count + this.TrapRoomTotal
		}));
		// Hostage rooms already in TrapRoomTotal count toward trapCount, so only the remainder is
		// drawn at random.
		while (this.TrapRoomTotal < trapCount && candidateRooms.Count > 0)
		{
			int index = rng.Range(0, candidateRooms.Count);
			Room trapRoom = candidateRooms[index];
			trapRoom.IsTrapRoom = true;
			trapRoom.TrapWaves = 1;
			Debug.Log(string.Concat(new object[]
			{
				"Room ",
				trapRoom.RoomIndex.x,
				"x",
				trapRoom.RoomIndex.y,
				" to entrance: ",
				trapRoom.DistanceToEntrancePercent,
				"% min: ",
				trapRooms.MinWaves,
				" max: ",
				trapRooms.MaxWaves,
				" waves: ",
				trapRoom.TrapWaves
			}));
			this.TrapRoomTotal++;
			candidateRooms.RemoveAt(index);
		}
		Debug.Log("Generated " + this.TrapRoomTotal + " trap rooms.");
	}

	public void AddEnemies(MersenneTwister rng)
	{
		for (int i = 0; i < this._RoomGrid.Length; i++)
		{
			Room room = this._RoomGrid[i];
			if (room != null)
			{
				room.GenerateEnemies(rng);
			}
		}
	}

    /// <summary>
    /// Places up to a random inclusive count of pickups, one per room. Specials count toward that
    /// total and take the front of the sorted list; the rest go to random remaining rooms. Outside
    /// the tutorial, rooms need pickup spawns and at least one step from the entrance.
    /// </summary>
    public void AddPickups(FloorItemsDef pickupDef, MersenneTwister rng)
	{
		int pickupCount = rng.RangeIncl(pickupDef.Min, pickupDef.Max);
		int specialCount = pickupDef.Special;
		Debug.Log(string.Concat(new object[]
		{
			"Floor ",
			this.Index,
			" total pickups: ",
			pickupCount,
			" special count: ",
			specialCount
		}));
		this.PickupTotal = 0;
		List<Room> candidateRooms = new List<Room>();
		if (this.IsTutorial)
		{
			candidateRooms.Add(this.GetRoom(1, 0));
			candidateRooms.Add(this.GetRoom(3, 1));
		}
		else
		{
			for (int i = 0; i < this._RoomGrid.Length; i++)
			{
				Room room = this._RoomGrid[i];
				if (room != null && room.HasAnyPickupSpawns() && room.DistanceToEntrance >= 1)
				{
					candidateRooms.Add(room);
				}
			}
			// Sorted ascending, then reversed, so dead ends come first, deepest first, followed by
			// the other rooms, deepest first.
			candidateRooms.Sort(new Comparison<Room>(Floor.CompareRoomsForRarePickups));
			candidateRooms.Reverse();
		}
		if (specialCount > 0)
		{
			// Specials take index 0 in order rather than random picks; in the tutorial, with no
			// sort, the first special goes to (1,0).
			while (this.PickupTotal < specialCount && candidateRooms.Count > 0)
			{
				int index = 0;
				candidateRooms[index].AddPickup(true, rng);
				this.PickupTotal++;
				candidateRooms.RemoveAt(index);
			}
		}
		// If specialCount already reaches pickupCount, no regular pickups are added.
		while (this.PickupTotal < pickupCount && candidateRooms.Count > 0)
		{
			int index = rng.Range(0, candidateRooms.Count);
			candidateRooms[index].AddPickup(false, rng);
			this.PickupTotal++;
			candidateRooms.RemoveAt(index);
		}
	}

	/// <summary>
	/// Creates a room only on an empty in-grid cell, returning false otherwise, and raises
	/// RoomsTotal on success. The start room may use a fixed entrance variation; -1 means there is
	/// none, and a random variation is drawn instead. Tutorial rooms override this: variation 1 at
	/// (2,2), (1,0) and (3,1), else 0.
	/// </summary>
	private bool MakeRoom(MersenneTwister rng, IntVector2 pos, bool startRoom)
	{
		if (Floor.IsValidPosition(pos))
		{
			int index = Floor.ConvertXYToIndex(pos);
			if (this._RoomGrid[index] == null)
			{
				int variationIndex = -1;
				if (startRoom)
				{
					variationIndex = EnvironmentManager.Instance.GetFixedEntranceVariation();
					if (variationIndex > -1)
					{
						Debug.Log("Forcing starting room environment " + variationIndex);
					}
				}
				if (variationIndex == -1)
				{
					variationIndex = EnvironmentManager.Instance.GetVariationIndex(rng);
				}
				if (this.IsTutorial)
				{
					variationIndex = 0;
					if ((pos.x == 2 && pos.y == 2) || (pos.x == 1 && pos.y == 0) || (pos.x == 3 && pos.y == 1))
					{
						variationIndex = 1;
					}
				}
				Room room = new Room(this, pos, variationIndex, startRoom);
				this._RoomGrid[index] = room;
				this.RoomsTotal++;
				return true;
			}
			return false;
		}
		return false;
	}

	/// <summary>
	/// One random-walk step from pos. If the room already wants a door that way, pos moves through
	/// it without making a room; otherwise a new room is carved there and both sides get doors.
	/// Returns false with pos unchanged on the start room's north side, or when the cell is
	/// off-grid or already occupied.
	/// </summary>
	private bool MakeRoomInRandomDirection(MersenneTwister rng, ref IntVector2 pos)
	{
		Room room = this.GetRoom(pos);
		Direction direction = DirectionMethods.Random(rng);
		if (room.RoomEdges.WantsDoorInDirection(direction))
		{
			pos = DirectionMethods.StepForward(direction, pos);
			return true;
		}
		if (room.IsStartRoom && direction == Direction.North)
		{
			return false;
		}
		IntVector2 nextPos = DirectionMethods.StepForward(direction, pos);
		if (this.MakeRoom(rng, nextPos, false))
		{
			Room nextRoom = this.GetRoom(nextPos);
			if (nextRoom.IsStartRoom && direction == Direction.South)
			{
				return false;
			}
			nextRoom.RoomEdges.AddDoor(DirectionMethods.Opposite(direction), rng);
			room.RoomEdges.AddDoor(direction, rng);
			pos = nextPos;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Records each untested wall between this room and an existing neighbour as one extra-door
	/// candidate. Both sides are marked tested, so the neighbour's own scan skips the shared wall.
	/// The start room's north side is excluded from both sides.
	/// </summary>
	private void FindExtraDoorsInAllDirections(IntVector2 roomPos)
	{
		Room room = this.GetRoom(roomPos);
		// Visits the four Direction values 0..3 by cast.
		for (int i = 0; i < 4; i++)
		{
			Direction direction = (Direction)i;
			if (!room.IsStartRoom || direction != Direction.North)
			{
				if (!room.RoomEdges.HaveTestedDoorInDirection(direction))
				{
					room.RoomEdges.SetTestedDoorInDirection(direction);
					IntVector2 neighbourPos = DirectionMethods.StepForward(direction, roomPos);
					if (Floor.IsValidPosition(neighbourPos))
					{
						Room neighbourRoom = this.GetRoom(neighbourPos);
						if (neighbourRoom != null)
						{
							if (!neighbourRoom.IsStartRoom || direction != Direction.South)
							{
								if (!neighbourRoom.RoomEdges.HaveTestedDoorInDirection(DirectionMethods.Opposite(direction)))
								{
									this.m_tempExtraDoor.startRoom = room;
									this.m_tempExtraDoor.direction = direction;
									// ExtraDoor is a struct, so Add stores a copy and the scratch
									// field can be reused.
									this._extraDoorList.Add(this.m_tempExtraDoor);
									neighbourRoom.RoomEdges.SetTestedDoorInDirection(DirectionMethods.Opposite(direction));
								}
							}
						}
					}
				}
			}
		}
	}

	private void MakeExtraDoors(MersenneTwister rng)
	{
		// Ceiling of candidates times ExtraDoorChance, a fraction: 7 candidates at 0.2 gives
		// CeilToInt(1.4) = 2 doors, so any nonzero chance with candidates yields at least one.
		int extraDoorCount = Mathf.CeilToInt(this._extraDoorList.Count * this.Building.JobParams.Difficulty.Floors[this.Index].RoomNumbers.ExtraDoorChance);
		Debug.Log(string.Concat(new object[]
		{
			"Making extra doors: ",
			extraDoorCount,
			" in total out of ",
			this._extraDoorList.Count,
			" possible (",
			this.Building.JobParams.Difficulty.Floors[this.Index].RoomNumbers.ExtraDoorChance * 100f,
			"%)"
		}));
		for (int i = 0; i < extraDoorCount; i++)
		{
			int index = rng.Range(0, this._extraDoorList.Count);
			Direction direction = this._extraDoorList[index].direction;
			Room startRoom = this._extraDoorList[index].startRoom;
			startRoom.RoomEdges.AddDoor(direction, rng);
			Room neighbourRoom = this.GetRoom(DirectionMethods.StepForward(direction, startRoom.RoomIndex));
			neighbourRoom.RoomEdges.AddDoor(DirectionMethods.Opposite(direction), rng);
			// Removing the entry keeps the same wall from being picked twice.
			this._extraDoorList.RemoveAt(index);
		}
	}

	/// <summary>
	/// Sets door-step distances by repeated relaxation: each pass lowers a room's distance to one
	/// more than any door-linked neighbour's, until a pass changes nothing or 100 passes run.
	/// maxDistance is reset each pass, so the value kept comes from the final pass. For rooms
	/// starting above their true distance, start (2,0) linked to (2,1), linked in turn to (2,2),
	/// gives 0, 1, 2 and a maximum of 2.
	/// </summary>
	private void CalculateRoomDistances(int startingRoomIndex)
	{
		this._RoomGrid[startingRoomIndex].DistanceToEntrance = 0;
		int maxDistance = 0;
		bool changed = true;
		int passes = 0;
		while (changed && passes < 100)
		{
			changed = false;
			maxDistance = 0;
			for (int i = 0; i < this._RoomGrid.Length; i++)
			{
				Room room = this._RoomGrid[i];
				if (room != null)
				{
					int index = Floor.ConvertXYToIndex(room.RoomIndex);
					for (int j = 0; j < this._RoomGrid[index].Doors.Count; j++)
					{
						// A door's neighbour is found by stepping back from its InDirection, as in
						// StartRoomTransition.
						int neighbourIndex = Floor.ConvertXYToIndex(DirectionMethods.StepBack(this._RoomGrid[index].Doors[j].InDirection, this._RoomGrid[index].RoomIndex));
						if (this._RoomGrid[neighbourIndex] != null)
						{
							if (this._RoomGrid[neighbourIndex].DistanceToEntrance + 1 < room.DistanceToEntrance)
							{
								room.DistanceToEntrance = this._RoomGrid[neighbourIndex].DistanceToEntrance + 1;
								changed = true;
							}
							// Only rooms with a door to an existing room count toward the maximum.
							if (room.DistanceToEntrance > maxDistance)
							{
								maxDistance = room.DistanceToEntrance;
							}
						}
					}
				}
			}
			passes++;
		}
		if (passes > 99)
		{
			Debug.LogWarning("Room iteration hit safety");
		}
		foreach (Room room in this._RoomGrid)
		{
			if (room != null)
			{
				// Every room gets the same floor-wide maximum.
				room.SetFloorMaxDistance(maxDistance);
			}
		}
		// Debug print of the distance grid, highest y row first, with '-' for empty cells.
		for (int k = LEVEL_SIZE_Y - 1; k >= 0; k--)
		{
			string rowText = string.Empty;
			for (int l = 0; l < LEVEL_SIZE_X; l++)
			{
				int cellIndex = Floor.ConvertXYToIndex(new IntVector2(l, k));
				if (this._RoomGrid[cellIndex] != null)
				{
					rowText += this._RoomGrid[cellIndex].DistanceToEntrance;
				}
				else
				{
					rowText += "-";
				}
				rowText += ", ";
			}
			Debug.Log(rowText);
		}
		Debug.Log("~~~~~~~~~~~~~~~~~~~~~~~");
	}

	/// <summary>
	/// Finds a random room other than the current one with a door facing
	/// Opposite(door.InDirection), so StartRoomTransition's arrival-door lookup can match. After 50
	/// misses it falls back to the neighbour behind the door. Uses UnityEngine.Random, not the
	/// floor seed.
	/// </summary>
	private IntVector2 GetRandomRoomPosToConnectWithDoor(Door door)
	{
		IntVector2 fallbackPos = DirectionMethods.StepBack(door.InDirection, this._CurrentRoomPosition);
		int attempts = 0;
		Direction dir = DirectionMethods.Opposite(door.InDirection);
		while (attempts < 50)
		{
			attempts++;
			int gridIndex = UnityEngine.Random.Range(0, this._RoomGrid.Length);
			if (this._RoomGrid[gridIndex] != null)
			{
				foreach (Door candidateDoor in this._RoomGrid[gridIndex].Doors)
				{
					if (candidateDoor.InDirection == dir)
					{
						if (!this._RoomGrid[gridIndex].RoomIndex.Equals(this.CurrentRoom.RoomIndex))
						{
							return this._RoomGrid[gridIndex].RoomIndex;
						}
					}
				}
			}
		}
		return fallbackPos;
	}

	/// <summary>
	/// Comparison for List.Sort: non-dead-end rooms order before dead ends, and within the same
	/// kind the room nearer the entrance comes first. Equal distances return 1 rather than 0.
	/// </summary>
	public static int CompareRoomsForRarePickups(Room firstRoom, Room compareRoom)
	{
		if (firstRoom.IsDeadEnd)
		{
			if (!compareRoom.IsDeadEnd)
			{
				return 1;
			}
			if (compareRoom.DistanceToEntrance > firstRoom.DistanceToEntrance)
			{
				return -1;
			}
			return 1;
		}
		else
		{
			if (compareRoom.IsDeadEnd)
			{
				return -1;
			}
			if (compareRoom.DistanceToEntrance > firstRoom.DistanceToEntrance)
			{
				return -1;
			}
			return 1;
		}
	}

	public const int LEVEL_SIZE_X = 5;

	public const int LEVEL_SIZE_Y = 5;

	/// <summary>
	/// Flat row-major 5 by 5 grid with null for empty cells, allocated in Generate.
	/// </summary>
	private Room[] _RoomGrid;

	/// <summary>
	/// Room the player is in; changes only in Generate and FinishRoomTransition.
	/// </summary>
	private IntVector2 _CurrentRoomPosition;

	private IntVector2 _TargetRoomPosition;

	/// <summary>
	/// Candidate walls for extra doors, filled by FindExtraDoorsInAllDirections and drained by
	/// MakeExtraDoors.
	/// </summary>
	private List<Floor.ExtraDoor> _extraDoorList;

	private Floor.ExtraDoor m_tempExtraDoor;

	/// <summary>
	/// One candidate wall: the room it was found from and the direction to its neighbour.
	/// </summary>
	private struct ExtraDoor
	{
		public Room startRoom;

		public Direction direction;
	}
}
