/*
 * Spawns a random number of cash note pickups at a point, parents them to the current room and
 * gives each a random cash value and a half-second collect delay. Notes with a DebrisBounce are
 * launched with a random vector between LaunchVectorMin and LaunchVectorMax, component by
 * component. Awake keeps one instance.
 */
using UnityEngine;

public class MoneySpawner : MonoBehaviour
{

    public static MoneySpawner Instance;

    public GameObject PaperPrefab;

    public Vector2 LaunchVectorMin;
    public Vector2 LaunchVectorMax;

    private Transform _currentRoom;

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

    public void Spawn(Vector2 SpawnPos, int MinValuePerNote, int MaxValuePerNote, int AmountToSpawnMin, int AmountToSpawnMax)
    {
        // Unity's integer Random.Range excludes the maximum, so Min 2 and Max 5 spawns 2 to 4
        // notes and equal bounds spawn exactly that many; note values on the cash line follow the
        // same rule.
        int toSpawn = Random.Range(AmountToSpawnMin, AmountToSpawnMax);

        _currentRoom = GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.RootTransform();

        if (PaperPrefab != null)
        {
            for (int i = 0; i < toSpawn; i++)
            {
                GameObject paper = Instantiate(PaperPrefab, SpawnPos, transform.rotation);
                paper.transform.SetParent(_currentRoom);
                Pickup pickup = paper.GetComponent<Pickup>();
                pickup.SetCashValue(Random.Range(MinValuePerNote, MaxValuePerNote));
                pickup.SetCollectDelay(0.5f);
                DebrisBounce debris = paper.GetComponent<DebrisBounce>();
                if (debris)
                {
                    Vector2 launchVector = new Vector2(Random.Range(LaunchVectorMin.x, LaunchVectorMax.x), Random.Range(LaunchVectorMin.y, LaunchVectorMax.y));
                    debris.Launch(SpawnPos, launchVector, Color.white);
                }
            }
        }
    }
}
