/*
 * SpawnParticle takes a speck sprite from the free list, or makes one when that list is empty, and
 * adds it to the live list with its data. Each playing frame, Update eases every live speck toward
 * the vacuum's start point and fades it by age. A speck that runs out of time or gets within 2
 * units of that point is deactivated and goes back to the free list.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dust specks that drift into the vacuum nozzle and vanish when they reach it or their time is
/// up. Specks are pooled under this object.
/// </summary>
public class DustParticleManager : MonoBehaviour
{
    public static DustParticleManager Instance;

    [Tooltip("A speck: a small sprite")]
    public SpriteRenderer m_particlePrefab;

    private class Speck
    {
        public SpriteRenderer Sprite;
        public DustParticleData Data;
        public float Age;
    }

    /// <summary>
    /// Specks in flight; m_free holds inactive sprites ready for reuse.
    /// </summary>
    private List<Speck> m_live = new List<Speck>();
    private List<SpriteRenderer> m_free = new List<SpriteRenderer>();

    private void Awake()
    {
        if ((bool)Instance && Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }

        Instance = this;
    }

    private void Update()
    {
        if (!GameGlobals.Instance.IsPlaying())
        {
            return;
        }

        Vector2 target = PlayerControls.Instance.Vacuum.StartPoint;

        // Walks backwards so RemoveAt does not skip the next speck.
        for (int i = m_live.Count - 1; i >= 0; i--)
        {
            Speck speck = m_live[i];
            speck.Age += Time.deltaTime;

            // Eases in like the vacuum circle's own particles.
            Vector2 position = Vector2.Lerp(speck.Sprite.transform.position, target, Time.deltaTime * speck.Data._speed);
            speck.Sprite.transform.position = position;
            // Alpha falls linearly with age: with the default 0.5 s lifetime, a speck 0.25 s old
            // is at half alpha.
            speck.Sprite.color = AWUtils.SetAlpha(speck.Data._colour, 1f - Mathf.Clamp01(speck.Age / speck.Data._lifetime));

            if (speck.Age >= speck.Data._lifetime || Vector2.Distance(position, target) < 2f)
            {
                speck.Sprite.gameObject.SetActive(false);
                m_free.Add(speck.Sprite);
                m_live.RemoveAt(i);
            }
        }
    }

    public void SpawnParticle(Vector2 Position, DustParticleData Data)
    {
        SpriteRenderer sprite;

        if (m_free.Count > 0)
        {
            sprite = m_free[m_free.Count - 1];
            m_free.RemoveAt(m_free.Count - 1);
            sprite.gameObject.SetActive(true);
        }
        else
        {
            sprite = Instantiate(m_particlePrefab, Position, transform.rotation);
            sprite.transform.SetParent(transform);
        }

        // Set again for reused sprites, which still sit where they vanished.
        sprite.transform.position = Position;
        sprite.color = Data._colour;

        Speck speck = new Speck();
        speck.Sprite = sprite;
        speck.Data = Data;
        m_live.Add(speck);
    }
}
