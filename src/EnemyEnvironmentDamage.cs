/*
 * Finds colliders within 30 units of this object. For each collider whose GameObject is on layer
 * 17 and carries BulletCollision, it applies damageEnvironmentAmount at this position. An object
 * with several colliders in range is hit once per collider.
 */
using UnityEngine;

public class EnemyEnvironmentDamage : MonoBehaviour
{
    [SerializeField] private int damageEnvironmentAmount = 10;

    public void CauseDamage()
    {
        Vector2 m_rocksDirection = (transform.position - transform.position).normalized;
        Collider2D[] colliderArray = Physics2D.OverlapCircleAll(transform.position, 30);

        for (int i = 0; i < colliderArray.Length; i++)
        {
            var bulletCollision = colliderArray[i].gameObject.GetComponent<BulletCollision>();

            if (colliderArray[i].gameObject.layer == 17 && bulletCollision != null)
            {
                bulletCollision.Damage(damageEnvironmentAmount, (Vector2)transform.position + m_rocksDirection, m_rocksDirection, true, false, -1);
            }

        }
    }
}
