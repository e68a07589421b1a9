/*
 * Drives a boss fireball that starts at m_startOffset relative to its parent, moves toward the
 * parent's origin each physics step, and plays an impact when it gets there. Start reads the
 * BossSpawnAttack on the parent, so the fireball must be a child of one. FixedUpdate moves it.
 * Update turns its collider on below a set height and, near the origin, switches to Impact: it
 * shakes the camera, spawns floor slime and plays a sound. When the impact animation completes,
 * teardown goes through the parent. Both loops pause while the game is not playing.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

public class BossFireball : MonoBehaviour {

	public float m_speed;

	public float m_impactAnimLength;

	public float m_turnOnCollisionHeight;

	[Space(5f)]
	public float m_cameraShake;

	public Vector2 m_startOffset;

	public SkeletonAnimation m_skeletonAnimation;


	[Space(5f)]
	public float m_scaleRandomMin = 0.8f;
	public float m_scaleRandomMax = 1f;

	/// <summary>
	/// Half-width of the band around local y 0 in which Update treats the fireball as arrived, so a
	/// fireball at y 1.5 triggers the impact.
	/// </summary>
	private const float ARRIVAL_ACCURACY = 2f;

	[Header("Debug")]
	[SerializeField]
	private AttackState m_state;
	private float m_timer;
	private Collider2D m_collider;

	private BossSpawnAttack m_bossSpawnAttack;

	private enum AttackState {
		None,
		FlyIn,
		Impact,
		TidyUp,
	}


	// Use this for initialization
	void Start () {
		m_timer = 0f;
		m_state = AttackState.FlyIn;

		m_collider = GetComponent<Collider2D>();
		// The collider stays off during the early descent; Update enables it once local y drops
		// below m_turnOnCollisionHeight.
		m_collider.enabled = false;

		transform.localPosition = m_startOffset;

		m_bossSpawnAttack = transform.parent.GetComponent<BossSpawnAttack>();

		m_skeletonAnimation.state.SetAnimation(0, "Idle", true);

		float Scale = UnityEngine.Random.Range(m_scaleRandomMin, m_scaleRandomMax);
		m_skeletonAnimation.transform.localScale = new Vector3(Scale, Scale, 1f);

		AudioManager.Instance.PlayBoss_FireballShoot(transform.position);
	}
	
	// Update is called once per frame
	void Update () {
		if(!GameGlobals.Instance.IsPlaying() || m_state == AttackState.None) {
			return;
		}

		m_timer += Time.deltaTime;

		switch(m_state) {
			case AttackState.FlyIn:
				if(!m_collider.enabled) {
					if(transform.localPosition.y < m_turnOnCollisionHeight) {
						m_collider.enabled = true;
					}
				}

				if(transform.localPosition.y < ARRIVAL_ACCURACY) {
					if(transform.localPosition.y > -ARRIVAL_ACCURACY) {
						m_timer = 0f;
						transform.localPosition = Vector3.zero;
						TrackEntry Entry = m_skeletonAnimation.state.SetAnimation(0, "Impact", false);
						// The completion callback removes the fireball only while the state is
						// still Impact, because SetAnimFinished checks the state first.
						Entry.Complete += delegate {
							SetAnimFinished();
						};

						CameraShake.Instance.TriggerShake(m_cameraShake);

						FloorSlimeManager.Instance.Spawn(transform.position);

						AudioManager.Instance.PlayBoss_FireballSplat(transform.position);

						m_state = AttackState.Impact;
					}
				}
				break;
			case AttackState.Impact:
				break;
		}
	}

	void FixedUpdate() {
		if(!GameGlobals.Instance.IsPlaying()) {
			return;
		}

		if(m_state == AttackState.FlyIn) {
			transform.localPosition = Vector2.MoveTowards(transform.localPosition, Vector3.zero, m_speed * Time.deltaTime);
			// A local y below zero is snapped to the origin, which puts it inside the arrival
			// band.
			if(transform.localPosition.y < 0f) {
				transform.localPosition = Vector3.zero;
			}
		}
	}

	public void Remove() {
		m_bossSpawnAttack.Remove();
	}

	public void SetAnimFinished() {
		if(m_state == AttackState.Impact) {
			Remove();
		}
	}
}
