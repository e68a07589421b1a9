/*
 * On Start, the area of each circle collider is searched for layer 18 colliders. Each Enemy behind
 * them is collected once, and all of them are knocked back away from the player's position.
 */
using System.Collections.Generic;
using UnityEngine;

public class PartyPopper : MonoBehaviour
{
    public CircleCollider2D[] m_colliders;
    public float m_knockbackAmount;
    public float m_knockbackDamage;

    void Start()
    {
        //find enemies in the colliders and knock back
        List<Enemy> enemies = new List<Enemy>();

        foreach (CircleCollider2D i in m_colliders)
        {
            // This is a single query using the collider's position and radius, not contact events.
            var hits = Physics2D.OverlapCircleAll(i.transform.position, i.radius);
            foreach (var hit in hits)
            {
                if (hit.gameObject.layer == 18) //enemy shot detection
                {
                    Enemy enemy = hit.GetComponent<EnemyShotCollision>().Enemy;

                    if (enemy)
                    {
                        // Without this check, overlapping circles or several colliders on one
                        // enemy would apply the knockback more than once.
                        if (!enemies.Contains(enemy)){
                            enemies.Add(enemy);
                        }
                        
                    }
                }
            }
        }

        foreach (Enemy i in enemies)
        {
            Debug.Log($"enemy {i.name}");
            i.KnockbackFromPoint((Vector2)PlayerControls.Instance.transform.position, 1000, m_knockbackAmount, m_knockbackDamage, false, false);
        }               
    }
}
