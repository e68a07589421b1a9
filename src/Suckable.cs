using UnityEngine;

/// <summary>
/// Marks something the player's vacuum can pull. It is being sucked while it sits inside the
/// vacuum's cone as the cone is switched on, unless it is immune. An enemy being sucked is handed
/// to the player as a suck target, so the stream damages it.
/// </summary>
public class Suckable : MonoBehaviour
{
    public bool BeingSucked { get; private set; }

    public bool Immune { get; set; }

    private VacuumCollision m_vacuum;
    private Collider2D m_cone;
    private Enemy m_enemy;

    private void Start()
    {
        m_enemy = GetComponentInParent<Enemy>();
    }

    private void Update()
    {
        bool inStream = !Immune && InVacuumCone();

        if (inStream && !BeingSucked)
        {
            BeingSucked = true;

            if (m_enemy)
            {
                PlayerControls.Instance.AddSuckTarget(m_enemy);
            }
        }
        else if (!inStream && BeingSucked)
        {
            StopBeingSucked(false);
        }
    }

    /// <summary>
    /// Disable also switches this off for good, as for an enemy that has been caught.
    /// </summary>
    public void StopBeingSucked(bool Disable)
    {
        BeingSucked = false;

        if (m_enemy && PlayerControls.Instance)
        {
            PlayerControls.Instance.RemoveSuckTarget(m_enemy);
        }

        if (Disable)
        {
            enabled = false;
        }
    }

    /// <summary>
    /// The cone is the one VacuumCollision builds: it starts at the nozzle, points along the
    /// nozzle's up, reaches VacuumLength and opens VacuumWidth degrees either side. Its collider is
    /// only on while the vacuum fires.
    /// </summary>
    private bool InVacuumCone()
    {
        if (!m_vacuum)
        {
            m_vacuum = FindObjectOfType<VacuumCollision>();
            if (!m_vacuum)
            {
                return false;
            }
            m_cone = m_vacuum.GetComponent<Collider2D>();
        }

        if (!m_cone || !m_cone.enabled || !m_vacuum.gameObject.activeInHierarchy)
        {
            return false;
        }

        Vector2 toMe = transform.position - m_vacuum.transform.position;
        if (toMe.magnitude > BonusState.Instance.m_Data.VacuumLength)
        {
            return false;
        }

        return Vector2.Angle(m_vacuum.transform.up, toMe) <= BonusState.Instance.m_Data.VacuumWidth;
    }
}
