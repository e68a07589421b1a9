using UnityEngine;

/// <summary>
/// The floor of a room: GridX by GridY tiles of 60 units around the room's centre, filled from a
/// layout or from a hand-made room's markers. The spawn points found are handed to the room.
/// </summary>
public class RoomGround
{
    public const float TILE_SIZE = 60f;

    private Room _room;

    // What each tile ended up holding; a random obstacle that was not placed reads EMPTY.
    private RoomLayout.Tile[,] _tiles;

    public RoomGround(Room room)
    {
        _room = room;
        _tiles = new RoomLayout.Tile[room.GridX, room.GridY];
    }

    //---------------------------------------------------------------------------------------------
    ///<summary>Reads the layout tile by tile, south row first and west to east, so the numbers
    ///         drawn from rng come in the same order every time.</summary>
    //---------------------------------------------------------------------------------------------
    public void Generate(GameObject root, PaletteDef palette, MersenneTwister rng, int variation, RoomLayout layout)
    {
        RoomData data = EnvironmentManager.Instance.GetVariationRoomData(variation);

        for (int y = 0; y < _room.GridY; y++)
        {
            for (int x = 0; x < _room.GridX; x++)
            {
                RoomLayout.Tile tile = layout.GetTile(x, y);
                Vector2 position = GetPosition(x, y);

                switch (tile)
                {
                    case RoomLayout.Tile.EMPTY:
                    case RoomLayout.Tile.HOLE:
                        break;

                    case RoomLayout.Tile.OBSTACLE_RANDOM:
                        // Half of them stay empty floor.
                        if (rng.Range(0, 2) == 0 || !AddProp(root, palette, rng, data, position))
                        {
                            tile = RoomLayout.Tile.EMPTY;
                        }
                        break;

                    case RoomLayout.Tile.OBSTACLE:
                        if (!AddProp(root, palette, rng, data, position))
                        {
                            tile = RoomLayout.Tile.EMPTY;
                        }
                        break;

                    case RoomLayout.Tile.PICKUP_SPAWN:
                        _room.AddPickupSpawn(position);
                        break;

                    case RoomLayout.Tile.HOSTAGE_SPAWN:
                        _room.AddHostageSpawn(rng, position);
                        break;

                    case RoomLayout.Tile.ENEMY_SPAWN:
                        _room.AddEnemySpawn(rng, position, false);
                        break;

                    case RoomLayout.Tile.ENEMY_SPAWN_RANDOM:
                        _room.AddEnemySpawn(rng, position, true);
                        break;

                    default:
                        Debug.LogWarning("Unknown tile " + (int)tile + " at " + x + "," + y + " in a layout of " + data.gameObject.name);
                        tile = RoomLayout.Tile.EMPTY;
                        break;
                }

                _tiles[x, y] = tile;
            }
        }
    }
    //---------------------------------------------------------------------------------------------
    ///<summary>Builds the room's RoomPrefab: a prop of this RoomData for each named marker, then
    ///         the spawn points, each list in its own order.</summary>
    //---------------------------------------------------------------------------------------------
    public void GenerateFromPrefab(GameObject root, PaletteDef palette, MersenneTwister rng, int variation, Room room)
    {
        RoomData data = EnvironmentManager.Instance.GetVariationRoomData(variation);
        RoomPrefab prefab = room.RoomPrefab;
        Vector2 origin = prefab.transform.position;

        foreach (Transform marker in prefab.Props)
        {
            // GetNamedItem logs a name it can't find.
            GameObject propPrefab = data.GetNamedItem(marker.name, RoomData.DataType.Props);
            if (propPrefab != null)
            {
                Vector2 position = (Vector2)marker.position - origin;
                PlaceProp(root, palette, propPrefab, position);
                MarkTile(position, RoomLayout.Tile.OBSTACLE);
            }
        }

        foreach (Transform marker in prefab.EnemySpawns)
        {
            room.AddEnemySpawn(rng, (Vector2)marker.position - origin, false);
        }

        foreach (Transform marker in prefab.RandomEnemySpawns)
        {
            room.AddEnemySpawn(rng, (Vector2)marker.position - origin, true);
        }

        foreach (Transform marker in prefab.PickupSpawns)
        {
            Vector2 position = (Vector2)marker.position - origin;
            room.AddPickupSpawn(position);
            MarkTile(position, RoomLayout.Tile.PICKUP_SPAWN);
        }

        foreach (Transform marker in prefab.HostageSpawns)
        {
            Vector2 position = (Vector2)marker.position - origin;
            room.AddHostageSpawn(rng, position);
            MarkTile(position, RoomLayout.Tile.HOSTAGE_SPAWN);
        }
    }
    //---------------------------------------------------------------------------------------------
    ///<summary>True for floor with nothing on it: empty tiles and enemy spawns. Off the grid is
    ///         never blank.</summary>
    //---------------------------------------------------------------------------------------------
    public bool IsTileBlank(int x, int y)
    {
        if (x < 0 || x >= _room.GridX || y < 0 || y >= _room.GridY)
        {
            return false;
        }

        RoomLayout.Tile tile = _tiles[x, y];
        return tile == RoomLayout.Tile.EMPTY || tile == RoomLayout.Tile.ENEMY_SPAWN || tile == RoomLayout.Tile.ENEMY_SPAWN_RANDOM;
    }
    //---------------------------------------------------------------------------------------------
    ///<summary>The middle of a tile in the room's space; with GridX 12 and GridY 6, tile (0,0) is
    ///         at (-330,-150) and tile (11,5) at (330,150).</summary>
    //---------------------------------------------------------------------------------------------
    public Vector2 GetPosition(int x, int y)
    {
        return new Vector2((x + 0.5f - _room.GridX * 0.5f) * TILE_SIZE,
                           (y + 0.5f - _room.GridY * 0.5f) * TILE_SIZE);
    }
    //---------------------------------------------------------------------------------------------
    ///<summary>The floor's area in the room's space, from the room's bounds, so a hand-made room
    ///         gives its own size.</summary>
    //---------------------------------------------------------------------------------------------
    public Rect GetGroundExtents()
    {
        return new Rect(_room.BoundsMin, _room.BoundsMax - _room.BoundsMin);
    }

    //---------------------------------------------------------------------------------------------
    private bool AddProp(GameObject root, PaletteDef palette, MersenneTwister rng, RoomData data, Vector2 position)
    {
        if (data.PropPrefabs.Length == 0)
        {
            return false;
        }

        PlaceProp(root, palette, data.PropPrefabs[rng.Range(0, data.PropPrefabs.Length)], position);
        return true;
    }
    //---------------------------------------------------------------------------------------------
    private void PlaceProp(GameObject root, PaletteDef palette, GameObject prefab, Vector2 position)
    {
        GameObject prop = GameObject.Instantiate(prefab, position, root.transform.rotation);
        prop.transform.SetParent(root.transform);

        foreach (LightColourer colourer in prop.GetComponentsInChildren<LightColourer>())
        {
            colourer.SetColour(palette.WallLight);
        }
    }
    //---------------------------------------------------------------------------------------------
    private void MarkTile(Vector2 position, RoomLayout.Tile tile)
    {
        int x = Mathf.FloorToInt(position.x / TILE_SIZE + _room.GridX * 0.5f);
        int y = Mathf.FloorToInt(position.y / TILE_SIZE + _room.GridY * 0.5f);
        if (x >= 0 && x < _room.GridX && y >= 0 && y < _room.GridY)
        {
            _tiles[x, y] = tile;
        }
    }
}
