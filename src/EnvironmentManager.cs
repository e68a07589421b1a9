/*
 * Keeps one persistent instance that holds weighted room-variation tables for each floor. SetFloor
 * must run first: it picks and clamps the floor index, sums the weights and resets each
 * variation's remaining spawn count. GetVariationIndex then draws from the weights and uses up
 * those counts, while GetVariationRoomData and GetFixedEntranceVariation read the same floor's
 * table.
 */
using UnityEngine;

public class EnvironmentManager : MonoBehaviour
{
    public static EnvironmentManager Instance;

    public FloorVariationData[] FloorVariations; // each floor has their own set of variations to use
    
    public GameObject ParallaxHolder;

    public JobEndGraphicSet EndGraphics;

    [Space(10)]
    [Header("Hostages")]
    public GameObject[] HostagePrefabs;

    [Space(10)]
    [Header("Audio")]
    public GameObject[] AudioGroupPrefabs;

    [Space(10)]
    [Header("Enemy Reward Modifiers")]
    public float EnemyCashRewardModifier = 1.0f;
    public float EnemyXPRewardModifier = 1.0f;

    public int CurrentFloor { get; private set; }

    /// <summary>
    /// Sum of the current floor's weights, rebuilt by each SetFloor call.
    /// </summary>
    private int m_TotalWeight = 0;

    /// <summary>
    /// Remaining spawns per variation, refilled from SpawnHardLimit on each SetFloor call.
    /// </summary>
    private int[] m_VariationUseCount;

    private void Awake()
    {
        // A second instance destroys its own GameObject, so the first instance stays the one that
        // persists.
        if (Instance && Instance != this)
        {
            DestroyImmediate(this.gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(this);
        }
    }

    private void Start()
    {
        if(AudioGroupPrefabs.Length > 0)
        {
            foreach (GameObject i in AudioGroupPrefabs)
            {
                GameObject audioGroup = Instantiate(i);
                audioGroup.transform.SetParent(this.transform);
            }
        }
    }

    public void SetFloor(int Floor)
    {
        CurrentFloor = Floor;

        // NOTE: Some floors don't have their variations defined yet,
        // so to prevent crashiness we fallback to the previous one.
        if (CurrentFloor >= FloorVariations.Length)
        {
            // The index is clamped only from above; with three floor entries, a request for floor
            // 5 uses index 2.
            CurrentFloor = FloorVariations.Length - 1;
        }

        Debug.Log(" Setting EnvironmentManager floor index " + Floor + " (array limited to " + (FloorVariations.Length - 1) + ")");

        m_TotalWeight = 0;

        for (int i = 0; i < FloorVariations[CurrentFloor].Variations.Length; ++i)
        {
            m_TotalWeight += FloorVariations[CurrentFloor].Variations[i].Weight;
        }

        m_VariationUseCount = new int[FloorVariations[CurrentFloor].Variations.Length];
        for (int i = 0; i < m_VariationUseCount.Length; ++i)
        {
            m_VariationUseCount[i] = FloorVariations[CurrentFloor].Variations[i].SpawnHardLimit;
        }
    }

    public int GetVariationIndex(MersenneTwister rng)
    {
        if(m_TotalWeight == 0)
            Debug.LogWarning("m_TotalWeight = 0 in Environment Manager");

        // Makes up to ten draws and takes the first variation that still has spawns left. If all
        // ten land on used-up variations, it returns 0 without using up any of its count.
        for(int tryCount = 0;tryCount < 10;++tryCount)
        {
            int markerIndex = rng.Range(0, m_TotalWeight);

            int variation = FindVariationAtWeight(markerIndex);
            if(m_VariationUseCount[variation] > 0)
            {
                m_VariationUseCount[variation] -= 1;
                return variation;
            }
        }

        return 0;
    }

    public RoomData GetVariationRoomData(int variation)
    {
        return FloorVariations[CurrentFloor].Variations[variation].Data;
    }

    /// <summary>
    /// Returns the first variation marked ForceAsEntrance on the current floor, or -1 if there is
    /// none.
    /// </summary>
    public int GetFixedEntranceVariation()
    {
        for (int i = 0; i < FloorVariations[CurrentFloor].Variations.Length; ++i)
        {
            if (FloorVariations[CurrentFloor].Variations[i].ForceAsEntrance)
            {
                return i;
            }
        }

        return -1;
    }

    public void NoLongerNeeded()
    {
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Walks the running total of weights. With weights 100, 50 and 50, a marker of 120 fails
    /// against 100 and passes against 150, so it returns 1. A marker at or beyond the total returns
    /// 0.
    /// </summary>
    int FindVariationAtWeight(int marker)
    {
        int currentMin = 0;

        for(int index = 0;index < FloorVariations[CurrentFloor].Variations.Length; index++)
        {
            currentMin += FloorVariations[CurrentFloor].Variations[index].Weight;
            if(marker < currentMin)
            {
                return index;
            }
        }

        return 0;
    }
}

[System.Serializable]
public class FloorVariationData
{
    public EnvironmentVariationData[] Variations;
}

[System.Serializable]
public class EnvironmentVariationData
{
    public string Name;

    [Tooltip("Will this variation always be the entrance?")]
    public bool ForceAsEntrance;

    public RoomData Data;

    [Space(5)]
    [Header("Data")]
    [Tooltip("How likely this variation is to spawn")]
    public int Weight = 100;

    [Tooltip("Does this variation have a hard limit on number of spawns?")]
    public int SpawnHardLimit = 100;
}
