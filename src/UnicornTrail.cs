using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Particle trail that follows the player's body for m_duration seconds, then stops and hands its
/// removal to the destroyMe component.
/// </summary>
public class UnicornTrail : MonoBehaviour
{
	////////////////////////////////////////
	// Inspector vars
	////////////////////////////////////////

	[Header("Settings")]
	[Tooltip("Duration")]
	public int m_duration;

	[Header("SFX")]
	public string m_startSFX;

	public string m_endSFX;

	[Header("Handles")]
	public ParticleSystem m_particles;

	public destroyMe m_destroyMe;

	////////////////////////////////////////
	// Internal vars
	////////////////////////////////////////

	bool m_setupDone;
	bool m_ending;

	[Header("Debug")]
	[SerializeField]
	float m_currentTime;

	/// <summary>
	/// The small Z offset puts the trail slightly behind the player's body.
	/// </summary>
	Vector3 m_offset = new Vector3(0f, 0f, 0.1f);

	////////////////////////////////////////
	// Setup
	////////////////////////////////////////

	private void Start()
	{
		Setup();
	}

	////////////////////////////////////////
	// Update
	////////////////////////////////////////

	void Update()
    {
		if (!GameGlobals.Instance.IsPlaying())												// bail if not playing
		{
			return;
		}

		m_currentTime += Time.deltaTime;													// update clock
		// m_ending makes sure this branch calls Stop only once, so the end SFX plays a single time.
		if (!m_ending && m_currentTime >= m_duration)										// if we at tagets
		{
			m_ending = true;
			Stop();																			// stop the trail
		}
	}

	private void LateUpdate()
	{
		// Following is done in LateUpdate so the trail uses the player's position after it has
		// moved this frame.
		transform.position = PlayerControls.Instance.CentreBodyTransform.position + m_offset;
	}

	////////////////////////////////////////
	// Methods
	////////////////////////////////////////

	public void Setup()
	{
		if (m_setupDone)
		{
			return;
		}
		m_setupDone = true;

		if (m_startSFX != string.Empty)
		{
			AudioManager.Instance.PlaySFX(transform, m_startSFX);
		}

		transform.position = PlayerControls.Instance.CentreBodyTransform.position + m_offset;
	}

	public void Stop()
	{
		if (m_endSFX != string.Empty)
		{
			AudioManager.Instance.PlaySFX(transform, m_endSFX);
		}

		m_particles.Stop();
		m_destroyMe.enabled = true;
	}
}
