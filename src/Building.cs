/*
 * Holds a job's floors and moves the player through them. Initialise creates one empty Floor
 * object per floor in the difficulty settings, and SelectRandomStart picks the starting room.
 * StartFloor leaves the current floor and enters another, updating hostages, HUD and camera.
 * StartNextFloor advances by one and reports whether the last floor has been passed, recording a
 * cleared job only if every floor was cleared.
 */
using System.Collections.Generic;
using UnityEngine;


public class Building : MonoBehaviour
{
    /// <summary>
    /// Assigned by SelectRandomStart and passed to each floor when it is generated.
    /// </summary>
    public IntVector2 StartingRoom { get; set; }
    public List<GameObject> FloorObjects { get; set; }
    public Floor CurrentFloor { get; set; }
    /// <summary>
    /// Delegates to CurrentFloor, so it has no value to give before the first StartFloor.
    /// </summary>
    public Room CurrentRoom { get { return CurrentFloor.CurrentRoom; } }

    private int _floorIndex;
    /// <summary>
    /// Set true in Start and turned false in StartFloor whenever the floor being left was not
    /// cleared.
    /// </summary>
    private bool _clearedEveryFloor;

    private void Start()
    {
        _floorIndex = 0;
        _clearedEveryFloor = true;
    }

    private void Update()
    {
        
    }

    public JobParams JobParams { get; private set; }
    public bool IsTutorial { get; private set; }

    // Map tiers
    public bool MapShowsHostages { get; set; }
    public bool MapShowsItems { get; set; }
    public bool MapShowsTraps { get; set; }
    public bool MapShowsAllRooms { get; set; }

    public void Initialise(GameObject buildingRoot, JobParams jobParams)
    {
        JobParams = jobParams;

        IsTutorial = JobParams.Difficulty.Tutorial;

        if (IsTutorial)
        {
            Debug.Log("-------------- generating tutorial --------------");
        }

        // Floor objects are named "floor0", "floor1" and so on, are parented under buildingRoot,
        // and stay empty until BuildingGenerator generates them.
        FloorObjects = new List<GameObject>(jobParams.Difficulty.Floors.Length);

        for (int i = 0; i < jobParams.Difficulty.Floors.Length; i++)
        {
            GameObject floorGO = new GameObject("floor" + i);
            floorGO.transform.SetParent(buildingRoot.transform);
            floorGO.AddComponent<Floor>();

            FloorObjects.Add(floorGO);
        }

        EnemyManager.Instance.ResetEnemiesForBuilding();
        PickupManager.Instance.ResetPickupsForBuilding();
    }

    public void SelectRandomStart(MersenneTwister rng)
    {
        if (IsTutorial)
        {
            // The tutorial always starts in room (2, 4); other jobs draw each coordinate from
            // rng.Range(1, 5).
            StartingRoom = new IntVector2(2, 4);
        }
        else
        {
            StartingRoom = new IntVector2(rng.Range(1, 5), rng.Range(1, 5));
        }
    }

    public void StartFloor(int floorIndex, bool immediate)
    {
        // Leaving the previous floor checks its cleared state before CurrentFloor is replaced.
        if (CurrentFloor)
        {
            CurrentFloor.OnLeaveFloor();

            if (!CurrentFloor.IsCleared)
            {
                _clearedEveryFloor = false;
            }
        }

        _floorIndex = floorIndex;
        CurrentFloor = FloorObjects[floorIndex].GetComponent<Floor>();
        CurrentFloor.TurnOn();

        HostageManager.Instance.OnBeginFloor(CurrentFloor);
        FloorClearedHUD.Instance.SwitchOff(true);
        
        // Rooms are entered before the HUD and camera update, and the camera moves to the room
        // with no transition direction.
        CurrentFloor.CurrentRoom.OnEnter(immediate);

        // update level number display
        LevelNameHUD.Instance.SetLevel(floorIndex + 1, JobParams.Difficulty.Floors.Length);

        // update camera...
        CameraMover.Instance.MoveToRoom(CurrentFloor.CurrentRoom, 0, Vector3.zero, Direction.Invalid, false);
        
        // ready up the ghost etc.
        PlayerGhostControls.Instance.EndFloorTransition();
    }

    public bool StartNextFloor()
    {
        // The shared floor counter advances even when no further floor exists.
        GameGlobals.Instance.SharedState.AdvanceAFloor();

        // Example: with 3 floors and _floorIndex 2, 3 >= 3, so it returns true without starting a
        // floor.
        if (_floorIndex + 1 >= JobParams.Difficulty.Floors.Length)
        {
            // if the player cleared all the floors and gets to the end
            // then they count as having cleared the job

            if (!IsTutorial && _clearedEveryFloor && CurrentFloor.IsCleared)
            {
                // The last floor's cleared state is checked here because StartFloor only checks
                // floors as they are left.
                StatManager.Instance.RegisterJobCleared();
            }

            return true;
        }
        else
        {
            StartFloor(_floorIndex + 1, false);
            return false;
        }
    }

    /// <summary>
    /// Returns null on the top floor, otherwise the Floor one index up.
    /// </summary>
    public Floor GetFloorAbove()
    {
        if (_floorIndex + 1 >= JobParams.Difficulty.Floors.Length)
        {
            return null;
        }
        else
        {
            return FloorObjects[_floorIndex + 1].GetComponent<Floor>();
        }
    }
}
