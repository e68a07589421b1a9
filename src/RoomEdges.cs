using UnityEngine;

/// <summary>
/// The four walls of a room: which hold a door or the exit elevator, set while the floor is laid
/// out, and the pieces built along them when the room is generated. A door on the north wall leads
/// to the room above and is entered heading south, so its InDirection is South.
/// </summary>
public class RoomEdges
{
    // Wall details take whole sections of one floor tile's width.
    private const float SECTION_WIDTH = 60f;

    // Half the gap a door or elevator leaves in the wall's collision.
    private const float ENTRANCE_HALF_WIDTH = 48f;
    private const float BIG_ENTRANCE_HALF_WIDTH = 96f;

    // WallCollision.SetSize counts 32-unit tiles.
    private const float COLLISION_TILE = 32f;

    // One blank section in this many gets a scuff.
    private const int WALL_SCUFF_CHANCE = 4;

    private Room _room;

    // Indexed by (int)Direction.
    private EdgeDetail.TypeMode[] _entrances;
    private int[] _entranceTypes;
    private bool[] _testedDoors;

    public RoomEdges(Room room)
    {
        _room = room;
        _entrances = new EdgeDetail.TypeMode[4];
        _entranceTypes = new int[4];
        _testedDoors = new bool[4];

        for (int i = 0; i < 4; i++)
        {
            _entrances[i] = EdgeDetail.TypeMode.Blank;
            _entranceTypes[i] = -1;
        }
    }

    //---------------------------------------------------------------------------------------------
    public bool WantsDoorInDirection(Direction dir)
    {
        return _entrances[(int)dir] == EdgeDetail.TypeMode.Door;
    }
    //---------------------------------------------------------------------------------------------
    public bool HaveTestedDoorInDirection(Direction dir)
    {
        return _testedDoors[(int)dir];
    }
    //---------------------------------------------------------------------------------------------
    public void SetTestedDoorInDirection(Direction dir)
    {
        _testedDoors[(int)dir] = true;
    }
    //---------------------------------------------------------------------------------------------
    ///<summary>Puts a door in the middle of the wall facing dir. The extra door pass can pick an
    ///         edge that already has one; that door is kept and no number is drawn.</summary>
    //---------------------------------------------------------------------------------------------
    public void AddDoor(Direction dir, MersenneTwister rng)
    {
        if (_entrances[(int)dir] == EdgeDetail.TypeMode.Door)
        {
            return;
        }

        _entrances[(int)dir] = EdgeDetail.TypeMode.Door;
        _entranceTypes[(int)dir] = PickEntranceType(false, rng);
    }
    //---------------------------------------------------------------------------------------------
    public void AddElevator(Direction dir, MersenneTwister rng)
    {
        _entrances[(int)dir] = EdgeDetail.TypeMode.Elevator;
        _entranceTypes[(int)dir] = PickEntranceType(true, rng);
    }
    //---------------------------------------------------------------------------------------------
    ///<summary>Builds each wall: its door or elevator, the wall details in the sections left over,
    ///         and the collision on either side of the entrance. Doors and elevators are added to
    ///         the room's lists here.</summary>
    //---------------------------------------------------------------------------------------------
    public void Generate(GameObject root, PaletteDef palette, MersenneTwister rng, int variation, RoomWalls walls, Room room)
    {
        RoomData data = EnvironmentManager.Instance.GetVariationRoomData(variation);
        walls.SetFloorBounds(room.BoundsMin, room.BoundsMax);

        for (int i = 0; i < 4; i++)
        {
            GenerateWall((Direction)i, root, palette, rng, data, walls, room);
        }
    }

    //---------------------------------------------------------------------------------------------
    ///<summary>A random prefab of DoorTypePrefabs holding a Door (or an Elevator); -1 when there is
    ///         none.</summary>
    //---------------------------------------------------------------------------------------------
    private int PickEntranceType(bool elevator, MersenneTwister rng)
    {
        RoomData data = EnvironmentManager.Instance.GetVariationRoomData(_room.VariationIndex);
        GameObject[] prefabs = data.DoorTypePrefabs;

        int count = 0;
        int[] choices = new int[prefabs.Length];
        for (int i = 0; i < prefabs.Length; i++)
        {
            bool fits = elevator ? prefabs[i].GetComponent<Elevator>() != null : prefabs[i].GetComponent<Door>() != null;
            if (fits)
            {
                choices[count] = i;
                count++;
            }
        }

        if (count == 0)
        {
            Debug.LogError("No " + (elevator ? "elevator" : "door") + " in DoorTypePrefabs of " + data.gameObject.name);
            return -1;
        }

        return choices[rng.Range(0, count)];
    }
    //---------------------------------------------------------------------------------------------
    private void GenerateWall(Direction dir, GameObject root, PaletteDef palette, MersenneTwister rng, RoomData data, RoomWalls walls, Room room)
    {
        // "along" runs west to east on the north and south walls and south to north on the others;
        // "line" is where the wall meets the floor.
        bool horizontal = dir.IsNS();
        float start = horizontal ? walls.FloorMin.x : walls.FloorMin.y;
        float end = horizontal ? walls.FloorMax.x : walls.FloorMax.y;
        float middle = (start + end) * 0.5f;
        float line;
        switch (dir)
        {
            case Direction.North: line = walls.FloorMax.y; break;
            case Direction.East: line = walls.FloorMax.x; break;
            case Direction.South: line = walls.FloorMin.y; break;
            default: line = walls.FloorMin.x; break;
        }

        // The entrance
        EdgeDetail.TypeMode entrance = _entrances[(int)dir];
        int entranceType = _entranceTypes[(int)dir];
        float gapHalfWidth = 0f;

        if (entrance != EdgeDetail.TypeMode.Blank && entranceType >= 0)
        {
            GameObject entranceObject = GameObject.Instantiate(data.DoorTypePrefabs[entranceType],
                WallPoint(horizontal, line, middle), root.transform.rotation);
            entranceObject.transform.SetParent(root.transform);

            if (entrance == EdgeDetail.TypeMode.Door)
            {
                Door door = entranceObject.GetComponent<Door>();
                door.Initialise(dir.Opposite(), palette.Door);
                room.Doors.Add(door);
                gapHalfWidth = ENTRANCE_HALF_WIDTH;
            }
            else
            {
                Elevator elevator = entranceObject.GetComponent<Elevator>();
                elevator.Initialise(dir.Opposite(), palette.Door);
                room.Elevators.Add(elevator);
                gapHalfWidth = elevator.m_isBigElevator ? BIG_ENTRANCE_HALF_WIDTH : ENTRANCE_HALF_WIDTH;
            }
        }

        // The details, in whole sections centred on the wall. Sections the entrance's gap touches
        // are left to it.
        int sectionCount = Mathf.FloorToInt((end - start) / SECTION_WIDTH);
        float firstSection = middle - sectionCount * SECTION_WIDTH * 0.5f;
        EdgeDetail[] details = new EdgeDetail[sectionCount];

        for (int s = 0; s < sectionCount; s++)
        {
            details[s] = new EdgeDetail();
            details[s].ScuffIndex = -1;
            float sectionMin = firstSection + s * SECTION_WIDTH;
            if (gapHalfWidth > 0f && sectionMin < middle + gapHalfWidth && sectionMin + SECTION_WIDTH > middle - gapHalfWidth)
            {
                details[s].Mode = entrance;
                details[s].Index = entranceType;
            }
        }

        for (int s = 0; s < sectionCount; s++)
        {
            EdgeDetail detail = details[s];
            if (detail.Mode != EdgeDetail.TypeMode.Invalid)
            {
                continue;
            }

            float along = firstSection + (s + 0.5f) * SECTION_WIDTH;
            bool roomForTwo = s + 1 < sectionCount && details[s + 1].Mode == EdgeDetail.TypeMode.Invalid;

            // A third each: blank, one section, two sections (when the next one is free).
            int pick = rng.Range(0, 3);

            if (pick == 2 && roomForTwo && data.EdgeDetailSize2Prefabs.Length > 0)
            {
                detail.Mode = EdgeDetail.TypeMode.Size2;
                detail.Index = rng.Range(0, data.EdgeDetailSize2Prefabs.Length);
                details[s + 1] = detail;
                AddDetail(data.EdgeDetailSize2Prefabs[detail.Index], dir, horizontal, line, along + SECTION_WIDTH * 0.5f, root, palette, walls);
            }
            else if (pick >= 1 && data.EdgeDetailSize1Prefabs.Length > 0)
            {
                detail.Mode = EdgeDetail.TypeMode.Size1;
                detail.Index = rng.Range(0, data.EdgeDetailSize1Prefabs.Length);
                AddDetail(data.EdgeDetailSize1Prefabs[detail.Index], dir, horizontal, line, along, root, palette, walls);
            }
            else
            {
                detail.Mode = EdgeDetail.TypeMode.Blank;
                if (data.WallScuffs.Length > 0 && rng.Range(0, WALL_SCUFF_CHANCE) == 0)
                {
                    detail.ScuffIndex = rng.Range(0, data.WallScuffs.Length);
                    AddScuff(data.WallScuffs[detail.ScuffIndex], dir, horizontal, line, along, root, palette, walls);
                }
            }
        }

        // The collision, either side of the entrance's gap
        if (data.EdgeCollisionPrefab != null)
        {
            if (gapHalfWidth > 0f)
            {
                AddCollision(data.EdgeCollisionPrefab, horizontal, line, start, middle - gapHalfWidth, root);
                AddCollision(data.EdgeCollisionPrefab, horizontal, line, middle + gapHalfWidth, end, root);
            }
            else
            {
                AddCollision(data.EdgeCollisionPrefab, horizontal, line, start, end, root);
            }
        }
    }
    //---------------------------------------------------------------------------------------------
    private Vector2 WallPoint(bool horizontal, float line, float along)
    {
        return horizontal ? new Vector2(along, line) : new Vector2(line, along);
    }
    //---------------------------------------------------------------------------------------------
    ///<summary>On the north wall, the face we see, a piece aligned down from the ceiling goes to
    ///         the top of the wall; every other piece sits on the floor line.</summary>
    //---------------------------------------------------------------------------------------------
    private void AddDetail(GameObject prefab, Direction dir, bool horizontal, float line, float along, GameObject root, PaletteDef palette, RoomWalls walls)
    {
        Vector2 position = WallPoint(horizontal, line, along);
        EdgeDetailDef def = prefab.GetComponent<EdgeDetailDef>();
        if (dir == Direction.North && def != null && def.verticalAlign == EdgeDetailDef.VerticalAlign.DownFromCeiling)
        {
            position.y += walls.NorthWallHeight;
        }

        GameObject piece = GameObject.Instantiate(prefab, position, root.transform.rotation);
        piece.transform.SetParent(root.transform);

        foreach (Window window in piece.GetComponentsInChildren<Window>())
        {
            window.Initialise(palette.WindowLight);
        }
        foreach (WallLight wallLight in piece.GetComponentsInChildren<WallLight>())
        {
            wallLight.Initialise(palette.WallLight);
        }
        foreach (LightColourer colourer in piece.GetComponentsInChildren<LightColourer>())
        {
            colourer.SetColour(palette.WallLight);
        }
    }
    //---------------------------------------------------------------------------------------------
    private void AddScuff(Sprite sprite, Direction dir, bool horizontal, float line, float along, GameObject root, PaletteDef palette, RoomWalls walls)
    {
        Vector2 position = WallPoint(horizontal, line, along);
        if (dir == Direction.North)
        {
            position.y += walls.NorthWallHeight * 0.5f;
        }

        GameObject scuff = new GameObject("WallScuff");
        scuff.transform.SetParent(root.transform);
        scuff.transform.position = position;

        SpriteRenderer scuffSprite = scuff.AddComponent<SpriteRenderer>();
        scuffSprite.sprite = sprite;
        scuffSprite.color = palette.WallDecorations;
        scuffSprite.sortingLayerName = "RoomWallDetails";
    }
    //---------------------------------------------------------------------------------------------
    private void AddCollision(GameObject prefab, bool horizontal, float line, float from, float to, GameObject root)
    {
        if (to <= from)
        {
            return;
        }

        Quaternion rotation = horizontal ? root.transform.rotation : Quaternion.Euler(0f, 0f, 90f);
        GameObject edge = GameObject.Instantiate(prefab, WallPoint(horizontal, line, (from + to) * 0.5f), rotation);
        edge.transform.SetParent(root.transform);

        WallCollision wallCollision = edge.GetComponent<WallCollision>();
        if (wallCollision)
        {
            wallCollision.SetSize(Mathf.CeilToInt((to - from) / COLLISION_TILE));
        }
    }
}
