/*
 * Sends whatever touches the player's circle collider to the right response. Enemy shots,
 * projectiles and explosions, matched by layer number, go through TryPlayerDamage. Holes, doors,
 * elevators and pickups, matched by tag, go to the parent PlayerBase unless the player is a ghost.
 * TryPlayerDamage asks PlayerBase.TakeHit for one point of damage. Only when that hit lands does
 * it play the crash effect and hit sound and, for player index 0, apply the sick pay and revenge
 * bonuses.
 */
using UnityEngine;

public class PlayerHitbox : MonoBehaviour
{
    /// <summary>
    /// Must be assigned in the Inspector, because TryPlayerDamage calls Trigger on it for every hit
    /// that lands.
    /// </summary>
    public PlayerHitCrash _playerHitCrash;

    PlayerBase _playerBase;
    CircleCollider2D _myCollider;
    BonusState _bonus;

    void Start ()
    {
        // The hitbox sits on a child object, and PlayerBase is read from its direct parent.
        _playerBase = transform.parent.GetComponent<PlayerBase>();
        _myCollider = GetComponent<CircleCollider2D>();
    }

    void Update ()
    {
        
    }

    void LateUpdate ()
    {
        // Runs after every Update and puts the hitbox back on its parent's origin, undoing any
        // local offset of its own transform.
        transform.localPosition = Vector3.zero;
    }

    void OnCollisionEnter2D (Collision2D Coll)
    {
        Collision(Coll.gameObject);
    }

    void OnTriggerEnter2D (Collider2D Coll)
    {
        Collision(Coll.gameObject);
    }

    /// <summary>
    /// A trigger overlap reruns Collision on every physics step it lasts; whether repeated damage
    /// lands is left to TakeHit.
    /// </summary>
    void OnTriggerStay2D (Collider2D Coll)
    {
        Collision(Coll.gameObject);
    }

    public void TurnOff ()
    {
        _myCollider.enabled = false;
    }

    public void TurnOn ()
    {
        _myCollider.enabled = true;
    }

    public Vector2 Position ()
    {
        // Adds the collider's local offset to the world position as it is, without applying
        // rotation or scale.
        return transform.position + (Vector3)_myCollider.offset;
    }

    public bool TryPlayerEnvironmentDamage(GameObject go)
    {
        // With no enemy, a hit that lands can never trigger revenge damage.
        return TryPlayerDamage(go, null);
    }

    void Collision (GameObject go)
    {
        // Layers are checked before tags, so an object on layer 18, 11 or 21 never reaches the tag
        // checks.
        if (go.layer == 18)
        {
            EnemyShotCollision shot = go.GetComponent<EnemyShotCollision>();
            if (shot)
            {
                Enemy enemy = shot.Enemy;
                if (enemy)
                {
                    if (!enemy.CanDamagePlayer)
                        return;

                    // The enemy dies on contact before damage is tried, so it dies even when
                    // TakeHit refuses the hit.
                    if (enemy.DieOnContactWithPlayer)
                        enemy.Die(false);
                    
                    if (TryPlayerDamage(go, enemy))
                        enemy.HurtThePlayer();
                }
            }
        }
        else if (go.layer == 11)
        {
            EnemyProjectile projectile = go.GetComponent<EnemyProjectile>();
            if (projectile)
            {
                TryPlayerDamage(go, projectile.FiringEnemy);
                // The projectile is told it collided whether or not the damage landed.
                projectile.Collided(null);
            }
            else
            {
                // Anything else on this layer deals environmental damage with no enemy attached.
                TryPlayerDamage(go, null);
            }
        }
        else if (go.layer == 21)
        {
            Explosion explosion = go.GetComponent<Explosion>();

            if (explosion != null && explosion._damagePlayer > 0 && explosion.CanDamageGameObject(gameObject))
            {
                // r is a roll in [0,1] lowered by half the luck. Example: avoid chance 0.3, luck
                // 0.2 and a roll of 0.35 give r = 0.25, which is not above 0.3, so the hit is
                // avoided. An avoid chance under 0.01 means every explosion is applied.
                float r = Random.value - PlayerControls.Instance.LuckModifier * 0.5f;

                if (BonusState.Instance.m_Data.ExplosionAvoidChance < 0.01f || r > BonusState.Instance.m_Data.ExplosionAvoidChance)
                {
                    if (TryPlayerDamage(go, null))
                    {
                        explosion.DamagedGameObject(gameObject);
                    }
                }

                // Runs whether the hit landed, was refused or was avoided, so the explosion
                // records the player in every case.
                explosion.DamagedGameObject(gameObject);
            }            
        }
        else if (go.CompareTag("hole"))
        {
            // Ghost players pass through holes, doors, elevators and pickups with no effect.
            if (_playerBase.m_isAGhost)
                return;

            _playerBase.InAHole(go);
        }
        else if (go.CompareTag("door"))
        {
            if (_playerBase.m_isAGhost)
                return;

            _playerBase.EnteringDoor(go);
        }
        else if (go.CompareTag("elevator"))
        {
            if (_playerBase.m_isAGhost)
                return;

            _playerBase.EnteringElevator(go);
        }
        else if (go.CompareTag("pickup"))
        {
            if (_playerBase.m_isAGhost)
                return;

            _playerBase.OnTouchPickup(go);
        }
    }

    bool TryPlayerDamage (GameObject go, Enemy enemy)
    {
        if (_playerBase.TakeHit (go, true, 1, true))
        {
            _playerHitCrash.Trigger(go, transform.position);
            AudioManager.Instance.PlayPlayerHit(transform.position);

            // Bonus perks apply only to player index 0.
            if (_playerBase.m_playerIndex == 0)
            {
                _bonus = BonusState.Instance;

                // sick pay
                if (_bonus.m_Data.SickPayMultiplier > 0)
                {
                    // Example: multiplier 2 gives 40 and 200 as the value pair and 10 and 15 as
                    // the note counts. From 5 upward, both minimums are capped at 100 and 15.
                    int minValuePerNote = Mathf.Min(100, _bonus.m_Data.SickPayMultiplier * 20);  // 20% per rank (up to 100% = 5 ranks)
                    int minNotes = Mathf.Min(15, _bonus.m_Data.SickPayMultiplier * 5);
                    MoneySpawner.Instance.Spawn(transform.position, minValuePerNote, minValuePerNote * 5, minNotes, 15);
                }

                // Only hits carrying an enemy that is not immune trigger revenge, so environmental
                // hits and projectiles with no firing enemy skip it.
                if (_bonus.m_Data.RevengeAmount > 0 && enemy != null && !enemy.m_immuneToSweetRevengePerk)
                {
                    enemy.DoPercentageDamage(_bonus.m_Data.RevengeAmount, 0, false);
                }
            }
            return true;
        }

        return false;
    }
}
