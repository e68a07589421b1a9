using UnityEngine;

/// <summary>
/// A place in a room where a hostage can be held; hostage indexes EnvironmentManager.HostagePrefabs.
/// </summary>
public class HostageSpawn
{
    public Vector2 position;
    public int hostage;

    public HostageSpawn(Vector2 position, int hostage)
    {
        this.position = position;
        this.hostage = hostage;
    }
}
