/*
 * Times one boss attack at a spot. After the delay given to Setup it shows a floor target. After
 * m_targetDisplayTimePreAttack it fades the target and activates the attack object, then fades the
 * target later if it is still showing. Setup must run first, because Update does nothing in the
 * default None state and the target is created there. Remove destroys the target together with
 * this object; BossFireball calls it once its impact is done.
 */
using UnityEngine;

public class BossSpawnAttack : MonoBehaviour {

	public float m_targetDisplayTimePreAttack;
	public float m_targetDisplayTimeDuringAttack;

	public GameObject m_attackObject;

	[Header("Debug")]
	[SerializeField]
	private AttackState m_state;
	private float m_timer;
	private float m_triggerDelay;

	private FloorTarget m_floorTarget;

	private enum AttackState {
		None,
		Hidden,
		Target,
		LaunchedAttack
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(!GameGlobals.Instance.IsPlaying() || m_state == AttackState.None) {
			return;
		}

		m_timer += Time.deltaTime;

		switch(m_state) {
			case AttackState.Hidden:
				if(m_timer >= m_triggerDelay) {
					// The target is shown 0.1 shorter than the wait before launch, so a pre-attack
					// time of 1.0 displays it for 0.9.
					m_floorTarget.Place(transform.position, m_targetDisplayTimePreAttack - 0.1f);
					m_timer = 0f;
					m_state = AttackState.Target;
				}
				break;
			case AttackState.Target:
				if(m_timer >= m_targetDisplayTimePreAttack) {
					m_floorTarget.FadeOut();
					m_timer = 0f;
					m_state = AttackState.LaunchedAttack;

					m_attackObject.SetActive(true);
				}
				break;
			case AttackState.LaunchedAttack:
				// The target may already be gone or fading, so FadeOut is requested at most once,
				// after m_targetDisplayTimeDuringAttack.
				if(m_floorTarget && !m_floorTarget.FadingOut && m_timer >= m_targetDisplayTimeDuringAttack) {
					m_floorTarget.FadeOut();
				}
				break;
		}
	}

	public void Setup(float delay) {
		m_state = AttackState.Hidden;
		//create the target object under this one so it's removed when this goes
		GameObject FT = Instantiate(EnemyManager.Instance._floorTarget, Vector3.zero, transform.rotation);
		m_floorTarget = FT.GetComponent<FloorTarget>();
		m_floorTarget.Enemy = BossFightController.Instance.Boss;
		m_floorTarget.Setup();
		// The attack object stays hidden until the Target phase ends.
		m_attackObject.SetActive(false);
		m_triggerDelay = delay;
		m_timer = 0f;
	}

	public void Remove() {
		if(m_floorTarget) {
			Destroy(m_floorTarget.gameObject);
		}

		Destroy(gameObject);
	}
}
