using UnityEngine;

/// <summary>
/// A place in a room where a pickup can wait; the room fills in the type and shell when it picks
/// this spawn, and the pickup marks it collected.
/// </summary>
public class PickupSpawn
{
    public Vector2 position;
    public int type;
    public bool shell;
    public bool collected;

    public PickupSpawn(Vector2 position, int type)
    {
        this.position = position;
        this.type = type;
        shell = false;
        collected = false;
    }
}
