/*
 * Pins an effect object to its parent Enemy's midPosition each LateUpdate. Explode detaches it
 * under EnemyManager and activates its children, so it outlives the enemy. Once the enemy
 * reference reads as destroyed, it deletes itself after _deleteTimer seconds of play.
 */
using UnityEngine;

public class ExplodeOnDazed : MonoBehaviour
{
    public float _deleteTimer;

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
            if (m_deleting >= _deleteTimer)
            {
                Destroy(gameObject);
            }
        }
    }

    public void Explode()
    {
        transform.SetParent(EnemyManager.Instance.transform);

        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }

        m_deleting = 0f;
    }
}
