/*
 * Holds one room set's inspector-assigned data: layouts, prefabs, palettes, enemy types, wave
 * definitions, grid size and tuning values. Its one method, GetNamedItem, looks up a prefab by
 * name in one of three prefab arrays.
 */
using System.Linq;

using UnityEngine;

public class RoomData : MonoBehaviour
{
    [Space(5)]
    [Tooltip("EMPTY = 0 \nHOLE = 2 \nPICKUP SPAWN = 3 \nHOSTAGE SPAWN = 4 \nOBSTACLE = 6 \nOBSTACLE RANDOM = 7 \nENEMY SPAWN = 8 \nENEMY SPAWN RANDOM = 9")]
    public RoomLayout[] Layouts;

    [Space(5)]
    public RoomPrefab[] Prefabs;

    [Space(5)]
    public PaletteDef[] RoomPalettes;

    [Space(5)]
    [Header("Prefabs")]
    public GameObject[] RoomWallPrefabs;
    public Sprite BlankingSheetSprite;
    public GameObject[] EdgeDetailSize1Prefabs;
    public GameObject[] EdgeDetailSize2Prefabs;
    public GameObject[] PropPrefabs;
    public GameObject EdgeCollisionPrefab;
    public GameObject[] DoorTypePrefabs;
    public GameObject ScuffSpawnerScuff;
    public Sprite[] GroundScuffs;
    public Sprite[] WallScuffs;

    [Space(5)]
    [Header("Enemies")]
    public EnemyType[] EnemyList;

    [Space(5)]
    [Header("Spawn Wave Definitions")]
    public EnemyWaveDef[] WaveDefinitions;


    [Tooltip("Wave definitions only used in the tutorial mission DON'T ASSIGN STUFF HERE")]
    public EnemyWaveDef[] TutorialWaveDefinitions;

    [Space(5)]
    [Header("Data")]
    public int GridX = 12;
    public int GridY = 6;

    [Space(5)]
    public float SwarmRadiusScale = 1f;
    public float HeatMultiplier = 1f;

    [Space(5)]
    public int MinParallaxLayer = -1;
    public int MaxParallaxLayer = -1;

    [Tooltip("Select -1 for default option")]
    public int minAmountOfGroundScuffs = -1;
    public int maxAmountOfGroundScuffs = -1;

    public enum DataType { WallPrefab, EdgeDetails, Props };
    /// <summary>
    /// Returns the first prefab in the chosen category whose name equals the given name, or null
    /// when the list is empty or nothing matches.
    /// </summary>
    public GameObject GetNamedItem(string name, DataType type)
    {
        GameObject[] search = null;
        switch (type)
        {
            case DataType.WallPrefab:
                search = RoomWallPrefabs;
                break;

            case DataType.EdgeDetails:
                // Builds a new combined array on each call, with size-1 details before size-2
                // ones, so a name found in both lists returns the size-1 prefab.
                search = EdgeDetailSize1Prefabs.Concat(EdgeDetailSize2Prefabs).ToArray();
                break;

            case DataType.Props:
                search = PropPrefabs;
                break;               
        }

        if (search.Length == 0)
        {
            Debug.Log("search list " + type.ToString() + " in " + gameObject.name + " is empty");
            return null;
        }

        // Linear scan using exact, case-sensitive string comparison on the object's name.
        for (int i = 0; i < search.Length; i++)
        {
            if (search[i].name == name)
            {
                return search[i];
            }
        }

        // Falls through to null after logging a warning rather than throwing.
        Debug.LogWarning("GetNamedItem can't find " + name + " of type " + type.ToString() + " in " + gameObject.name + " so you're about to get an assert");
        return null;
    }

}
