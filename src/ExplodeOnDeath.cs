/*
 * Follows the parent Enemy's midPosition each LateUpdate. Explode reparents it under EnemyManager
 * so it outlives the enemy. Once the enemy reads as destroyed, it counts deleteTimer seconds of
 * play and then destroys itself.
 */
using UnityEngine;

public class ExplodeOnDeath : MonoBehaviour
{
    [SerializeField] float deleteTimer;

    private Enemy m_enemy;
    private float m_deleting;

	// Use this for initialization
	void Start ()
    {
		m_enemy = transform.parent.GetComponent<Enemy>();
	}

    void LateUpdate()
    {
        if (!GameGlobals.Instance.IsPlaying()) return;

        if (m_enemy != null)
            transform.position = m_enemy.midPosition.position;
        else
        {
            m_deleting += Time.deltaTime;
            if (m_deleting >= deleteTimer)
            {
                Destroy(gameObject);
            }
        }
    }

    public void Explode()
    {
        transform.SetParent(EnemyManager.Instance.transform);

        m_deleting = 0f;
    }
}
