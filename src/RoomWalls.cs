using UnityEngine;

/// <summary>
/// On a room's wall prefab: where the four walls meet the floor, in the room's space.
/// </summary>
public class RoomWalls : MonoBehaviour
{
    [Tooltip("Height of the north wall's face; wall details that hang from the ceiling go this far above the floor line")]
    public float NorthWallHeight = 96f;

    public Vector2 FloorMin { get; private set; }
    public Vector2 FloorMax { get; private set; }

    /// <summary>
    /// Set from the room's bounds when its edges are built.
    /// </summary>
    public void SetFloorBounds(Vector2 min, Vector2 max)
    {
        FloorMin = min;
        FloorMax = max;
    }

    /// <summary>
    /// The point of the given wall nearest to Position, kept between the wall's ends; e.g. North with
    /// a floor from (-360,-180) to (360,180) turns (500,400) into (360,180).
    /// </summary>
    public Vector2 GetNearestPointOnWall(Direction Dir, Vector2 Position)
    {
        Vector2 origin = transform.position;
        Vector2 min = origin + FloorMin;
        Vector2 max = origin + FloorMax;

        switch (Dir)
        {
            case Direction.North: return new Vector2(Mathf.Clamp(Position.x, min.x, max.x), max.y);
            case Direction.East:  return new Vector2(max.x, Mathf.Clamp(Position.y, min.y, max.y));
            case Direction.South: return new Vector2(Mathf.Clamp(Position.x, min.x, max.x), min.y);
            case Direction.West:  return new Vector2(min.x, Mathf.Clamp(Position.y, min.y, max.y));
            default: Debug.LogError("Invalid direction for GetNearestPointOnWall"); return Position;
        }
    }
}
