using DG.Tweening;
using UnityEngine;

/// <summary>
/// The case a pickup sits in until its room is cleared. The item bobs on the holder, and Clear
/// fades the case away.
/// </summary>
public class PickupShell : MonoBehaviour
{
	////////////////////////////////////////
	// Inspector vars
	////////////////////////////////////////

	[Tooltip("The pickup's sprite follows this")]
	public Transform m_itemHolder;

	[Header("Bob")]
	public float m_bobHeight = 3f;

	[Tooltip("Bobs per second")]
	public float m_bobSpeed = 0.5f;

	[Header("Clear")]
	public float m_fadeTime = 0.25f;

	////////////////////////////////////////
	// Internal vars
	////////////////////////////////////////

	Vector3 m_holderStart;
	float m_time;
	bool m_cleared;

	////////////////////////////////////////
	// Setup
	////////////////////////////////////////

	void Start()
	{
		m_holderStart = m_itemHolder.localPosition;
	}

	////////////////////////////////////////
	// Update
	////////////////////////////////////////

	void Update()
	{
		if (m_cleared || !GameGlobals.Instance.IsPlaying())
		{
			return;
		}

		m_time += Time.deltaTime;
		m_itemHolder.localPosition = m_holderStart + new Vector3(0f, Mathf.Sin(m_time * m_bobSpeed * Mathf.PI * 2f) * m_bobHeight, 0f);
	}

	////////////////////////////////////////
	// Methods
	////////////////////////////////////////

	public void Clear()
	{
		if (m_cleared)
		{
			return;
		}
		m_cleared = true;

		SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();
		for (int i = 0; i < sprites.Length; i++)
		{
			sprites[i].DOFade(0f, m_fadeTime);
		}

		Destroy(gameObject, m_fadeTime);
	}
}
