/*
 * Spawns a random number of explosions, at random intervals, at safe positions in the current
 * room, each parented to this object, and then stops.
 */
using UnityEngine;

public class RandomRoomExplosions : MonoBehaviour
{
    public GameObject[] m_explosionPrefabs;

    public float m_timeGapMin;
    public float m_timeGapMax;
    public int m_totalExplosionsMin;
    public int m_totalExplosionsMax;

    private float m_timer;
    private float m_timeGap;
    private int m_counter;
    private int m_totalExplosions;

    private void Start()
    {
        m_counter = 0;
        m_timer = 0;
        // Integer Random.Range excludes the max, so min 2 and max 4 give 2 or 3 explosions; the
        // float gap range includes both ends.
        m_totalExplosions = Random.Range(m_totalExplosionsMin, m_totalExplosionsMax);
        m_timeGap = Random.Range(m_timeGapMin, m_timeGapMax);
    }

    private void Update()
    {
        if (m_counter >= m_totalExplosions)
            return;

        if (!GameGlobals.Instance.IsPlaying())
            return;

        m_timer += Time.deltaTime;
        if (m_timer >= m_timeGap)
        {
            // The timer restarts and a fresh gap is drawn after every spawn.
            m_timer = 0;
            m_timeGap = Random.Range(m_timeGapMin, m_timeGapMax);

            GameObject explosion = Instantiate(m_explosionPrefabs[Random.Range(0, m_explosionPrefabs.Length)]);
            explosion.transform.SetParent(transform, true);
            explosion.transform.position = GameGlobals.Instance.CurrentRoom.GetSafeRoomPosition();
            m_counter++;
        }
    }
}
