using UnityEngine;
using Spine.Unity;

/// <summary>
/// Turret deployed from a Throwable: opens once armed, then scans or tracks the nearest enemy and
/// fires, and explodes after m_maxTime if it is above zero.
/// </summary>
public class Turret : MonoBehaviour
{
	////////////////////////////////////////
	// Inspector vars
	////////////////////////////////////////

	[Header("Settings")]
	[Tooltip("How long does this last? 0 = infinite")]
	public float m_maxTime;

	[Tooltip("How quickly can the angle change")]
	public float m_rotateSpeed;

	[Tooltip("How quickly can the angle scan")]
	public float m_scanSpeed;

	[Tooltip("How close does the angle have to be before it starts firing?")]
	public float m_angleCloseEnoughToFire;

	[Tooltip("Shot prefab to use")]
	public int m_shotPrefabIndex;

	public SkeletonAnimation m_skeletonAnimation;

	public Transform m_barrel;
	public Transform m_firePosition;

	public GameObject m_explosion;
	public GameObject m_shadow;

	public float m_fireRate;

	////////////////////////////////////////
	// Internal vars
	////////////////////////////////////////

	public enum DeployState
	{
		Closed,
		Opening,
		Open,
		Exploding,
		Done
	}

	[Header("Debug")]
	[SerializeField]
	float m_currentTime;

	[SerializeField]
	float m_shotCoolDown;

	[SerializeField]
	DeployState m_state;

	[SerializeField]
	Transform m_target;

	[SerializeField]
	Enemy m_targetEnemy;

	Throwable m_throwable;

	public float m_angleMin = 43;                   // the angle for the barrel
	public float m_angleMax = -135;                 // the angle for the barrel

	public float m_scanAngleMax = 110.0f;           // how far to tilt up and down to scan in that direction

	[SerializeField]
	float m_angle = 45.0f;                          // angle for targetting

	[SerializeField]
	float m_targetAngle = 45.0f;					// you need a target angle which is the angle to aim at calculated from enemies or just sequenced the left right if no target

	[SerializeField]
	float m_scanDirection = -1.0f;                  // are we scanning up or scanning down

	////////////////////////////////////////
	// Setup
	////////////////////////////////////////

	void Start()
	{
		m_throwable = GetComponent<Throwable>();	
		m_skeletonAnimation.state.SetAnimation(0, "Idle_Closed", true);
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
		// Closed
		////////////////////////////////////////

		case DeployState.Closed:

			if (m_throwable.IsArmed)										// become armed after thrown
			{
				// The state moves to Open only when the Open animation's Complete callback runs,
				// so the Opening state just waits here.
				m_skeletonAnimation.state.SetAnimation(0, "Open", false).Complete += delegate { OpenAnimFinished(); };
				m_skeletonAnimation.state.AddAnimation(0, "Idle_Open", true, 0.0f);

				m_targetAngle = 45.0f;
				m_angle = m_targetAngle;

				m_state = DeployState.Opening;
			}
			break;

		////////////////////////////////////////
		// Opening
		////////////////////////////////////////

		case DeployState.Opening:

			break;

		////////////////////////////////////////
		// Open
		////////////////////////////////////////

		case DeployState.Open:

			UpdateTarget();												// find a monster if poss

			// CHANGE ANGLE IF WE HAVE TARGET

			if (m_target)												// if we have a target
			{
				Vector2 dir = (m_target.position - m_barrel.position).normalized;
				// Atan2 is given (x, y) instead of (y, x), so the angle is measured from +Y: 0 is
				// straight up, and positive values are to the right.
				m_targetAngle = Mathf.Atan2(dir.x, dir.y) * Mathf.Rad2Deg;
				m_targetAngle = Mathf.Clamp(m_targetAngle, -130.0f, 130.0f);
			}

			// NO TARGET SO SCAN

			else 
			{ 
				// Scanning sweeps the target angle between -m_scanAngleMax and +m_scanAngleMax,
				// reversing direction at either end.
				m_targetAngle += m_scanSpeed * m_scanDirection * Time.deltaTime;								// scan around using the sign as direction

				if (m_targetAngle < -m_scanAngleMax)														// reverse at limits
				{
					m_scanDirection = 1;
				}

				if (m_targetAngle > m_scanAngleMax)
				{
					m_scanDirection = -1;
				}
			}

			// TRACK AN ANGLE

			if (m_angle < m_targetAngle - 0.01f)									// auto adjust to the angle you are meant to be at
			{
				m_angle += m_rotateSpeed * Time.deltaTime;							// doesn't start tracking straight away
			}

			if (m_angle > m_targetAngle - 0.01f)
			{
				m_angle -= m_rotateSpeed * Time.deltaTime;							// doesn't start tracking straight away
			}

			// UPDATE BARREL

			float gunAngle = Mathf.Lerp(m_angleMin, m_angleMax, Mathf.Clamp(Mathf.Abs(m_angle), 0.0f, 180.0f) / 180.0f);										// interpolate between the min/max
			m_barrel.localRotation = Quaternion.Euler(0.0f, 0.0f, gunAngle);		// apply rotation 

			m_skeletonAnimation.skeleton.FlipX = (m_angle < 0.0f) ? true : false; // face the way we are shooting

			// FIRE IF WE HAVE TARGET AND ANGLE IS CLOSE AND IT'S EXPIRED

			if (m_target &&																				// if we have a target
			    Mathf.Abs(m_targetAngle - m_angle) < m_angleCloseEnoughToFire &&						// and the angle is close enough
			    m_shotCoolDown <= 0.0f)																	// and it'a a possible rate of fire
			{
				PlayerProjectileManager.Instance.Fire(													// fire from the barrel to the turget position
					m_firePosition.position,
					m_target.position,
					m_shotPrefabIndex,
					m_firePosition,
					2
					);

				// After firing, the turret cannot fire again for m_fireRate seconds.
				m_shotCoolDown = m_fireRate;
			}

			if (m_shotCoolDown > 0.0f)																// count down cool down
			{
				m_shotCoolDown -= Time.deltaTime;
			}

			// DO EXPIRY

			m_currentTime += Time.deltaTime;														// update clock

			if (m_maxTime > 0.0f && m_currentTime >= m_maxTime)
			{
				m_explosion.SetActive(true);
				m_skeletonAnimation.gameObject.SetActive(false);
				m_shadow.SetActive(false);
				m_currentTime = 0.0f;
				m_state = DeployState.Exploding;
			}

			break;

		////////////////////////////////////////
		// Exploding
		////////////////////////////////////////

		case DeployState.Exploding:															// kill this time around

			// Reuses m_currentTime, which was reset on entering this state, to time the two second
			// wait before destruction.
			m_currentTime += Time.deltaTime;												// destroy the parent after 2 seconds to let the effect play out

			if (m_currentTime >= 2.0f)
			{
				Destroy(gameObject);
			}

			break;
		}
	}

	public void OpenAnimFinished()
	{
		m_state = DeployState.Open;
		AudioManager.Instance.PlayItemRobot(transform.position);
	}

	////////////////////////////////////////
	// Target
	////////////////////////////////////////

	void UpdateTarget()																			// try to find a target if we don't have one
	{
		if (m_targetEnemy == null)
		{
			m_targetEnemy = EnemyManager.Instance.GetClosestEnemyTo(m_barrel.position, true);	// get a monster

			if (m_targetEnemy)																	// if we got one
			{
				AudioManager.Instance.PlayItemRobot(transform.position);						// watch sfx
				m_target = m_targetEnemy.midPosition;											// set aiming
			}
		}
		else
		{
			// A target is kept only while it is idle or in knockback; in any other state it is
			// dropped and a new closest enemy is picked next frame.
			if (m_targetEnemy.State != Enemy.EnemyState.ES_idle &&								// if enemy is neither idle nor in knockback
			    m_targetEnemy.State != Enemy.EnemyState.ES_knockback)
			{
				m_targetEnemy = null;															// lose the enemy so we look for a new one
			}
		}
	}
}
