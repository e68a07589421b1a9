/*
 * A breakable object that loses health when hit, but only once its Throwable is armed. Every
 * collision and trigger, on enter and on stay, goes through Collision, which takes 1 damage per
 * layer-16 PlayerProjectile and an Explosion's scenery damage from layers 20 and 21. Each hit
 * starts a short sprite flash that Update ends. At zero health the sprite and shadow are hidden,
 * the explosion object is shown and the component disables itself.
 */
using UnityEngine;
using DG.Tweening;

public class Pinata : MonoBehaviour
{
    public int m_startHealth;
    [Space(5)]
    public SpriteRenderer m_sprite;
    public SpriteRenderer m_shadow;
    public Throwable m_throwable;
    public GameObject m_explosionObject;

    private int m_health;
    private SimpleSpriteEffects m_spriteEffects;

    private float m_flashTimer;

    private void Start()
    {
        m_health = m_startHealth;
        m_spriteEffects = m_sprite.GetComponent<SimpleSpriteEffects>();
    }

    private void Update()
    {
        if (!GameGlobals.Instance.IsPlaying())
            return;

        // A flash lasts 0.05 seconds of playing time, and StopFlashing runs once when the timer
        // crosses zero.
        if (m_flashTimer > 0)
        {
            m_flashTimer -= Time.deltaTime;
            if (m_flashTimer <= 0)
                m_spriteEffects.StopFlashing();
        }
    }

    private void OnCollisionEnter2D(Collision2D Coll)
    {
        Collision(Coll.gameObject);
    }
    private void OnCollisionStay2D(Collision2D Coll)
    {
        Collision(Coll.gameObject);
    }
    private void OnTriggerEnter2D(Collider2D Coll)
    {
        Collision(Coll.gameObject);
    }
    private void OnTriggerStay2D(Collider2D Coll)
    {
        Collision(Coll.gameObject);
    }

    private void Collision(GameObject go)
    {
        if (!m_throwable.IsArmed)
            return;

        if (go.layer == 16)
        {
            Debug.Log("pinata hit by bullet");
            PlayerProjectile projectile = go.GetComponent<PlayerProjectile>();
            if (projectile == null)
            {
                Debug.LogWarning("pinata hit by something in Player Projectile layer that has no PlayerProjectile: " + go.name);
                return;
            }
            projectile.Collided(gameObject);

            TakeDamage(1);
            AudioManager.Instance.PlayHittingGhost(transform.position);
        }
        if (go.layer == 20 || go.layer == 21)
        {
            Explosion explosion = go.GetComponent<Explosion>();
            // Nothing is dealt for zero scenery damage, or when the explosion can't damage this
            // object or reports it as immune. DamagedGameObject is told only after the damage is
            // applied.
            if (explosion && explosion._damageScenery != 0 && explosion.CanDamageGameObject(gameObject) && !explosion.IsGameObjectImmune(gameObject))
            {
                Debug.Log("pinata hit by explosion");
                TakeDamage(explosion._damageScenery);
                explosion.DamagedGameObject(gameObject);
            }
        }
    }

    private void TakeDamage(int amount)
    {
        m_health -= amount;
        m_flashTimer = .05f;
        m_spriteEffects.StartFlashing();

        // One large explosion hit can push health below zero; any value at or under zero breaks
        // the pinata.
        if (m_health <= 0)
        {
            m_sprite.gameObject.SetActive(false);
            m_shadow.gameObject.SetActive(false);
            m_explosionObject.SetActive(true);
            AudioManager.Instance.PlayItemExplosion(transform.position);
            AudioManager.Instance.PlaySFX(null, "Item_Cheering");
            this.enabled = false;
        }
    }
}
