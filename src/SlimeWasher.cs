using UnityEngine;

/// <summary>
/// Short-lived area that switches off floor slime it touches, then removes itself after m_duration
/// seconds of play time.
/// </summary>
public class SlimeWasher : MonoBehaviour
{
	////////////////////////////////////////
	// Inspector vars
	////////////////////////////////////////

	public float m_duration = 0.5f;

	////////////////////////////////////////
	// Internal vars
	////////////////////////////////////////

	float m_timer;																			// we only last so long

	////////////////////////////////////////
	// Setup
	////////////////////////////////////////

	void Start()
    {
		m_timer = 0.0f;
	}

	////////////////////////////////////////
	// Update
	////////////////////////////////////////

	void Update()
	{
		if (!GameGlobals.Instance.IsPlaying())								// bail if not playing
		{
			return;
		}

		m_timer += Time.deltaTime;											// update clock

		// The timer only advances while the game is playing, so pauses lengthen the real lifetime.
		if (m_timer >= m_duration)											// if we run out of time
		{
			Destroy(gameObject);											// rub us off
		}
	}

	////////////////////////////////////////
	// Collision
	////////////////////////////////////////

	void OnTriggerEnter2D(Collider2D Coll)									// touching
	{
		Collision(Coll.gameObject);	
	}

	/// <summary>
	/// Stay is handled as well as Enter so slime already under the washer when it spawns, or
	/// switched back on, is still cleared every physics step.
	/// </summary>
	void OnTriggerStay2D(Collider2D Coll)									// and staying
	{
		Collision(Coll.gameObject);
	}

	void Collision(GameObject go)
	{
		// Only objects on layer 24 are checked; slime on any other layer is ignored.
		if (go.layer == 24)													// floor switches are on the structure layer
		{
			FloorSlime script = go.GetComponent<FloorSlime>();				// get slime script
			if (script)														// if it exists
			{
				script.Switch(false);										// switch it off
			}
		}
	}
}
