using UnityEngine;

/// <summary>
/// Destroys its object m_delay seconds after it is enabled, e.g. once a trail's particles have
/// died away.
/// </summary>
public class destroyMe : MonoBehaviour
{
	public float m_delay = 2f;

	private float m_timer;

	private void OnEnable()
	{
		m_timer = 0f;
	}

	private void Update()
	{
		m_timer += Time.deltaTime;
		if (m_timer >= m_delay)
		{
			Destroy(gameObject);
		}
	}
}
