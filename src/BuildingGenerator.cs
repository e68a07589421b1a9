/*
 * Builds a job's building incrementally, one unit of work per Tick call, and Tick returns true
 * once done. Steps run in a fixed order: load the environment manager, create the building, then
 * generate floors, add hostages, traps, enemies and pickups one floor per call, then start floor
 * 0. A step method returning true means "run me again": Tick's _step-- cancels its own _step++, so
 * the same step repeats next call. The floor steps share the _count cursor, and each one's
 * finishing call resets it through the next StepStart_ method. Every random choice draws from one
 * MersenneTwister seeded with 200 for the tutorial and the job seed otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class BuildingGenerator
{
	private int _step;
	/// <summary>
	/// Floor index shared by the per-floor steps; reset to 0 before each new pass.
	/// </summary>
	private int _count;

	private GameObject _root;
	private GameObject _buildingObject;
	private Building _building;

	private JobParams _jobParams;
	private MersenneTwister _rng;
	/// <summary>
	/// Starts at the saved FloorAccumulator and goes up by one per generated floor.
	/// </summary>
	private int _enemyDifficultyFloor;
	
	/// <summary>
	/// Hostage count per floor, filled in StepStart_AddHostages and read by index in
	/// Step_AddHostages.
	/// </summary>
	private List<int> _workspace;
    private ResourceRequest m_resourceRequest;
    private bool m_managerCreated;
	
	public BuildingGenerator(GameObject root, JobParams jobParams)
	{
		_root = root;
		_jobParams = jobParams;
		
		_step = 0;
		// The tutorial seed is fixed at 200, so the tutorial layout does not depend on
		// jobParams.Seed.
		_rng = new MersenneTwister(_jobParams.Difficulty.Tutorial ? 200 : jobParams.Seed);

        m_managerCreated = false;
        m_resourceRequest = null;

		Debug.Log("---- Starting Building Generation ----");
	}

	public Building Building { get { return _building; } }
	
	public bool Tick()
	{
		// Example: when step 2 returns true, _step goes from 2 to 1 and back to 2, so the next
		// Tick generates the next floor.
		switch (_step)
		{
			case 0:
				if (Step_CreateEnvironmentManager())
				{
					_step--;
				}
				break;
			
			case 1:
				Step_CreateObjects();
				break;
			
			case 2:
				if (Step_GenerateFloors())
				{
					_step--;
				}
				break;

			// Hostages

			case 3:
				if (Step_AddHostages())
				{
					_step--;
				}
				break;
			
			// Traps
			
			case 4:
				if (Step_AddTraps())
				{
					_step--;
				}
				break;
			
			// Enemies
			
			case 5:
				if (Step_AddEnemies())
				{
					_step--;
				}
				break;
			
			// Pickups
			
			case 6:
				if (Step_AddPickups())
				{
					_step--;
				}
				break;
			
			case 7:
				Step_Finalise();
				break;
			
			default:
				// After step 7, _step is 8, so the next Tick lands here and reports completion
				// without changing _step.
				return true;
		}

		_step++;
		return false;
	}

	private bool Step_CreateEnvironmentManager()
	{
		// The resource path is the job's Environment value with "Environment" appended.
		string environmentManagerName = _jobParams.Environment + "Environment";

        // First call starts the async load; later calls wait for isDone and instantiate the asset
        // once; then it repeats until EnvironmentManager.Instance exists.
        if (m_resourceRequest == null)
        {
            m_resourceRequest = Resources.LoadAsync(environmentManagerName);
        }
        else if (!m_managerCreated)
        {
            if (m_resourceRequest.isDone)
            {
                // works for asset lookup too - from https://answers.unity.com/questions/600101/resourcesload-async-silently-failing-on-requesting.html
                GameObject.Instantiate(m_resourceRequest.asset);
                m_managerCreated = true;
            }
        }
        else
        {
            if (EnvironmentManager.Instance)
            {
                return false;
            }
        }

		return true;
	}
	
	private void Step_CreateObjects()
	{
		_buildingObject = new GameObject("Building");
		_buildingObject.transform.SetParent(_root.transform);
		_building = _buildingObject.AddComponent<Building>();
		
		_building.Initialise(_buildingObject, _jobParams);
		_building.SelectRandomStart(_rng);

		// Add prefab with parallax system on it.
		GameObject prefab = EnvironmentManager.Instance.ParallaxHolder;
		GameObject parallaxBG = GameObject.Instantiate(prefab);
		parallaxBG.transform.SetParent(_root.transform);

		_count = 0;
		
		// The difficulty counter starts from the saved shared state's floor total.
		_enemyDifficultyFloor = SaveManager.Save.SharedState.FloorAccumulator;

		EnemyManager.Instance.SetCurrentEnvironment(_jobParams.Environment);
	}
	
	/// <summary>
	/// Generates one floor per Tick; after the last one, hostage counts are prepared only for
	/// Rescue jobs.
	/// </summary>
	private bool Step_GenerateFloors()
	{
		GameObject floorObject = _building.FloorObjects[_count];
		Floor floor = floorObject.GetComponent<Floor>();
		floor.Generate(_building, _count, _rng, _building.StartingRoom);
		
		_enemyDifficultyFloor++;
		
		_count++;

		if (_count >= _building.FloorObjects.Count)
		{
			if (_jobParams.Difficulty.Type == JobType.Rescue)
			{
				StepStart_AddHostages();
			}

			return false;
		}
		else
		{
			return true;
		}
	}

	private void StepStart_AddHostages()
	{
		_count = 0;
		_workspace = new List<int>();
		
		for (int i = 0; i < _building.FloorObjects.Count; i++)
		{
			FloorHostagesDef hostagesDef = _jobParams.Difficulty.Floors[i].Hostages;
			// Example: Min 1, Max 5 and a curve value of 0.5 give round(0.5 * 4) + 1 = 3 hostages;
			// Rescue jobs get at least 1.
			int count = Mathf.RoundToInt(hostagesDef.Distribution.Evaluate(_rng.Float()) * (float)(hostagesDef.Max - hostagesDef.Min)) + hostagesDef.Min;
			
			if (_jobParams.Difficulty.Type == JobType.Rescue)
			{
				count = Mathf.Max(1, count);
			}
			
			_workspace.Add(count);
		}
	}
	
	private bool Step_AddHostages()
	{
		// Non-Rescue jobs skip hostages in a single Tick, still resetting _count for the trap
		// pass.
		if (_jobParams.Difficulty.Type != JobType.Rescue)
		{
			StepStart_AddTraps();
			return false;
		}
		
		GameObject floorObject = _building.FloorObjects[_count];
		Floor floor = floorObject.GetComponent<Floor>();
		floor.AddHostages(_workspace[_count], _rng);
		
		_count++;

		if (_count >= _building.FloorObjects.Count)
		{
			// Hostages are preloaded once, after the last floor has them.
			HostageManager.Instance.PreLoadHostages();
			
			StepStart_AddTraps();

			return false;
		}
		else
		{
			return true;
		}
	}

	private void StepStart_AddTraps()
	{
		_count = 0;
	}
	
	private bool Step_AddTraps()
	{
		GameObject floorObject = _building.FloorObjects[_count];
		Floor floor = floorObject.GetComponent<Floor>();
		floor.AddTraps(_rng);

		_count++;
		
		if (_count >= _building.FloorObjects.Count)
		{
			StepStart_AddEnemies();

			return false;
		}
		else
		{
			return true;
		}
	}

	private void StepStart_AddEnemies()
	{
		_count = 0;
	}

	private bool Step_AddEnemies()
	{
        // The environment manager is told which floor is current before that floor's enemies are
        // added.
        EnvironmentManager.Instance.SetFloor(_count);

        GameObject floorObject = _building.FloorObjects[_count];
		Floor floor = floorObject.GetComponent<Floor>();
		floor.AddEnemies(_rng);
		
		_count++;
		
		if (_count >= _building.FloorObjects.Count)
		{
			// Enemies are preloaded once, after every floor has them.
			EnemyManager.Instance.PreLoadEnemies();
			
			StepStart_AddPickups();
			
			return false;
		}
		else
		{
			return true;
		}
	}

	private void StepStart_AddPickups()
	{
		_count = 0;
	}
	
	private bool Step_AddPickups()
	{
		GameObject floorObject = _building.FloorObjects[_count];
		Floor floor = floorObject.GetComponent<Floor>();
		// Floors[_count] lines up with FloorObjects[_count] because both come from
		// Difficulty.Floors, one entry per floor.
		floor.AddPickups(_jobParams.Difficulty.Floors[_count].Items, _rng);
		
		_count++;
		
		if (_count >= _building.FloorObjects.Count)
		{
			_count = 0;
			return false;
		}
		else
		{
			return true;
		}
	}
	
	private void Step_Finalise()
	{
		// Entering floor 0 with immediate false is the last generation step.
		_building.StartFloor(0, false);
	}
}
