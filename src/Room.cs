/*
 * Represents one room of a floor. The constructor sizes it from the variation's RoomData and the
 * floor's difficulty. Generate builds its walls, edges, ground and a black blanking sheet under a
 * new root object, and the spawn points registered during generation later become enemy waves, a
 * selected pickup and a selected hostage. At runtime OnEnter and TurnOn fade the blanking sheet
 * out, activate the root and update lighting and the minimap glyph, while TurnOff blacks the room
 * out again; doors, elevators, the exit and trap state are switched through the same object. Calls
 * depend on order: Generate before anything touching the root, sheet or walls, SetupHUD before the
 * HUD updates that skip a null check, and spawn points before GenerateEnemies, AddPickup and
 * AddHostage choose from them.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A plain C# class rather than a component: it owns the scene objects it creates in Generate and
/// reaches shared systems through singleton Instance properties.
/// </summary>
public class Room
{
    /// <summary>
    /// NoExit is the default value, so a room never passed to AddExit reports NoExit; AddExit moves
    /// it to HasExit, ActivateExit moves HasExit to OpenExit, and OnEnter opens elevators only in
    /// OpenExit.
    /// </summary>
    public enum ExitStates
    {
        NoExit,
        HasExit,
        OpenExit
    }

    /// <summary>
    /// Immediate blacks the room out and deactivates its root in the same call; Delayed and Fade
    /// only tween the blanking sheet to opaque and leave the root active, which is FinishTurnOff's
    /// job.
    /// </summary>
    public enum RoomTurnOff
    {
        Immediate,
        Delayed,
        Fade
    }

    /// <summary>
    /// Used by TurnOn for its fade to transparent when it is not immediate.
    /// </summary>
    public const float FADEIN_DELAY = 0f;
    public const float FADEIN_TIME = 0.25f;

    /// <summary>
    /// Delay before TurnOff's Delayed case snaps the sheet opaque with a zero-length tween.
    /// </summary>
    public const float FADEOUT_DELAY = 0.25f;

    /// <summary>
    /// Delay and duration for TurnOff's Fade case, so the room is fully black about 4 seconds after
    /// the call.
    /// </summary>
    public const float FADEOUT_ELEVATOR_DELAY = 2f;
    public const float FADEOUT_ELEVATOR_TIME = 2f;

    /// <summary>
    /// Serves two roles: the number of random swaps ShuffleEnemyRange makes per range, and the
    /// retry cap when choosing each enemy slot's type in GenerateEnemies.
    /// </summary>
    private const int MAX_TRY_COUNT = 20;

    /// <summary>
    /// Caps on the first-in-first-out debris and scuff lists; reaching a cap removes the oldest
    /// entry before the new one is added.
    /// </summary>
    private const int MAX_DEBRIS = 150;
    private const int MAX_FLOOR_SCUFFS = 30;
    private const int MAX_WALL_SCUFFS = 50;

    /// <summary>
    /// Parent of every generated room object; null until Generate runs, so RootTransform, TurnOn,
    /// FinishTurnOff, the grid fallback of GetSafeRoomPosition and SwitchOffAllEnvironmentLights
    /// all need Generate first.
    /// </summary>
    private GameObject myRoot;
    /// <summary>
    /// Black sprite over the room: alpha 1 hides the room, alpha 0 reveals it.
    /// </summary>
    private SpriteRenderer myBlankingSheet;
    /// <summary>
    /// Minimap glyph created by SetupHUD and destroyed in OnLeaveFloor. MarkCleared, TurnOff,
    /// ActivateExit and OnLeaveFloor test it first; the other HUD-touching methods assume it
    /// exists.
    /// </summary>
    private MapHUDRoom myMapHUDRoom = null;

    private List<HostageSpawn> _hostageSpawns;
    private List<EnemySpawn> _allEnemySpawns;
    /// <summary>
    /// Number of non-random spawns added by AddEnemySpawn; after GenerateEnemies sorts the list,
    /// these are its first entries.
    /// </summary>
    private int _fixedEnemySpawnCount;
    /// <summary>
    /// One pattern per wave, filled by GenerateEnemies; the WaveReference arrays inside it are
    /// written while enemy types are chosen so later slots can reuse them.
    /// </summary>
    private List<EnemyWavePattern> _enemyWaves;
    private List<PickupSpawn> _pickupSpawns;
    /// <summary>
    /// Set by OpenDoors and cleared by CloseDoors; BlockDoors(false) only touches door colliders
    /// while it is true.
    /// </summary>
    private bool _areDoorsOpen = false;
    /// <summary>
    /// RoomWalls component of the instantiated wall prefab, assigned in GenerateWallBase and used
    /// by RoomEdges.Generate and GetNearestPointOnWall.
    /// </summary>
    private RoomWalls _roomWalls;
    private int _maxFloorDistanceToEntrance;

    /// <summary>
    /// The debris and scuff lists are created on first add, so they stay null in rooms that never
    /// receive any.
    /// </summary>
    private List<DebrisBounce> _debris;
    private List<GameObject> _floorScuffs;
    private List<GameObject> _wallScuffs;

    // Public members
    public FloorEnemyDifficultyDef EnemyDifficulty { get; private set; }
    /// <summary>
    /// Key passed to EnvironmentManager.GetVariationRoomData for every lookup of this room's
    /// RoomData.
    /// </summary>
    public int VariationIndex { get; private set; }
    public IntVector2 RoomIndex { get; private set; }
    public List<Door> Doors { get; private set; }
    public List<Elevator> Elevators { get; private set; }

    /// <summary>
    /// The outer index is the wave number, and each inner list holds one EnemySpawn per pattern of
    /// that wave; GenerateEnemies appends to it and does not clear it first.
    /// </summary>
    public List<List<EnemySpawn>> TodaysEnemySpawns { get; private set; }
    /// <summary>
    /// Read by CloseDoors, AddEnemySpawn and GenerateEnemies; ClearTrap and MarkCleared reset it to
    /// false.
    /// </summary>
    public bool IsTrapRoom { get; set; }
    /// <summary>
    /// Wave count that GenerateEnemies uses only when IsTrapRoom is true; the constructor sets it
    /// to 1.
    /// </summary>
    public int TrapWaves { get; set; }
    public bool IsCleared { get; private set; }
    public bool IsDiscovered { get; set; }
    public bool IsStartRoom { get; set; }
    public bool IsBossFight { get; set; }
    /// <summary>
    /// Set at the end of Generate from Doors.Count at that moment: zero or one door makes a dead
    /// end.
    /// </summary>
    public bool IsDeadEnd { get; private set; }
    public bool WantHostage { get; private set; }
    public bool HasSpecial { get; set; }
    public HostageSpawn SelectedHostageSpawn { get; private set; }
    public int HostageReward { get; private set; }
    public ExitStates ExitState { get; private set; }
    public Floor Floor { get; private set; }
    public RoomEdges RoomEdges { get; private set; }
    public RoomGround RoomGround { get; private set; }
    public bool WantPickup { get; private set; }
    public PickupSpawn SelectedPickupSpawn { get; private set; }
    public PaletteDef Palette { get; private set; }
    public int OverlayIndex { get; private set; }
    public int ParallaxLayer { get; private set; }
    /// <summary>
    /// Starts at 999 until the floor sets it; GenerateEnemies compares wave difficulty against it
    /// and SetFloorMaxDistance divides it.
    /// </summary>
    public int DistanceToEntrance { get; set; }
    /// <summary>
    /// Only set by SetFloorMaxDistance, so it stays 0 until that runs; GenerateEnemies feeds it to
    /// the difficulty curve.
    /// </summary>
    public float DistanceToEntrancePercent { get; private set; }
    public GameObject ScuffSpawnerScuff { get; private set; }
    public int GridX { get; private set; }
    public int GridY { get; private set; }
    public float SwarmRadiusScale { get; private set; }
    public float HeatMultiplier { get; private set; }
    /// <summary>
    /// Rectangle in room-local space centred on Origin: GridX by GridY cells of 60 units each, or
    /// the selected prefab's bounds when Generate picks a prefab.
    /// </summary>
    public Vector2 BoundsMin { get; private set; }
    public Vector2 BoundsMax { get; private set; }
    public RoomPrefab RoomPrefab { get; private set; }
    public EnemyType[] EnemyList { get; private set; }
    public bool IsTutorial { get; private set; }

    public int ScenerySpawnedPickups { get; set; }
    /// <summary>
    /// Reports 0 before the first AddDebris creates the list.
    /// </summary>
    public int DebrisCount { get { return (this._debris != null) ? this._debris.Count : 0; } }


    //---------------------------------------------------------------------------------------------
    /// <returns>True if any hostage spawn points are present in this room</returns>
    //---------------------------------------------------------------------------------------------
    public bool HasAnyHostageSpawns()
    {
        // The spawn lists are created in the constructor, so these checks never see null;
        // AddHostage and AddPickup index into the lists, so a room with no spawns has nothing for
        // them to pick.
        return (_hostageSpawns.Count > 0);
    }
    //---------------------------------------------------------------------------------------------
    /// <returns>True if any pickup spawn points are present in this room</returns>
    //---------------------------------------------------------------------------------------------
    public bool HasAnyPickupSpawns()
    {
        return (_pickupSpawns.Count > 0);
    }
    //---------------------------------------------------------------------------------------------
    public Room(Floor floor, IntVector2 roomIndex, int variationIndex, bool startRoom)
    {
        this.Floor = floor;
        RoomIndex = roomIndex;
        VariationIndex = variationIndex;
        IsStartRoom = startRoom;
        IsTutorial = this.Floor.IsTutorial;

        // Reads the per-floor difficulty entry through Floor.Index, so the floor's index must fall
        // within the job's difficulty table.
        EnemyDifficulty = Floor.Building.JobParams.Difficulty.Floors[Floor.Index].EnemyDifficulty;
        RoomData data = EnvironmentManager.Instance.GetVariationRoomData(VariationIndex);
        GridX = data.GridX;
        GridY = data.GridY;
        // Example: a 5 by 3 grid gives BoundsMin (-150, -90) and BoundsMax (150, 90).
        BoundsMin = new Vector2(GridX * 60 * -0.5f, GridY * 60 * -0.5f);
        BoundsMax = new Vector2(GridX * 60 *  0.5f, GridY * 60 * 0.5f);
        SwarmRadiusScale = data.SwarmRadiusScale;
        HeatMultiplier = data.HeatMultiplier;
        Doors = new List<Door>();
        Elevators = new List<Elevator>();
        _allEnemySpawns = new List<EnemySpawn>();
        TodaysEnemySpawns = new List<List<EnemySpawn>>();
        _hostageSpawns = new List<HostageSpawn>();
        _pickupSpawns = new List<PickupSpawn>();
        RoomEdges = new RoomEdges(this);
        RoomGround = new RoomGround(this);
        // Generate replaces this with a random layer drawn from the variation's range.
        ParallaxLayer = ParallaxHolder.Instance.GetNextLayer();
        EnemyList = EnvironmentManager.Instance.GetVariationRoomData(VariationIndex).EnemyList;
        DistanceToEntrance = 999;
        TrapWaves = 1;
        ScenerySpawnedPickups = 0;
        // The reward is never below 1000, whatever the floor's configured value.
        HostageReward = Mathf.Max(1000, Floor.Building.JobParams.Difficulty.Floors[Floor.Index].Hostages.RewardValue);
    }

    //---------------------------------------------------------------------------------------------
    ///<summary>Access the parent of all children in the room.  Note the room generation result is
    ///         a new "local" coordinate system.  Walls at 0, 0 as an example.</summary>
    //---------------------------------------------------------------------------------------------
    public Transform RootTransform()
    {
        // Throws if called before Generate, because myRoot is created there.
        return myRoot.transform;
    }
    //---------------------------------------------------------------------------------------------
    ///<summary>To help discuss where things are in the room, we use an origin or "true world zero"
    ///         to describe where the room is within the world.</summary>
    //---------------------------------------------------------------------------------------------
    public Vector2 Origin()
    {
        // Every bounds calculation adds this, and Generate places the root and blanking sheet
        // here, so all rooms share the same local space.
        return Vector2.zero;
    }
    //---------------------------------------------------------------------------------------------
    public void MarkCleared(bool DuringSetup = false, bool BossFight = false)
    {
        // Only the first call notifies the floor, sets IsCleared and dims lighting; later calls
        // skip that block. The trap reset at the end runs on every call whenever the HUD glyph
        // exists.
        if (!IsCleared)
        {
            // Passes false when BossFight is true and true otherwise.
            Floor.OnRoomCleared(!BossFight);
            IsCleared = true;
            LightingController.Instance.TurnOff(false);

            // Clears made during setup skip stat counting and leave the selected pickup's shell as
            // it was.
            if (!DuringSetup)
            {
                StatManager.Instance.RegisterRoomCompleted();

                // If a player finds an item room naturally the completion will clear the shell.
                if (SelectedPickupSpawn != null)
                {
                    SelectedPickupSpawn.shell = false;
                }
            }
        }

        // Unity's object bool test is false both for null and for a destroyed glyph.
        if (myMapHUDRoom)
        {
            IsTrapRoom = false;
            myMapHUDRoom.SetTrap(IsTrapRoom);
        }
    }
    //---------------------------------------------------------------------------------------------
    public void ClearTrap()
    {
        // Only acts on trap rooms: it turns the trap icon off and opens the doors through their
        // animated path. The glyph is not null-checked, so SetupHUD must have run.
        if (this.IsTrapRoom)
        {
            this.IsTrapRoom = false;
            myMapHUDRoom.SetTrap(this.IsTrapRoom);
            OpenDoors(false);
        }
    }
    //---------------------------------------------------------------------------------------------
    public Vector2 GetRoomPositionAwayFrom(Vector2 AvoidPoint, float Distance, bool RandomWithinTile = true)
    {
        // Samples GetSafeRoomPosition until a point lies at least Distance from AvoidPoint. pos
        // starts at AvoidPoint, so any positive Distance forces at least one sample, while a
        // Distance of zero or less returns AvoidPoint unchanged.
        Vector2 pos = AvoidPoint;
        int tryCounter = 0;

        // The retry cap is 30 tries. If no point far enough away is found, the
        // last candidate is returned even though it is too close.
        while (Vector2.Distance(AvoidPoint, pos) < Distance && tryCounter < 30)
        {
            pos = GetSafeRoomPosition();
            tryCounter++;
        }

        if (tryCounter >= 30)
        {
            Debug.LogWarning("GetRoomPositionAwayFrom is timing out, is the avoid Distance too big for the room?");
        }

        return pos;
    }
    //---------------------------------------------------------------------------------------------
    ///<summary>Provide a position and this will give you one that is safely within the room by an
    ///         optional minimum amount.</summary>
    //---------------------------------------------------------------------------------------------
    public Vector2 ClampToRoom(Vector2 Position, float MinX = 0, float MinY = 0, float MaxX = 0, float MaxY = 0)
    {
        // MinX and MinY inset the left and bottom limits; MaxX and MaxY inset the right and top.
        // Example: with x bounds of plus or minus 150, clamping (200, 0) with MaxX 32 returns x =
        // 118.
        return new Vector2(Mathf.Clamp(Position.x, Origin().x + BoundsMin.x + MinX, Origin().x + BoundsMax.x - MaxX),
                           Mathf.Clamp(Position.y, Origin().y + BoundsMin.y + MinY, Origin().y + BoundsMax.y - MaxY));
    }
    //---------------------------------------------------------------------------------------------
    ///<summary>Just provide a position to find out if it is inside the bounds of this room.  You can
    ///         also optionally provide a buffer area around the inside perimeter wall to treat as
    ///         "outside".</summary>
    //---------------------------------------------------------------------------------------------
    public bool IsInsideRoom(Vector2 Position, float Buffer = 32)
    {
        // Buffer widens the accepted rectangle outward: min bounds minus Buffer, max bounds plus
        // Buffer. With x bounds of plus or minus 150 and the default 32, any x from -182 to 182
        // counts as inside.
        if (Position.x < Origin().x + BoundsMin.x - Buffer)
            return false;
        if (Position.x > Origin().x + BoundsMax.x + Buffer)
            return false;
        if (Position.y < Origin().y + BoundsMin.y - Buffer)
            return false;
        if (Position.y > Origin().y + BoundsMax.y + Buffer)
            return false;
        return true;
    }
    //---------------------------------------------------------------------------------------------
    ///<summary>This is a non-specific opportunity to find a valid location to place something on
    ///         the navmesh that is at least a 32x32 pixel (assumed capsule collider?) square away
    ///         from the walls.
    ///</summary>
    //---------------------------------------------------------------------------------------------
    public Vector2 GetSafeRoomPosition()
    {
        // First, try to use the NavMesh to get something legit
        {
            // Works in two stages: up to 30 navmesh samples, then a grid scan through RoomGround.
            // Navmesh results are in room-local space with Origin at zero, while the grid fallback
            // adds myRoot's position.
            Vector2 candidate, onNavMesh;

            for (int counter = 0; counter < 30; counter++)
            {
                // Each candidate is the lower-left corner of a random cell, because Unity's
                // integer Random.Range excludes its maximum. For GridX 5, x lands on -150, -90,
                // -30, 30 or 90.
                candidate = new Vector2((UnityEngine.Random.Range(0, (GridX)) - (GridX * 0.5f)) * 60f,
                                        (UnityEngine.Random.Range(0, (GridY)) - (GridY * 0.5f)) * 60f);

                // Snaps the candidate to the nearest navmesh point within 100 units and keeps it
                // only if IsInsideRoom accepts it with its default 32-unit buffer.
                if (NavMeshUtils2D.ClosestPositionOnNavMesh(candidate, 100f, out onNavMesh))
                {
                    if (IsInsideRoom(onNavMesh))
                    {
                        return onNavMesh;
                    }
                }
            }
        }

        // Something is wrong with the NavMesh so find a blank tile manually that is valid
        Debug.LogWarning("GetSafeRoomPosition navmesh failing - using grid method");

        int randX, randY;
        // The loop samples random tiles until RoomGround reports one as blank. After 1000 failed
        // checks it breaks on the next pass and uses the tile drawn there without checking it.
        int timeout = 1000;
        do
        {
            randX = UnityEngine.Random.Range(0, GridX);
            randY = UnityEngine.Random.Range(0, GridY);
            timeout--;
            if (timeout < 0)
            {
                Debug.LogError("Room.GetSafeRoomPosition timeout");
                break;
            }
        } while (!RoomGround.IsTileBlank(randX, randY));

        Vector2 pos = new Vector2(myRoot.transform.position.x, myRoot.transform.position.y);
        pos += RoomGround.GetPosition(randX, randY);

        // Our pos is in 1/2 way on the tile - move it up the required Distance
        pos -= new Vector2(0f, 30f);
        return pos;
    }
    //---------------------------------------------------------------------------------------------
    ///<summary>Pass in a position outside the room and it will return where it intersects with the
    ///         side passed in.  If you're going outside of walls, you need to supply what direction
    ///         is "outside" - N,E,S,W.</summary>
    //---------------------------------------------------------------------------------------------
    public Vector2 GetNearestPointOnWall(Direction Dir, Vector2 Position)
    {
        // Delegates to the RoomWalls component from GenerateWallBase, so it is only valid after
        // Generate.
        return _roomWalls.GetNearestPointOnWall(Dir, Position);
    }
    //---------------------------------------------------------------------------------------------
    public void OnEnter(bool immediate)
    {
        // Order matters: TurnOn reveals the room and sets lighting before the doors open
        // instantly, and the start-room exit check runs before the OpenExit test, so an exit
        // activated here opens its elevators in the same call.
        TurnOn(immediate);
        DoorExitMarkerManagerHUD.Instance.SwitchOffAllMarkers();

        OpenDoors(true);

        //Start room is no-trap and waits until last rescue and enters exit.
        if (this.IsStartRoom)
        {
            // All four conditions are needed: GameGlobals present, playing state, a Rescue job and
            // every hostage rescued. On re-entry with the exit already OpenExit, ActivateExit
            // takes its warning branch because it only accepts HasExit.
            if (GameGlobals.Instance &&
                GameGlobals.Instance.CurrentState == GameGlobals.GameState.GS_Playing &&
                GameGlobals.Instance.Building.JobParams.Difficulty.Type == JobType.Rescue &&
                HostageManager.Instance.AllRescued)
            {
                ActivateExit();
            }
        }

        if (this.ExitState == ExitStates.OpenExit)
        {
            OpenElevators();
        }
        HostageManager.Instance.SpawnHostage(this);
        PickupManager.Instance.SpawnPickup(this);

        // Replaces the shared ScuffSpawner prefab only when this variation supplies one; otherwise
        // the previous room's prefab stays in effect.
        if (ScuffSpawnerScuff != null)
        {
            ScuffSpawner.Instance.ScuffPrefab = ScuffSpawnerScuff;
        }
    }

    //---------------------------------------------------------------------------------------------
    public void TurnOn(bool immediate)
    {
        // DOKill(false) stops any running blanking tween without completing it, so a pending fade
        // to black from TurnOff cannot finish after this fade-in starts.
        myBlankingSheet.DOKill(false);

        if (immediate)
        {
            // A zero-duration tween makes the sheet fully transparent at once.
            myBlankingSheet.DOFade(0, 0);
        }
        else
        {
            myBlankingSheet.DOFade(0, FADEIN_TIME)
                .SetDelay(FADEIN_DELAY);
        }

        myRoot.SetActive(true);
        IsDiscovered = true;

        RevealHostageHUD();
        RevealItemHUD();

        // The glyph is not null-checked here, so SetupHUD must have run.
        myMapHUDRoom.SetActive(true);

        // Cleared rooms turn lighting off immediately (argument true); uncleared rooms turn it on.
        if (IsCleared)
        {
            LightingController.Instance.TurnOff(true);
        }
        else
        {
            LightingController.Instance.TurnOn();
        }
    }

    //---------------------------------------------------------------------------------------------
    public void MarkVisited()
    {
        myMapHUDRoom.SetVisited();
    }
    //---------------------------------------------------------------------------------------------
    public void DiscoverAdjacentRooms()
    {
        // Uses the current floor from GameGlobals rather than this.Floor, stepping from RoomIndex
        // with DirectionMethods.StepBack and each door's InDirection to find the room whose glyph
        // gets marked discovered.
        for (int counter = 0; counter < Doors.Count; counter++)
        {
            Direction dir = Doors[counter].InDirection;
            IntVector2 newRoom = DirectionMethods.StepBack(dir, RoomIndex);
            GameGlobals.Instance.Building.CurrentFloor.GetRoom(newRoom).SetDiscovered();
        }
    }
    //---------------------------------------------------------------------------------------------
    public void RevealHostageHUD()
    {
        // The Reveal methods only switch icons on, and only when the matching flag is set;
        // OnHostageRescue, OnSpecialItemCollected and the trap-clearing methods switch them off.
        if (WantHostage)
        {
            myMapHUDRoom.SetHostage(true);
        }
    }
    //---------------------------------------------------------------------------------------------
    public void RevealTrapHUD()
    {
        if (IsTrapRoom)
        {
            myMapHUDRoom.SetTrap(true);
        }
    }
    //---------------------------------------------------------------------------------------------
    public void RevealItemHUD()
    {
        if (HasSpecial)
        {
            myMapHUDRoom.SetItem(true);
        }
    }
    //---------------------------------------------------------------------------------------------
    public void SetDiscovered()
    {
        // Updates only the minimap glyph; IsDiscovered is set by TurnOn.
        myMapHUDRoom.SetDiscovered();
    }
    //---------------------------------------------------------------------------------------------
    public void OnLeaveFloor()
    {
        // TurnOff runs first while the glyph still exists so it can deactivate it. The glyph is
        // then destroyed immediately and the field nulled, so null-checked callers skip it and
        // SetupHUD would create a new one.
        TurnOff(RoomTurnOff.Immediate);
        if (myMapHUDRoom)
        {
            GameObject.DestroyImmediate(myMapHUDRoom.gameObject);
            myMapHUDRoom = null;
        }
    }
    //---------------------------------------------------------------------------------------------
    public void TurnOff(RoomTurnOff turnOffType)
    {
        // Every case first kills any running blanking tween, so a fade-in in progress cannot undo
        // the blackout. Only Immediate deactivates myRoot.
        myBlankingSheet.DOKill(false);

        switch (turnOffType)
        {
            case RoomTurnOff.Immediate:
                myBlankingSheet.DOFade(1, 0);
                FinishTurnOff();
                break;

            case RoomTurnOff.Delayed:
                // A zero-length tween after FADEOUT_DELAY, so the room snaps black 0.25 seconds
                // later.
                myBlankingSheet.DOFade(1, 0f).SetDelay(FADEOUT_DELAY);
                break;

            case RoomTurnOff.Fade:
                // Waits 2 seconds, then fades to black over 2 seconds.
                myBlankingSheet.DOFade(1, FADEOUT_ELEVATOR_TIME).SetDelay(FADEOUT_ELEVATOR_DELAY);
                break;
        }

        if (myMapHUDRoom)
        {
            myMapHUDRoom.SetActive(false);
        }
    }
    //---------------------------------------------------------------------------------------------
    public void FinishTurnOff()
    {
        // Deactivates the root only; the blanking sheet lives under another parent and stays.
        myRoot.SetActive(false);
    }
    //---------------------------------------------------------------------------------------------
    public void OpenDoors(bool Immediate = false)
    {
        // Passes Immediate straight to each door, and marks the doors open even when the list is
        // empty.
        for (int counter = 0; counter < Doors.Count; counter++)
        {
            Doors[counter].Open(Immediate);
        }
        _areDoorsOpen = true;
    }
    //---------------------------------------------------------------------------------------------
    public void OpenElevators()
    {
        for (int counter = 0; counter < Elevators.Count; counter++)
        {
            Elevators[counter].OpenSimple();
        }
    }
    //---------------------------------------------------------------------------------------------
    public void CloseDoors()
    {
        // Only trap rooms close their doors; for other rooms the call does nothing and leaves
        // _areDoorsOpen as it was. It also shows the trap icon, so the glyph must exist.
        if (this.IsTrapRoom)
        {
            myMapHUDRoom.SetTrap(true);
            for (int counter = 0; counter < Doors.Count; counter++)
            {
                Doors[counter].Close();
            }
            _areDoorsOpen = false;
        }
    }
    //---------------------------------------------------------------------------------------------
    ///<summary>Trap Rooms use this to "close a door" with a collider.  If Block is false, we
    ///         leave the Door colliders in their semi-permanent open state.</summary>
    //---------------------------------------------------------------------------------------------
    public void BlockDoors(bool Block)
    {
        // Block true always applies to every door. Block false only applies while the doors are
        // open, so calls made while they are closed leave the colliders as they are.
        if (Block || _areDoorsOpen)
        {
            for (int counter = 0; counter < Doors.Count; counter++)
            {
                Doors[counter].BlockCollision(Block, true);
            }
        }
    }
    //---------------------------------------------------------------------------------------------
    public Door FindDoorInDirection(Direction inDirection)
    {
        // Returns the first door whose InDirection matches, or null when none does.
        for (int counter = 0; counter < Doors.Count; counter++)
        {
            if (Doors[counter].InDirection == inDirection)
            {
                return Doors[counter];
            }
        }
        return null;
    }
    //---------------------------------------------------------------------------------------------
    public Elevator FindElevatorInDirection(Direction inDirection)
    {
        for (int counter = 0; counter < Elevators.Count; counter++)
        {
            if (Elevators[counter].InDirection == inDirection)
            {
                return Elevators[counter];
            }
        }
        return null;
    }
    //---------------------------------------------------------------------------------------------
    public void ActivateExit()
    {
        // Only a room in HasExit can open its exit; in NoExit or OpenExit the call logs a warning
        // and changes nothing.
        if (ExitState == ExitStates.HasExit)
        {
            ExitState = ExitStates.OpenExit;
            if(myMapHUDRoom != null)
            {
                myMapHUDRoom.SetExit(true);
            }
        }
        else
        {
            Debug.LogWarning("Tried to activate the exit of a room without one.");
        }
    }
    //---------------------------------------------------------------------------------------------
    public void OnHostageRescue()
    {
        // The glyph is not null-checked, so this needs SetupHUD to have run.
        WantHostage = false;
        myMapHUDRoom.SetHostage(false);
    }
    //---------------------------------------------------------------------------------------------
    public void OnSpecialItemCollected()
    {
        HasSpecial = false;
        myMapHUDRoom.SetItem(false);
    }
    //---------------------------------------------------------------------------------------------
    public void ShowDebugGrid()
    {
        // This delineates the TILEs with magenta lines for testing placement in the room.
        Vector2 Origin = new Vector2(myRoot.transform.position.x, myRoot.transform.position.y);
        // Debug.DrawLine without a duration lasts one frame, so this must be called every frame to
        // keep the grid visible. It outlines GridX by GridY cells of 60 units around myRoot's
        // position, draws shared edges twice and ignores prefab bounds.
        for (int y = 0; y < GridY; y++)
        {
            for (int x = 0; x < GridX; x++)
            {
                Vector2 p1 = new Vector2(GridX * -0.5f * 60f + x * 60,
                                          GridY * -0.5f * 60f + y * 60);
                Vector2 p2 = new Vector2(GridX * -0.5f * 60f + (x + 1) * 60,
                                          GridY * -0.5f * 60f + (y + 1) * 60);

                p1 += Origin;
                p2 += Origin;

                Debug.DrawLine(new Vector3(p1.x, p1.y), new Vector3(p1.x, p2.y), Color.magenta);
                Debug.DrawLine(new Vector3(p1.x, p2.y), new Vector3(p2.x, p2.y), Color.magenta);
                Debug.DrawLine(new Vector3(p2.x, p2.y), new Vector3(p2.x, p1.y), Color.magenta);
                Debug.DrawLine(new Vector3(p2.x, p1.y), new Vector3(p1.x, p1.y), Color.magenta);
            }
        }
    }
    //---------------------------------------------------------------------------------------------
    public void Generate(MersenneTwister rng, GameObject floorRoot, GameObject blankingRoot)
    {
        // Builds the room in a fixed order: choose a layout or prefab, create the root, pick the
        // palette and parallax layer, then build the walls (which sets _roomWalls), the edges
        // (which receive _roomWalls), the ground and finally the blanking sheet.
        RoomData data = EnvironmentManager.Instance.GetVariationRoomData(VariationIndex);
        Debug.Log("Room (" + RoomIndex.x + "," + RoomIndex.y + ") - " + data.gameObject.name);

        int pickResult = 0;
        // Tutorial rooms take a fixed prefab by room index. Any other index leaves RoomPrefab null
        // with pickResult 0, so the first layout is used.
        if(IsTutorial)
        {
            if (RoomIndex.x == 2 && RoomIndex.y == 4) { RoomPrefab = data.Prefabs[(int)TutorialMachine.TUTORIAL_ROOM.SHOOTING]; }
            if (RoomIndex.x == 2 && RoomIndex.y == 3) { RoomPrefab = data.Prefabs[(int)TutorialMachine.TUTORIAL_ROOM.MOVING]; }
            if (RoomIndex.x == 2 && RoomIndex.y == 2) { RoomPrefab = data.Prefabs[(int)TutorialMachine.TUTORIAL_ROOM.VATCRAWLER]; }
            if (RoomIndex.x == 2 && RoomIndex.y == 1) { RoomPrefab = data.Prefabs[(int)TutorialMachine.TUTORIAL_ROOM.VATCRAWLER]; }
            if (RoomIndex.x == 1 && RoomIndex.y == 1) { RoomPrefab = data.Prefabs[(int)TutorialMachine.TUTORIAL_ROOM.PICKUP]; }
            if (RoomIndex.x == 1 && RoomIndex.y == 0) { RoomPrefab = data.Prefabs[(int)TutorialMachine.TUTORIAL_ROOM.SHOOTING]; }
            if (RoomIndex.x == 3 && RoomIndex.y == 1) { RoomPrefab = data.Prefabs[(int)TutorialMachine.TUTORIAL_ROOM.EXIT]; }
        }
        else
        {
            // One roll covers layouts and prefabs together: a result below Layouts.Length picks
            // that layout, and any other picks prefab pickResult minus Layouts.Length. With 3
            // layouts and 2 prefabs, a result of 4 picks prefab 1.
            pickResult = rng.Range(0, data.Layouts.Length + data.Prefabs.Length);
            if (pickResult >= data.Layouts.Length)
            {
                RoomPrefab = data.Prefabs[pickResult - data.Layouts.Length];
                // Prefab rooms take their bounds from the prefab instead of the grid size set in
                // the constructor.
                BoundsMin = RoomPrefab.BoundsMin;
                BoundsMax = RoomPrefab.BoundsMax;
                
            }
        }
        
        myRoot = new GameObject("Room (" + RoomIndex.x + "," + RoomIndex.y + ") - " + data.gameObject.name);
        myRoot.transform.SetParent(floorRoot.transform);

        
        int variationIndexAsInt = Floor.ConvertXYToIndex(RoomIndex.x, RoomIndex.y);
        // With exactly 5 palettes, RoomIndex.y is added before the modulo. Example: index 7 and y
        // 1 with 5 palettes give palette 3; index 7 with 4 palettes gives palette 3 without the
        // offset.
        if(data.RoomPalettes.Length != 5)
        {
            Palette = data.RoomPalettes[variationIndexAsInt % data.RoomPalettes.Length];
        }
        else
        {
            Palette = data.RoomPalettes[(variationIndexAsInt + RoomIndex.y) % data.RoomPalettes.Length];
        }
        
        // Drawn from the seeded rng between the variation's MinParallaxLayer and MaxParallaxLayer.
        ParallaxLayer = ParallaxHolder.Instance.GetRandomLayer(rng, data.MinParallaxLayer, data.MaxParallaxLayer);
        
        ScuffSpawnerScuff = data.ScuffSpawnerScuff;

        // Generate Wall base - just walls and floor with one color each
        GenerateWallBase(myRoot, Palette, rng, VariationIndex);

        // Generate Wall Edges - creates lines and shading on the walls and creates the Door's colliders
        RoomEdges.Generate(myRoot, Palette, rng, VariationIndex, _roomWalls, this);

        // On this path pickResult is below Layouts.Length, so it indexes a layout directly.
        if (RoomPrefab == null)
        {
            // Generate Gameplay Area - creates the floor tiles and potential obstacle tiles based on a pattern
            RoomGround.Generate(myRoot, Palette, rng, VariationIndex, data.Layouts[pickResult]);
        }
        else
        {
            RoomGround.GenerateFromPrefab(myRoot, Palette, rng, VariationIndex, this);
        }
        myRoot.transform.position = Origin();

        // Generate Blanking Sheet - black sprite that fades in/out for room transition.
        GameObject blanking = new GameObject("Blanking (" + RoomIndex.x + "," + RoomIndex.y + ")");
        blanking.transform.SetParent(blankingRoot.transform);
        // The sheet is parented under blankingRoot, so deactivating myRoot does not hide it. It is
        // a black sprite scaled 30.5 by 18 on the RoomBlankingSheets sorting layer.
        myBlankingSheet = blanking.AddComponent<SpriteRenderer>();
        myBlankingSheet.sprite = data.BlankingSheetSprite;
        myBlankingSheet.color = Color.black;
        myBlankingSheet.sortingLayerName = "RoomBlankingSheets";
        myBlankingSheet.transform.localScale = new Vector2(30.5f, 18f);

        myBlankingSheet.transform.position = Origin();
        IsDeadEnd = Doors.Count <= 1;
    }
    //---------------------------------------------------------------------------------------------
    public void AddExit(Direction inDirection, MersenneTwister rng)
    {
        // Asks RoomEdges for an elevator in the given direction and marks the room as having a
        // closed exit for ActivateExit to open.
        RoomEdges.AddElevator(inDirection, rng);
        ExitState = ExitStates.HasExit;
    }
    //---------------------------------------------------------------------------------------------
    public void AddEnemySpawn(MersenneTwister rng, Vector2 position, bool isRandom)
    {
        // Fixed spawns are always kept and counted. A random spawn is dropped when rng.Range(0, 2)
        // returns 0, unless the room is a trap room or wants a hostage, so IsTrapRoom and
        // AddHostage must be settled before spawns are added for every random point to be kept.
        if (!IsTrapRoom && !WantHostage && isRandom && rng.Range(0, 2) == 0)
        {
            return;
        }

        _allEnemySpawns.Add(new EnemySpawn(position, isRandom));

        if (!isRandom)
        {
            _fixedEnemySpawnCount++;
        }
    }
    //---------------------------------------------------------------------------------------------
    public void GenerateEnemies(MersenneTwister rng)
    {

        // Runs after the spawns are added and after SetFloorMaxDistance, since
        // DistanceToEntrancePercent drives difficulty. With no spawn points, a room on a
        // multi-room floor counts as cleared at once, while on a single-room floor it stays
        // uncleared and gets no waves.
        if (this._allEnemySpawns.Count == 0)
        {
            // Fallback the floor to a full clear if we were the only room
            if (Floor.RoomsTotal > 1)
            {
                Floor.OnRoomCleared(true);
                IsCleared = true;
            }
            return;
        }

        int waveCountFidelity = 1;
        if (IsTrapRoom)
        {
            waveCountFidelity = TrapWaves;
        }

        // If the variation has no wave definitions, the method returns with this list empty and
        // TodaysEnemySpawns untouched.
        _enemyWaves = new List<EnemyWavePattern>();

        RoomData data = EnvironmentManager.Instance.GetVariationRoomData(VariationIndex);
        if (data.WaveDefinitions.Length == 0)
        {
            Debug.LogWarning("Early out because there are no wave definitons");
            return;
        }
        int totalPatterns = 0;
        for (int waveIndex = 0; waveIndex < waveCountFidelity; waveIndex++)
        {
            int pickResult = 0, repickTrigger = 0;
            bool pickValid = false;
            // Tutorial rooms take a fixed pattern index by room position, or 0 for any other
            // position, and read TutorialWaveDefinitions instead of WaveDefinitions.
            if (IsTutorial) 
            {
                if (RoomIndex.x == 2 && RoomIndex.y == 3) { pickResult = (int)WAVE_PATTERN.ONE_MELEE; }
                if (RoomIndex.x == 2 && RoomIndex.y == 2) { pickResult = (int)WAVE_PATTERN.TWO_MELEE; }
                if (RoomIndex.x == 2 && RoomIndex.y == 1) { pickResult = (int)WAVE_PATTERN.THREE_MELEE; }
                if (RoomIndex.x == 1 && RoomIndex.y == 1) { pickResult = (int)WAVE_PATTERN.FIVE_MELEE; }
                if (RoomIndex.x == 1 && RoomIndex.y == 0) { pickResult = (int)WAVE_PATTERN.SIX_MELEE; }
                if (RoomIndex.x == 3 && RoomIndex.y == 1) { pickResult = (int)WAVE_PATTERN.FOUR_MELEE; }
            }
            else
            {
                // Accepts a definition whose WaveDifficulty lies between DistanceToEntrance plus
                // the wave index and two below that. Example: distance 3 on wave 1 accepts
                // difficulties 2 to 4. After 10 misses, the last random pick is used anyway.
                while (!pickValid && repickTrigger < 10)
                {
                        pickResult = rng.Range(0, data.WaveDefinitions.Length);
                        repickTrigger++;
                        if (data.WaveDefinitions[pickResult].WaveDifficulty > DistanceToEntrance + waveIndex)
                        {
                            continue;
                        }
                        if (data.WaveDefinitions[pickResult].WaveDifficulty < (DistanceToEntrance + waveIndex) - 2)
                        {
                            continue;
                        }
                        pickValid = true;
                }
            }
            if (IsTutorial)
            {
                EnemyWavePattern wavePattern = new EnemyWavePattern(data.TutorialWaveDefinitions[pickResult]);
                _enemyWaves.Add(wavePattern);
                totalPatterns += wavePattern.Patterns.Length;
            }
            else
            {
                EnemyWavePattern wavePattern = new EnemyWavePattern(data.WaveDefinitions[pickResult]);
                _enemyWaves.Add(wavePattern);
                totalPatterns += wavePattern.Patterns.Length;
            }
        }


        List<EnemySpawn> shuffledEnemySpawns;
        // Tutorial rooms keep their spawns in the order they were added, with no sort or shuffle.
        if(IsTutorial)
        {
            shuffledEnemySpawns = new List<EnemySpawn>(_allEnemySpawns);
        }
        else
        {
            // Sort by fixed(false)->random(true) so the shuffle always affects the fixed points which can be
            // easily controlled. And this way we don't have to worry about scene spawn numbers.
            _allEnemySpawns.Sort(delegate (EnemySpawn x, EnemySpawn y) {
                return x.IsRandom.CompareTo(y.IsRandom);
            });

            // Now make a copy of it to make 100% certain any unintentional ordering changing functions don't
            // back-propagate and mess with our underlying data.
            shuffledEnemySpawns = new List<EnemySpawn>(_allEnemySpawns);

            // Do the specific fixed position points
            ShuffleEnemyRange(shuffledEnemySpawns, 0, _fixedEnemySpawnCount, rng, MAX_TRY_COUNT);

            // Last do the random floor positions if we have any left
            ShuffleEnemyRange(shuffledEnemySpawns, _fixedEnemySpawnCount,
                shuffledEnemySpawns.Count - _fixedEnemySpawnCount, rng, MAX_TRY_COUNT);
        }

        // Now that everything is randomised, begin the first pass at creating a list with all the
        // patterns in place - we have a master enemy list and several local lists which contain
        // enemy types in order.
        int defaultEnemyDifficulty = Mathf.RoundToInt((EnemyDifficulty.Base.Max - EnemyDifficulty.Base.Min) * EnemyDifficulty.Base.Distribution.Evaluate(DistanceToEntrancePercent) + EnemyDifficulty.Base.Min);
        int spawnPoolIndex = 0;
        // Positions are taken from the shuffled pool in order and wrap to the start when patterns
        // outnumber points: 3 points and 5 patterns use points 0, 1, 2, 0, 1. Each template is a
        // new EnemySpawn, so later changes do not touch _allEnemySpawns.
        for (int wave = 0; wave < _enemyWaves.Count; ++wave)
        {
            TodaysEnemySpawns.Add(new List<EnemySpawn>());
            for (int patternIndex = 0; patternIndex < _enemyWaves[wave].Patterns.Length; ++patternIndex)
            {
                EnemySpawn templateSpawn = new EnemySpawn(shuffledEnemySpawns[spawnPoolIndex].Position, shuffledEnemySpawns[spawnPoolIndex].IsRandom);
                templateSpawn.Difficulty = defaultEnemyDifficulty;
                templateSpawn.BonusDifficulty = 0;
                
                // In non-tutorial trap rooms, each slot gains one bonus difficulty when
                // rng.Float() is below 0.2.
                if (IsTrapRoom && !IsTutorial && rng.Float() < 0.2f)
                {
                    templateSpawn.BonusDifficulty++;
                }

                TodaysEnemySpawns[wave].Add(templateSpawn);

                spawnPoolIndex++;
                if (spawnPoolIndex >= shuffledEnemySpawns.Count)
                {
                    spawnPoolIndex = 0;
                }
            }
        }
        shuffledEnemySpawns = null; // no longer needed to be used in any operations - all the positions are set.

        // Now that we have a room with a certain number of points and a list of enemies and their positions,
        // make a list of enemies for each wave to use (based on 1 swarm only per wave)
        EnemyManager.Instance.ResetEnemiesForRoom();
        // The manager's per-room enemy state is reset before any HaveHitSpawnLimits check below.
        spawnPoolIndex = 0;
        for (int wave = 0; wave < _enemyWaves.Count; ++wave)
        {
            for (int patternIndex = 0; patternIndex < _enemyWaves[wave].Patterns.Length; ++patternIndex)
            {
                int tryCount = 0;
                bool success = false;
                while(!success && tryCount < MAX_TRY_COUNT)
                {
                    tryCount++;
                    if (tryCount == MAX_TRY_COUNT)
                    {
                        Debug.LogWarning("On our last tryCount, might break spawn limits ");
                    }
                    EnemySpawn spanJob = TodaysEnemySpawns[wave][patternIndex];
                    spanJob.WaveNumber = wave;

                    spanJob.MaxConcurrentEnemies = _enemyWaves[wave].MaxConcurrentEnemies;
                    spanJob.SpawnDelay = _enemyWaves[wave].Patterns[patternIndex].SpawnDelay;

                    // See if this slot is locked in already
                    int waveReferenceIndex = _enemyWaves[wave].Patterns[patternIndex].TypeReferenceInWave;
                    // WaveReference holds the type already chosen for this reference slot, and -1
                    // is treated as no choice yet.
                    int enemyReference = _enemyWaves[wave].WaveReference[waveReferenceIndex];

                    // Pass 1 - fixed enemy types (used for boss fights breaking off minions) - don't worry about
                    // maximum spawn numbers because it might be useful to have them bust the limits?
                    if (_enemyWaves[wave].Patterns[patternIndex].SpawnLiteralType != EnemyType.NONE)
                    {
                        spanJob.Type = _enemyWaves[wave].Patterns[patternIndex].SpawnLiteralType;
                    }
                    // Pass 2 - reuse a previously calculated match for the pattern if it exists and hasn't hit the spawn limit
                    else if (enemyReference != -1 && !EnemyManager.Instance.HaveHitSpawnLimits((EnemyType)enemyReference))
                    {
                        spanJob.Type = (EnemyType)enemyReference;
                    }
                    else
                    {
                        // Pass 3 - do the randomisation and work out what type it should be
                        List<EnemyType> choices = CreateFilteredEnemyChoices(
                                spanJob.Difficulty,
                                _enemyWaves[wave].Patterns[patternIndex],
                                _enemyWaves[wave].WaveReference);

                        if (choices.Count <= 0)
                        {
                            // If filtering leaves nothing, the first entry of EnemyList is used
                            // even though it failed the filters.
                            Debug.LogWarning("No valid enemy choices creating EMERGENCY LIST with " + EnemyList[0]);
                            choices.Add(EnemyList[0]);
                        }

                        // The weights are running totals, and the first total at or above the roll
                        // wins. Example: weights 5, 3 and 2 give totals 5, 8 and 10; a roll of 7
                        // exceeds 5 but not 8, so the second choice is picked.
                        List<int> enemyWeights = CreateWeightedEnemyList(choices, spanJob.Difficulty);
                        int weightedMax = enemyWeights[(enemyWeights.Count - 1)];
                        int weightedRand = rng.Range(0, weightedMax);

                        int weightIndex;
                        for (weightIndex = 0; weightIndex < enemyWeights.Count; ++weightIndex)
                        {
                            if (weightedRand <= enemyWeights[weightIndex])
                            {
                                break;
                            }
                        }

                        // This also saves the reference for other identical slots so they pull out the same types
                        spanJob.Type = choices[weightIndex];
                        // Because this type now sits in WaveReference, CreateFilteredEnemyChoices
                        // excludes it for the other reference slots of the same wave, which keeps
                        // their types distinct.
                        _enemyWaves[wave].WaveReference[_enemyWaves[wave].Patterns[patternIndex].TypeReferenceInWave] = (int)spanJob.Type;
                    }

                    // Handle multiple spawns of the same enemy within the same slot
                    EnemyTypeData enemyInformation = EnemyManager.Instance.GetEnemyTypeData(spanJob.Type);

                    // A swarm enemy spawns a difficulty-scaled group from one slot; any other
                    // enemy spawns one.
                    if (enemyInformation.swarmSpawnData.isASwarm)
                    {
                        spanJob.SwarmCount = enemyInformation.swarmSpawnData.ScaledSwarmAmount(spanJob.Difficulty);
                    }
                    else
                    {
                        spanJob.SwarmCount = 1;
                    }
                    EnemyManager.Instance.RegisterEnemyForPreLoading(spanJob.Type);
                    spawnPoolIndex++;
                    success = true;
                } // End while loop
                if (!success)
                {
                    Debug.LogError("Spawn point didn't find anything");
                }
            }
        }
        // Finished
    }
    //---------------------------------------------------------------------------------------------
    public void AddPickupSpawn(Vector2 position)
    {
        // New pickup spawns start with type 0 until AddPickup assigns one.
        _pickupSpawns.Add(new PickupSpawn(position, 0));
    }
    //---------------------------------------------------------------------------------------------
    public void AddPickup(bool IsSpecial, MersenneTwister rng)
    {
        // Picks one spawn at random, so the room needs at least one pickup spawn. Tutorial rooms
        // always use the first spawn and set a fixed type at only two positions; other tutorial
        // positions keep the spawn's existing type.
        WantPickup = true;
        int idx = rng.Range(0, _pickupSpawns.Count);
        if(IsTutorial)
        {
            idx = 0;
            if (RoomIndex.x == 1 && RoomIndex.y == 0)
            {
                _pickupSpawns[idx].type = (int)SCENERY_PICKUPS.COFFEE;
            }
            if (RoomIndex.x == 3 && RoomIndex.y == 1)
            {
                _pickupSpawns[idx].type = (int)SCENERY_PICKUPS.GRENADE;
            }
        }
        else
        {
            _pickupSpawns[idx].type = PickupManager.Instance.ChoosePickup(rng, IsSpecial, Floor.Index);
        }

        // A shell is only rolled once enemy waves exist, so GenerateEnemies must run first for a
        // pickup to get one; MarkCleared outside setup removes it again.
        if (TodaysEnemySpawns.Count > 0)
        {
            _pickupSpawns[idx].shell = PickupManager.Instance.ShouldHaveShell(rng, _pickupSpawns[idx].type);
        }

        // HasSpecial is only raised here; OnSpecialItemCollected clears it.
        if (IsSpecial)
        {
            HasSpecial = true;
        }
        SelectedPickupSpawn = _pickupSpawns[idx];
    }
    //---------------------------------------------------------------------------------------------
    public void AddHostageSpawn(MersenneTwister rng, Vector2 position)
    {
        // Each spawn point gets its own random hostage prefab index when it is created.
        int hostage = rng.Range(0, EnvironmentManager.Instance.HostagePrefabs.Length);
        _hostageSpawns.Add(new HostageSpawn(position, hostage));
    }
    //---------------------------------------------------------------------------------------------
    public void AddHostage(MersenneTwister rng)
    {
        // Selects one spawn at random (the first one in the tutorial), so the room needs at least
        // one hostage spawn. Setting WantHostage also stops AddEnemySpawn from dropping random
        // points that are added afterwards.
        WantHostage = true;
        int idx = rng.Range(0, _hostageSpawns.Count);
        if (this.IsTutorial)
        {
            idx = 0;
        }
        SelectedHostageSpawn = _hostageSpawns[idx];
    }
    //---------------------------------------------------------------------------------------------
    public void SetupHUD()
    {
        // Create the room glyph on the minimap.
        if (!myMapHUDRoom)
        {
            // The glyph is created only once; every door direction is then registered and the
            // glyph initialised, so call this after the doors exist.
            myMapHUDRoom = MapHUD.Instance.AddRoom(RoomIndex);
        }

        // Make adjacent doors for linkage
        for (int counter = 0; counter < Doors.Count; counter++)
        {
            Door door = Doors[counter];
            myMapHUDRoom.AddDoor(door.InDirection);
        }

        myMapHUDRoom.Initialise();
    }
    //---------------------------------------------------------------------------------------------
    public void SetFloorMaxDistance(int maxDistance)
    {
        // Example: DistanceToEntrance 3 and maxDistance 6 give 0.5. Because this is float
        // division, a maxDistance of 0 yields infinity, or NaN when the distance is also 0.
        _maxFloorDistanceToEntrance = maxDistance;
        DistanceToEntrancePercent = (float)DistanceToEntrance / _maxFloorDistanceToEntrance;
    }
    //---------------------------------------------------------------------------------------------
    public void AddDebris(DebrisBounce debris)
    {
        // Keeps at most MAX_DEBRIS entries: adding the 151st first removes and destroys the
        // oldest, at index 0.
        if (this._debris == null)
        {
            this._debris = new List<DebrisBounce>();
        }

        if (this._debris.Count >= MAX_DEBRIS)
        {
            DebrisBounce oldScuff = this._debris[0];
            this.RemoveDebris(oldScuff);
        }

        this._debris.Add(debris);
    }
    //---------------------------------------------------------------------------------------------
    public void RemoveDebris(DebrisBounce debris)
    {
        // Removes the entry and destroys its object only if the object still exists; AddDebris
        // also uses this to evict the oldest entry.
        this._debris.Remove(debris);
        if (debris != null && debris.gameObject)
        {
            GameObject.Destroy(debris.gameObject);
        }
    }
    //---------------------------------------------------------------------------------------------
    public void AddFloorScuff(GameObject scuff)
    {
        // Same first-in-first-out cap as debris, with room for 30 floor scuffs.
        if (this._floorScuffs == null)
        {
            this._floorScuffs = new List<GameObject>();
        }

        if (this._floorScuffs.Count >= MAX_FLOOR_SCUFFS)
        {
            GameObject oldScuff = this._floorScuffs[0];
            this.RemoveFloorScuff(oldScuff);
        }

        this._floorScuffs.Add(scuff);
    }
    //---------------------------------------------------------------------------------------------
    public void RemoveFloorScuff(GameObject scuff)
    {
        this._floorScuffs.Remove(scuff);
        if (scuff)
        {
            GameObject.Destroy(scuff);
        }
    }
    //---------------------------------------------------------------------------------------------
    public void AddWallScuff(GameObject scuff)
    {
        // Same cap with room for 50 wall scuffs; evicted scuffs go through RemoveWallScuff.
        if (this._wallScuffs == null)
        {
            this._wallScuffs = new List<GameObject>();
        }

        if (this._wallScuffs.Count >= MAX_WALL_SCUFFS)
        {
            GameObject oldScuff = this._wallScuffs[0];
            this.RemoveWallScuff(oldScuff);
        }

        this._wallScuffs.Add(scuff);
    }
    //---------------------------------------------------------------------------------------------
    public void RemoveWallScuff(GameObject scuff)
    {
        this._wallScuffs.Remove(scuff);
        if (scuff)
        {
            // Bullet holes are faded out through their own component rather than destroyed here;
            // any other scuff is destroyed.
            BulletHole bulletHole = scuff.GetComponent<BulletHole>();
            if (bulletHole)
            {
                bulletHole.TotallyFadeOut();
            }
            else
            {
                GameObject.Destroy(scuff);
            }
        }
    }

    //---------------------------------------------------------------------------------------------
    /// <summary>
    /// Turn off all lamps in the room. Used when there are too many real-time lights affecting the same object, which in turn causes serious slowdown
    /// </summary>
    //---------------------------------------------------------------------------------------------
    public void SwitchOffAllEnvironmentLights()
    {
        // GetComponentsInChildren without includeInactive skips lights on inactive children, which
        // stay enabled.
        Light[] roomLights = myRoot.GetComponentsInChildren<Light>();
        for (int i = 0; i < roomLights.Length; ++i)
        {
            roomLights[i].enabled = false;
        }
    }

    //---------------------------------------------------------------------------------------------
    private void ShuffleEnemyRange(List<EnemySpawn> list, int start, int count, MersenneTwister rng, int turns)
    {
        // Does nothing when count is zero or less; otherwise it makes one random pair swap per
        // turn, drawing each index with rng.Range(start, count). A turn that draws two equal
        // indices leaves the list unchanged.
        if (count > 0)
        {
            for (int trail = 0; trail < turns; trail++)
            {
                int firstIndex = rng.Range(start, count);
                int secondIndex = rng.Range(start, count);
                EnemySpawn firstSpawn = list[firstIndex];
                list[firstIndex] = list[secondIndex];
                list[secondIndex] = firstSpawn;
            }
        }
    }
    //---------------------------------------------------------------------------------------------
    private void GenerateWallBase(GameObject rootObject, PaletteDef palette, MersenneTwister rng, int variation)
    {
        // First, make everything a color from the palette
        GameObject roomWall = null;
        // Instantiates the wall prefab at zero: the variation's first wall prefab for layout
        // rooms, or the prefab's named wall for prefab rooms. Children are then recoloured by
        // name, any missing child is skipped, and the object is parented to the root only at the
        // end.
        if (RoomPrefab == null)
        {
            roomWall = GameObject.Instantiate(
                EnvironmentManager.Instance.GetVariationRoomData(VariationIndex).RoomWallPrefabs[0],
                new Vector2(0, 0), rootObject.transform.rotation) as GameObject;
        }
        else
        {
            roomWall = GameObject.Instantiate(
                EnvironmentManager.Instance.GetVariationRoomData(VariationIndex).GetNamedItem(RoomPrefab.WallPrefab, RoomData.DataType.WallPrefab),
                new Vector2(0, 0), rootObject.transform.rotation) as GameObject;
        }

        _roomWalls = roomWall.GetComponent<RoomWalls>();

        Transform childName;

        // Paint walls with different colours - we can use the wall naming convention here because
        // the variations made sure to maintain these names.
        childName = roomWall.transform.Find("WallNorth");
        // The North, East, South and West walls take palette.Wall entries 0 to 3 in that order,
        // and WallLines reuse entry 0.
        if (childName != null)
        {
            childName.gameObject.GetComponent<SpriteRenderer>().color = palette.Wall[0];
        }

        childName = roomWall.transform.Find("WallEast");
        if (childName != null)
        {
            childName.gameObject.GetComponent<SpriteRenderer>().color = palette.Wall[1];
        }

        childName = roomWall.transform.Find("WallSouth");
        if (childName != null)
        {
            childName.gameObject.GetComponent<SpriteRenderer>().color = palette.Wall[2];
        }

        childName = roomWall.transform.Find("WallWest");
        if (childName != null)
        {
            childName.gameObject.GetComponent<SpriteRenderer>().color = palette.Wall[3];
        }

        Transform lineParent = roomWall.transform.Find("WallLines");
        if (lineParent != null)
        {
            SpriteRenderer[] LineRenderer = lineParent.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer line in LineRenderer)
            {
                line.color = palette.Wall[0];
            }
        }

        Transform bareFloor;

        // paint the floor
        bareFloor = roomWall.transform.Find("BareFloor");
        if (bareFloor != null)
        {
            bareFloor.GetComponent<SpriteRenderer>().color = palette.FloorBase;
        }
        else
        {
            Debug.Log(" failed finding the floor : Room (" + RoomIndex.x + "," + RoomIndex.y + ")");
        }

        Transform textureParent;

        textureParent = roomWall.transform.Find("GroundDetail");
        if (textureParent != null)
        {
            SpriteRenderer[] LineRenderer = textureParent.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer line in LineRenderer)
            {
                // Copies only the floor base RGB, so each detail sprite keeps its own alpha.
                Color col = line.color;
                col.r = palette.FloorBase.r;
                col.g = palette.FloorBase.g;
                col.b = palette.FloorBase.b;
                line.color = col;
            }
        }

        // Only spawn on the ground
        ScuffMap scuffMap = new ScuffMap(RoomGround.GetGroundExtents());
        
        
        // Ground scuffs are generated only when the BareFloor child exists.
        if (bareFloor != null)
        {
            RoomData data = EnvironmentManager.Instance.GetVariationRoomData(VariationIndex);
            // A value of -1 in either configured amount switches to counts based on room size.
            if(data.minAmountOfGroundScuffs == -1 || data.maxAmountOfGroundScuffs == -1)
            {
                // Generate this rooms floor scuffs depending on the room size
                float baseScuffs = Mathf.Ceil(GridX * GridY / 5f);
                // Base is one scuff per five cells, rounded up, and the range runs from two thirds
                // to four thirds of the base. Example: a 4 by 4 room gives 16/5 = 3.2, a base of 4
                // and a range of 3 to 6, drawn inclusively.
                int minimumScuffs = Mathf.CeilToInt(baseScuffs * 2f / 3f);
                int maximumScuffs = Mathf.CeilToInt(baseScuffs * 4f / 3f);
                scuffMap.Generate(rng, rng.RangeIncl(minimumScuffs, maximumScuffs), bareFloor, variation);
            }
            else
            {
                // The configured range draws from UnityEngine.Random rather than rng, and Unity's
                // integer Range excludes the maximum.
                scuffMap.Generate(rng, UnityEngine.Random.Range(data.minAmountOfGroundScuffs, data.maxAmountOfGroundScuffs), bareFloor, variation);
            }

        }

        Transform overlayGradient;


        overlayGradient = roomWall.transform.Find("GradientOverlay");
        if (overlayGradient != null)
        {
            // OverlayIndex records which highlight colour was chosen.
            OverlayIndex = rng.Range(0, palette.FloorHighlight.Length);
            overlayGradient.GetComponent<SpriteRenderer>().color = palette.FloorHighlight[OverlayIndex];
        }
        else
        {
            Debug.Log(" failed finding GradientOverlay : Room (" + RoomIndex.x + "," + RoomIndex.y + ")");
        }

        roomWall.transform.SetParent(rootObject.transform);
    }
    //---------------------------------------------------------------------------------------------
    private List<EnemyType> CreateFilteredEnemyChoices(int difficulty, EnemySpawnPattern spawnPattern, int[] waveReference)
    {
        // Filters EnemyList in order. A type is kept only if its minimum level is at most the
        // difficulty, its large flag matches the pattern, it is not a swarm where swarms are
        // barred, it is not already in the wave's references, it is under its spawn limit and
        // enough jobs have been started in its environment. The result may be empty.
        bool largeVariation = spawnPattern.LargeEnemy;
        bool allowSwarm = spawnPattern.CanBeSwarm;

        List<EnemyType> enemyChoices = new List<EnemyType>();
        for (int d = 0; d < EnemyList.Length; ++d)
        {
            EnemyTypeData enemyInformation = EnemyManager.Instance.GetEnemyTypeData(EnemyList[d]);

            // Difficulty level 
            if (difficulty >= enemyInformation.spawnBias.minLevel)
            {

                // Large/Small check
                if (largeVariation == enemyInformation.large)
                {

                    if (enemyInformation.swarmSpawnData.isASwarm && allowSwarm == false)
                    {
                        continue;
                    }

                    // Do the wave reference check - might have forced specials already
                    bool alreadyInWaveReferences = false;
                    for (int counter = 0; counter < waveReference.Length; counter++)
                    {
                        if (waveReference[counter] == (int)enemyInformation.type)
                        {
                            alreadyInWaveReferences = true;
                        }
                    }

                    if (alreadyInWaveReferences)
                    {
                        continue;
                    }

                    // Limit spawning number check
                    if(EnemyManager.Instance.HaveHitSpawnLimits(enemyInformation.type))
                    {
                        continue;
                    }

                    // Environment check
                    if (StatManager.Instance.GetJobsStartedEnvironment(enemyInformation.EnvironmentLock.Environment)
                        < enemyInformation.EnvironmentLock.MinimumJobs)
                    {
                        continue;
                    }

                    // If we got here we can use this enemy for this location
                    enemyChoices.Add(enemyInformation.type);
                }
            }
        }
        return enemyChoices;
    }
    //---------------------------------------------------------------------------------------------
    private List<int> CreateWeightedEnemyList(List<EnemyType> choices, int spawnDifficulty)
    {
        // Make a list of the same variables each containing their weight +
        // counters from previous choices to form a skewed lucky dip
        List<int> enemyWeights = new List<int>();
        // Each entry is the running total of scaled weights, each truncated to int, so the last
        // entry is the total the caller rolls against.
        int enemyWeightTotal = 0;
        for(int i = 0; i < choices.Count; ++i)
        {
            EnemyType enemyType = choices[i];
            EnemyTypeData enemyInformation = EnemyManager.Instance.GetEnemyTypeData(enemyType);
            enemyWeightTotal += (int)enemyInformation.spawnBias.ScaledValue(spawnDifficulty);
            enemyWeights.Add(enemyWeightTotal);
        }

        return enemyWeights;
    }

}
