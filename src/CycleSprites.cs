using UnityEngine;

/// <summary>
/// Steps a sprite renderer through its sprites, one every m_cycleTime seconds, backwards when
/// revertCycle is set. Damage effects change the speed and direction.
/// </summary>
public class CycleSprites : MonoBehaviour
{
	public Sprite[] m_sprites;

	[Tooltip("Seconds each sprite shows; smaller is faster")]
	public float m_cycleTime = 0.1f;

	public bool revertCycle;

	private SpriteRenderer m_renderer;
	private int m_index;
	private float m_timer;

	private void Start()
	{
		m_renderer = GetComponent<SpriteRenderer>();
	}

	private void Update()
	{
		if (!GameGlobals.Instance.IsPlaying() || m_sprites == null || m_sprites.Length == 0)
		{
			return;
		}

		m_timer += Time.deltaTime;
		if (m_timer < m_cycleTime)
		{
			return;
		}
		m_timer = 0f;

		if (revertCycle)
		{
			m_index = (m_index - 1 + m_sprites.Length) % m_sprites.Length;
		}
		else
		{
			m_index = (m_index + 1) % m_sprites.Length;
		}

		m_renderer.sprite = m_sprites[m_index];
	}

	public void MultiplyCycleTime(float factor)
	{
		m_cycleTime *= factor;
	}
}
