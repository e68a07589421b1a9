using System;

using UnityEngine;

using DarkTonic.MasterAudio;

/// <summary>
/// An effect object that is switched on once the exploding state has run for Timestamp seconds.
/// </summary>
[Serializable]
public class ThrowableExplosionData
{
	[Tooltip("Timestamp")]
	public float Timestamp;
	[Tooltip("Gameobject to activate")]
	public GameObject EffectObject;
}

/// <summary>
/// A thrown object that moves and bounces in a straight line until its first bounce animation ends,
/// counts down, then explodes and destroys itself.
/// </summary>
public class Throwable : MonoBehaviour
{
	////////////////////////////////////////
	// Inspector vars
	////////////////////////////////////////

	[Space(5)]
	[Header("Movement")]
	public float _speed;
	
	[Space(5)]
	[Header("Explosion")]
	public float _countdownTime;
	
	/// <summary>
	/// Fraction of _countdownTime after which flashing starts; with a 3 second countdown and 0.7,
	/// flashing begins at 2.1 seconds.
	/// </summary>
	[Range(0.0f, 1.0f)]
	public float _countdownTimePercentageToFlash;
	
	public float _switchOffSpriteTime;
	
	/// <summary>
	/// Time into the explosion at which the object is cleaned up; effects with a later Timestamp
	/// never appear.
	/// </summary>
	public float _switchOffTime;

	public ThrowableExplosionData[] _explosionData;

	[Space(5)]
	[Header("Audio")]
	public string _countdownSFX;
	public string _explosionSFX;
	public bool _stopExplosionSFXOnClearUp;

	public bool _explosionPausesMusic;

	////////////////////////////////////////
	// Internal vars
	////////////////////////////////////////

	public enum ThrowableState
	{
		TS_none,
		TS_travelling,
		TS_countdown,
		TS_exploding,
		TS_done,
	}

	[Header("Debug")]
	[SerializeField]
	ThrowableState m_state = ThrowableState.TS_none;

	/// <summary>
	/// Becomes true on entering the countdown and never goes back; Turret and Vortex wait for it
	/// before deploying.
	/// </summary>
	public bool IsArmed { get; private set; }

	SpriteRenderer m_shadow;
	SpriteRenderer m_sprite;
	SimpleSpriteEffects m_spriteEffects;
	CircleCollider2D _collider;

	Vector2 m_direction;

	float m_stateTimer;

	////////////////////////////////////////
	// Setup
	////////////////////////////////////////

	void Awake()
	{
		// Effects start off so that the exploding state can turn each one on at its own Timestamp.
		foreach (ThrowableExplosionData data in _explosionData)									// de-activate each
		{
			if (data.EffectObject != null)
			{
				data.EffectObject.SetActive(false);
			}
		}
	}

	void Start()
	{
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

		switch (m_state)
		{
		////////////////////////////////////////
		// TS_travelling
		////////////////////////////////////////

		case ThrowableState.TS_travelling:														// moving around room

			// exit when animation of first bounce is complete, this gives the player a lead in to the effect

			if (m_spriteEffects.Bouncing == false)
			{
				NewState(ThrowableState.TS_countdown);
			}

			break;

		////////////////////////////////////////
		// TS_countdown
		////////////////////////////////////////

		case ThrowableState.TS_countdown:														// waiting to explode

			m_stateTimer += Time.deltaTime;														// clock up until * Time->explode

			// The Flashing check stops StartFlashing from being called again every frame once it
			// is running.
			if (m_spriteEffects.Flashing == false && m_stateTimer >= _countdownTime * _countdownTimePercentageToFlash)
			{
				m_spriteEffects.StartFlashing();												// only flash for a % of the time till explosion
			}

			if (m_stateTimer >= _countdownTime)													// if time to explode famalam
			{
				NewState(ThrowableState.TS_exploding);
			}

			break;

		////////////////////////////////////////
		// TS_exploding
		////////////////////////////////////////

		case ThrowableState.TS_exploding:														// explode

			m_stateTimer += Time.deltaTime;

			if (m_stateTimer >= _switchOffSpriteTime)											// after big bang there should be nothing left of the thing
			{
				if (m_sprite.enabled)
				{
					m_sprite.enabled = false;
				}

				if (m_shadow.enabled)
				{
					m_shadow.enabled = false;
				}
			}

			for (int i = 0; i < _explosionData.Length; i++)										// enable explosion effects
			{
				// An effect is turned on only once, while it is still inactive, so reaching its
				// timestamp does not restart it.
				if (m_stateTimer >= _explosionData[i].Timestamp &&
				    _explosionData[i].EffectObject != null &&
				    _explosionData[i].EffectObject.activeSelf == false)
				{
					_explosionData[i].EffectObject.SetActive(true);
				}
			}

			// exit

			if (m_stateTimer >= _switchOffTime)												// if we've done every bang
			{
				NewState(ThrowableState.TS_done);
			}

			break;
		}
	}

	void FixedUpdate()
	{
		Move();
	}

	////////////////////////////////////////
	// Collision
	////////////////////////////////////////

	void OnCollisionEnter2D(Collision2D Coll)
	{
		Collided(Coll.gameObject, Coll);
	}

	void OnCollisionStay2D(Collision2D Coll)
	{
		Collided(Coll.gameObject, Coll);
	}

	////////////////////////////////////////
	// Methods
	////////////////////////////////////////

	public void Setup(Vector2 launchPosition, float launchAngle)				// called from whatever chucks this so it has direction info
	{
		// Child objects named exactly "sprite" and "shadow" must exist, or these lookups fail.
		m_sprite = transform.Find("sprite").GetComponent<SpriteRenderer>();
		m_shadow = transform.Find("shadow").GetComponent<SpriteRenderer>();
		m_spriteEffects = m_sprite.GetComponent<SimpleSpriteEffects>();
		_collider = GetComponent<CircleCollider2D>();

		transform.position = launchPosition;

		float angle = launchAngle;
		// 0 degrees points along +X; the launch angle is in degrees, so it is converted to radians
		// first.
		m_direction.x = Mathf.Cos(angle * Mathf.Deg2Rad);
		m_direction.y = Mathf.Sin(angle * Mathf.Deg2Rad);
		m_direction = m_direction.normalized;

		NewState(ThrowableState.TS_travelling);
	}

	public void CleanUp()															// clean off screen, due to effect applied
	{
		if (_stopExplosionSFXOnClearUp)
		{
			MasterAudio.StopAllOfSound(_explosionSFX);
		}

		if (_explosionPausesMusic)												// unpause playlist
		{
			MasterAudio.UnpausePlaylist();
		}

		Destroy(gameObject);
	}

	////////////////////////////////////////
	// Collision
	////////////////////////////////////////

	public void Collided(GameObject Collider, Collision2D Coll)
	{
		if (m_state != ThrowableState.TS_travelling)									// no control over the bomb while it's beeping
		{
			return;
		}

		if (Collider)
		{
			// assume the hit the X
			if (Mathf.Abs(Coll.contacts[0].normal.x) > 0.1f && m_direction.x * Coll.contacts[0].normal.x < 0f)
			{
				// Multiplying by the negative absolute normal component both reverses the
				// direction and scales it; the normalise below restores unit length.
				m_direction.x *= -Mathf.Abs(Coll.contacts[0].normal.x);			// invert
			}

			// assume they hit the Y
			if (Mathf.Abs(Coll.contacts[0].normal.y) > 0.1f && m_direction.y * Coll.contacts[0].normal.y < 0f)
			{
				m_direction.y *= -Mathf.Abs(Coll.contacts[0].normal.y);			// invert
			}

			// always normalise
			m_direction = m_direction.normalized;

			return;
		}
	}

	////////////////////////////////////////
	// State
	////////////////////////////////////////

	void NewState(ThrowableState NewState)
	{
		// Exit actions for the old state run before entry actions for the new one, so flashing is
		// always stopped when the countdown ends.
		switch (m_state)
		{
		case ThrowableState.TS_countdown:											// anything we need when leaving state
			m_spriteEffects.StopFlashing();
			break;
		}

		switch (NewState)
		{
		case ThrowableState.TS_travelling:											// init a state

			_collider.enabled = true;
			m_spriteEffects.StartBounce();
			break;

		case ThrowableState.TS_countdown:											// flash

			IsArmed = true;
			if (_countdownSFX != string.Empty)
			{
				MasterAudio.PlaySoundAndForget(_countdownSFX);
			}
			
			break;

		case ThrowableState.TS_exploding:											// bang

			if (_countdownSFX != string.Empty)
			{
				MasterAudio.StopAllOfSound(_countdownSFX);
			}

			if (_explosionPausesMusic)												// pause playlist
			{
				MasterAudio.PausePlaylist();
			}

			if (_explosionSFX != string.Empty)
			{
				MasterAudio.PlaySoundAndForget(_explosionSFX);
			}

			break;

		case ThrowableState.TS_done:												// exit
			// CleanUp destroys the object here; the state and timer fields are still set
			// afterwards but are never used again.
			CleanUp();
			break;
		}

		m_state = NewState;
		// Every state starts timing from zero, so all state durations count from the moment that
		// state is entered.
		m_stateTimer = 0.0f;
	}

	////////////////////////////////////////
	// Mechanics
	////////////////////////////////////////

	void Move()
	{
		if (!GameGlobals.Instance.IsPlaying())
		{
			return;
		}

		if (m_state != ThrowableState.TS_travelling)
		{
			return;
		}

		// Moves in FixedUpdate and uses Time.deltaTime, which Unity reports as the fixed step
		// inside FixedUpdate.
		transform.Translate(m_direction * _speed * Time.deltaTime);						// update position based on speed

		// With zero margins, the object is clamped right up to the room's edge.
		transform.position = GameGlobals.Instance.CurrentRoom.ClampToRoom(transform.position, 0f, 0f, 0f, 0f);		// can't leave this room
	}
}
