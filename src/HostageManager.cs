using I2.Loc;
using UnityEngine;

/// <summary>
/// Puts the current floor's hostages in their rooms and counts the rescues. A hostage is rescued
/// when the last wave of its (trap) room is cleared.
/// </summary>
public class HostageManager : MonoBehaviour
{
    public static HostageManager Instance;

    public int RescuedOnFloor { get; private set; }
    public int TotalOnFloor { get; private set; }

    /// <summary>
    /// Also true on a floor with no hostages.
    /// </summary>
    public bool AllRescued { get { return RescuedOnFloor >= TotalOnFloor; } }

    // The hostage shown in the room the player is in, if any.
    private GameObject m_hostage;
    private Room m_hostageRoom;

    private void Awake()
    {
        if (Instance && Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }
        Instance = this;
    }

    /// <summary>
    /// As with the enemies, each hostage prefab is made once and thrown away, so the first real
    /// spawn doesn't stall.
    /// </summary>
    public void PreLoadHostages()
    {
        GameObject[] prefabs = EnvironmentManager.Instance.HostagePrefabs;
        for (int i = 0; i < prefabs.Length; i++)
        {
            Debug.Log(" preloading hostage: " + prefabs[i].name);
            GameObject copy = Instantiate(prefabs[i], Vector2.zero, transform.rotation, transform);
            Destroy(copy);
        }
    }

    public void OnBeginFloor(Floor floor)
    {
        RemoveHostage();
        RescuedOnFloor = 0;
        TotalOnFloor = floor.HostageTotal;
    }

    /// <summary>
    /// Called on entering any room: the hostage of the room left behind goes, and a room still
    /// holding one shows it at its chosen spawn.
    /// </summary>
    public void SpawnHostage(Room room)
    {
        if (m_hostageRoom != room)
        {
            RemoveHostage();
        }

        if (m_hostage || !room.WantHostage || room.SelectedHostageSpawn == null)
        {
            return;
        }

        HostageSpawn spawn = room.SelectedHostageSpawn;
        m_hostage = Instantiate(EnvironmentManager.Instance.HostagePrefabs[spawn.hostage], room.Origin() + spawn.position, Quaternion.identity, room.RootTransform());
        m_hostageRoom = room;

        AudioManager.Instance.PlayHostageSpawned();
    }

    /// <summary>
    /// Called when a room's last wave is cleared. Returns false for a room with no hostage, so the
    /// caller shows the plain room-cleared banner; otherwise pays the room's reward and shows the
    /// rescue banner itself.
    /// </summary>
    public bool OnHostageRescued(Room room)
    {
        if (!room.WantHostage)
        {
            return false;
        }

        room.OnHostageRescue();
        RescuedOnFloor++;

        StatManager.Instance.RegisterPersonRescued(GameGlobals.Instance.Building.JobParams.Environment);
        AudioManager.Instance.PlayHostageRescued();
        RoomClearedHUD.Instance.SwitchOn(RoomClearedHUD.ClearType.CT_rescue);

        Vector2 position = room.Origin() + room.SelectedHostageSpawn.position;
        GameGlobals.Instance.AddScoreWithFloat(position, room.HostageReward, LocalizationManager.GetTranslation("INVOICE_HEADER_RESCUES"), Color.green);

        if (m_hostage && m_hostageRoom == room)
        {
            SpeechBubbleManager.Instance.SpawnBubble(m_hostage.transform, new Vector2(15f, 70f), SpeechBubble.SpeechType.ST_HostageRescued, Color.white);
        }

        Debug.Log("Hostage rescued: " + RescuedOnFloor + " / " + TotalOnFloor);
        return true;
    }

    private void RemoveHostage()
    {
        if (m_hostage)
        {
            Destroy(m_hostage);
        }
        m_hostage = null;
        m_hostageRoom = null;
    }
}
