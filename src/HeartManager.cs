using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the hearts when the player heals: one big heart rising, with small ones bursting out
/// round it. Hearts come from a fixed pool.
/// </summary>
public class HeartManager : MonoBehaviour
{
    public static HeartManager Instance;

    public Heart m_heartPrefab;

    public Color m_colour = Color.red;

    [Tooltip("Small hearts in each burst")]
    public int m_smallHearts = 4;

    public int m_poolSize = 15;

    private List<Heart> m_hearts = new List<Heart>();

    private int m_nextHeart;

    private void Awake()
    {
        if ((bool)Instance && Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }

        Instance = this;
    }

    /// <summary>
    /// The pool is made up front: a new heart switches itself off on its first frame.
    /// </summary>
    private void Start()
    {
        for (int i = 0; i < m_poolSize; i++)
        {
            Heart heart = Instantiate(m_heartPrefab, transform.position, transform.rotation);
            heart.transform.SetParent(transform);
            m_hearts.Add(heart);
        }
    }

    public void SpawnHeart(Vector2 Position)
    {
        if (m_hearts.Count == 0)
        {
            return;
        }

        NextHeart().AnimateLargeHeartUp(Position, m_colour);

        for (int i = 0; i < m_smallHearts; i++)
        {
            NextHeart().AnimateSmallExplosion(Position, m_colour);
        }
    }

    /// <summary>
    /// Takes the hearts in turn, so with every one busy the oldest starts again.
    /// </summary>
    private Heart NextHeart()
    {
        Heart heart = m_hearts[m_nextHeart];
        m_nextHeart = (m_nextHeart + 1) % m_hearts.Count;
        return heart;
    }
}
