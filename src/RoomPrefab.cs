using UnityEngine;

/// <summary>
/// A hand-made room: its own floor size and named wall, and markers for what goes where. The
/// markers are only read; the room is built from the pieces of the RoomData it is used with.
/// </summary>
public class RoomPrefab : MonoBehaviour
{
    [Tooltip("Corners of the floor around the room's centre; they replace the size from the grid")]
    public Vector2 BoundsMin;
    public Vector2 BoundsMax;

    [Tooltip("Name of a prefab in the RoomData's RoomWallPrefabs")]
    public string WallPrefab;

    [Space(5)]
    [Tooltip("Each marker is named after a prefab in the RoomData's PropPrefabs")]
    public Transform[] Props;

    [Space(5)]
    public Transform[] EnemySpawns;
    public Transform[] RandomEnemySpawns;
    public Transform[] PickupSpawns;
    public Transform[] HostageSpawns;
}
