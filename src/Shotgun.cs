using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fires a timed sequence of pellet volleys from the player's vacuum, blocks normal player firing
/// while it exists and destroys itself after the last volley.
/// </summary>
public class Shotgun : MonoBehaviour
{
	////////////////////////////////////////
	// Inspector vars
	////////////////////////////////////////

	[Header("Settings")]
	[Tooltip("Shot timings")]
	public float[] m_shootTime;																// When to fire the shots, timings must be in ascending order

	[Tooltip("Pellets per shot")]
	public int m_pellets = 20;																// how many pellets per shot

	[Tooltip("Random spread")]
	public float m_spread = 35f;															// how spread out the pellets are

	[Tooltip("Shot prefab to use")]
	public int m_shotPrefabIndex;

	[Header("SFX")]
	public string m_shootSFX;

	public string m_cockSFX;																// the sfx when shots are fired and then in btw incase shots are spread out

	////////////////////////////////////////
	// Internal vars
	////////////////////////////////////////

	bool m_setupDone;

	[Header("Debug")]
	[SerializeField]
	float m_currentTime;                                                                    // holds the current countdown timer

	[SerializeField]
	int m_currentShot = 0;                                                                  // which shot in the sequence are we currently meant to fire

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
		if (!GameGlobals.Instance.IsPlaying())
		{
			return;
		}

		m_currentTime += Time.deltaTime;													// update clock
		// Only one volley can fire per frame, so two timings closer together than a frame are
		// spread over consecutive frames.
		if (m_currentTime >= m_shootTime[m_currentShot])									// if we are at the shot time
		{
			Shoot();																		// call the shot function

			// Shoot has already advanced m_currentShot, so this check must come after it;
			// otherwise the next frame would index past the end of m_shootTime.
			if (m_currentShot >= m_shootTime.Length)										// once we've got through all the shots we can destroy the item
			{
				Destroy();
			}
		}
	}
	private void LateUpdate()
	{
		// Keeps the shotgun pinned to the vacuum, since Shoot moves the transform about to work
		// out pellet end points.
		transform.localPosition = Vector3.zero;
	}

	////////////////////////////////////////
	// Methods
	////////////////////////////////////////

	public void Setup()
	{
		// Guards against a second call so the cock SFX and the firing block are not applied twice.
		if (m_setupDone)
		{
			return;
		}
		m_setupDone = true;

		if (m_cockSFX != string.Empty)															// play the cock SFX
		{
			AudioManager.Instance.PlaySFX(transform, m_cockSFX);
		}

		// Parenting to the vacuum makes the local angles in Shoot relative to the vacuum's own
		// facing.
		transform.SetParent(PlayerControls.Instance.Vacuum.transform);							// get the shotgun hanging off the front of the main player
		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one;
		transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);

		Debug.Log("Shotgun blocking player firing");
		// Stays set until Destroy clears it; removing this object any other way leaves the player
		// unable to fire.
		PlayerControls.Instance.BlockPlayerFromFiring = true;
	}

	public void Stop()
	{
	}

	////////////////////////////////////////
	// Mechanics
	////////////////////////////////////////

	void Shoot()
	{
		if (m_shootSFX != string.Empty)														// play the sound effect from the project
		{
			AudioManager.Instance.PlaySFX(transform, m_shootSFX);
		}

		for (int i = 0; i < m_pellets; i++)													// do a shot for each pellet
		{
			// The transform is used as scratch space: rotate, step out 200 units along local X,
			// read the world point, then reset.
			transform.localPosition = Vector3.zero;

			float m_randomAngle = UnityEngine.Random.Range(-m_spread, m_spread);			// spread is position on the X Axis
			// The 90 degree offset makes the centre of the spread point along local +Y; with
			// m_spread 35 each pellet lands between 55 and 125 degrees.
			transform.localEulerAngles = new Vector3(0.0f, 0.0f, m_randomAngle + 90.0f);	// apply the rotation
			// 200 is only the distance to the aim point, which sets the pellet direction; it may
			// not be the range the projectile travels.
			transform.Translate(200.0f, 0.0f, 0.0f);
			Vector2 end = transform.position;

			transform.localPosition = Vector3.zero;											// move the thing back above the main char
			PlayerProjectileManager.Instance.Fire										    // fire from the shotgun to the end position
				(
					transform.position,
					end,
					m_shotPrefabIndex,
					PlayerControls.Instance.Vacuum.transform,
					0
				);
		}

		if (m_cockSFX != string.Empty)														// play the cock sound after each shot
		{
			AudioManager.Instance.PlaySFX(transform, m_cockSFX);
		}

		m_currentShot++;																	// move to next shot
	}

	////////////////////////////////////////
	// Helpers
	////////////////////////////////////////

	void Destroy()																			// destroy the shotgun
	{
		Debug.Log("Shotgun releasing player firing");
		PlayerControls.Instance.BlockPlayerFromFiring = false;
		GameObject.Destroy(gameObject);
	}
}
