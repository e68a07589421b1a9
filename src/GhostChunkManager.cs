using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A fixed pool of GhostChunk lines, drawn from a ghost being sucked to the vacuum nozzle. When
/// every chunk is in use the oldest is taken over.
/// </summary>
public class GhostChunkManager : MonoBehaviour
{
	public static GhostChunkManager Instance;

	public GhostChunk m_chunkPrefab;

	public int m_poolSize = 30;

	private List<GhostChunk> m_chunks = new List<GhostChunk>();

	private int m_nextChunk;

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

	/// <summary>
	/// The pool is made up front: a new chunk switches itself off on its first frame.
	/// </summary>
	private void Start()
	{
		for (int i = 0; i < m_poolSize; i++)
		{
			GhostChunk chunk = Object.Instantiate(m_chunkPrefab, base.transform.position, base.transform.rotation);
			chunk.transform.SetParent(base.transform);
			m_chunks.Add(chunk);
		}
	}

	public void SpawnChunk(Transform ghostPosition, float width, Color colour)
	{
		if (m_chunks.Count == 0)
		{
			return;
		}

		GhostChunk chunk = m_chunks[m_nextChunk];
		m_nextChunk = (m_nextChunk + 1) % m_chunks.Count;

		// The chunk sits at its end transform, here the ghost, and points back to the nozzle.
		chunk.Start(PlayerControls.Instance.Vacuum.transform, ghostPosition, width, colour);
	}

	public void DeleteAllChunks()
	{
		for (int i = 0; i < m_chunks.Count; i++)
		{
			if ((bool)m_chunks[i] && m_chunks[i].gameObject.activeSelf)
			{
				m_chunks[i].Stop();
			}
		}
	}
}
