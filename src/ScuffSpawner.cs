/*
 * With probability SpawnChance, spawns a floor scuff at a point the current room's IsInsideRoom
 * check accepts with a -64 argument, parents it to that room and registers it through
 * AddFloorScuff. Awake keeps one instance and destroys later copies.
 */
using UnityEngine;

public class ScuffSpawner : MonoBehaviour
{

    public static ScuffSpawner Instance;

    public GameObject ScuffPrefab;

    [Range(0f, 1f)]
    public float SpawnChance;

    private void Awake()
    {
        if ((bool)Instance && Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }

        Instance = this;
    }

    // Use this for initialization
    void Start()
    {

    }

    public void Spawn(Vector2 SpawnPos)
    {
        // When the random roll is at or above SpawnChance, no scuff is spawned.
        if (Random.value >= SpawnChance)
        {
            return;
        }

        if (!GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.IsInsideRoom(SpawnPos, -64f))
        {
            return;
        }

        GameObject scuff = Instantiate(ScuffPrefab, SpawnPos, transform.rotation);
        scuff.transform.SetParent(GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.RootTransform());

        GameGlobals.Instance.CurrentRoom.AddFloorScuff(scuff);
    }
}
