/*
 * Spawns slime puddles as its own children and keeps a list of live ones, capped at 40. It can
 * also block spawning for a while. A slime leaves the list either when the cap pushes it out as
 * the oldest or when it calls RemoveSlime after shrinking.
 */
using System.Collections.Generic;
using UnityEngine;

public class FloorSlimeManager : MonoBehaviour
{
	public static FloorSlimeManager Instance;

	public GameObject SlimePrefab;

	[Header("Debug")]
	[SerializeField]
	private float m_blockingTimer;

	[SerializeField]
	private List<FloorSlime> m_slime;

	[SerializeField]
	private float m_maxSlimeSoFar;

	private const int MAX_SLIME = 40;

	private void Awake()
	{
		if ((bool)Instance && Instance != this)
		{
			Object.DestroyImmediate(base.gameObject);
		}
		else
		{
			Instance = this;
		}
	}

	private void Update()
	{
		if (!GameGlobals.Instance.IsPlaying())
		{
			return;
		}
		// Counts down only during play, so pausing also pauses the block.
		if (m_blockingTimer > 0f)
		{
			m_blockingTimer -= Time.deltaTime;
		}
	}

	public void Spawn(Vector2 SpawnPos, Enemy enemy = null)
	{
		// While any block time remains, spawn requests are dropped silently.
		if (!(m_blockingTimer > 0f))
		{
			GameObject slimeObject = Object.Instantiate(SlimePrefab, SpawnPos, base.transform.rotation);
			slimeObject.transform.SetParent(base.transform);
			FloorSlime newSlime = slimeObject.GetComponent<FloorSlime>();
			if ((bool)enemy)
			{
				newSlime.SetEnemy(enemy);
			}
			if (m_slime == null)
			{
				m_slime = new List<FloorSlime>();
			}
			// At the cap the oldest entry is removed and starts shrinking, so the list holds at
			// most 40.
			if (m_slime.Count >= MAX_SLIME)
			{
				FloorSlime slime = m_slime[0];
				RemoveSlime(slime);
			}
			m_slime.Add(newSlime);
		}
	}

	public void RemoveSlime(FloorSlime slime)
	{
		m_slime.Remove(slime);
		if (slime != null)
		{
			slime.Switch(false);
		}
	}

	/// <summary>
	/// Lets every child slime shrink out, while DeleteAllSlime below removes them without the
	/// animation. Both start a fresh list.
	/// </summary>
	public void ClearAllSlime()
	{
		FloorSlime[] componentsInChildren = GetComponentsInChildren<FloorSlime>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			componentsInChildren[i].Switch(false);
		}
		m_slime = new List<FloorSlime>();
	}

	public void SetBlockingTimer(float timer)
	{
		// Only ever extends the block: a request for 2 s while 3 s remain leaves 3 s.
		if (timer > m_blockingTimer)
		{
			m_blockingTimer = timer;
		}
	}

	public void DeleteAllSlime()
	{
		FloorSlime[] componentsInChildren = GetComponentsInChildren<FloorSlime>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			Object.Destroy(componentsInChildren[i].gameObject);
		}
		m_slime = new List<FloorSlime>();
	}

	public void SwitchOffAllSlimeLights()
	{
		Light[] componentsInChildren = GetComponentsInChildren<Light>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			componentsInChildren[i].enabled = false;
		}
	}
}
