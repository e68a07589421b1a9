using UnityEngine;
using DG.Tweening;

/// <summary>
/// Once armed, any contact on layer 18 or 25 starts a one-shot countdown. The mine beeps during the
/// countdown and then explodes.
/// </summary>
public class ProximityMine : MonoBehaviour
{
    public SpriteRenderer m_sprite;
    public SpriteRenderer m_shadow;
    public Throwable m_throwable;
    public GameObject m_explosionObject;
    /// <summary>
    /// Length of countdown before explosion
    /// </summary>
    public float m_countdownTimer = 1;
    /// <summary>
    /// Handle for spriteFlash component (StartFlashing/StopFlashing)
    /// </summary>
    private SimpleSpriteEffects m_spriteEffects;
    /// <summary>
    /// Set to true once the Ghost enters the trigger to start the countdown
    /// </summary>
    private bool m_triggered = false;
    /// <summary>
    /// Remaining countdown before explosion
    /// </summary>
    private float m_timer;
    /// <summary>
    /// How often to play the sfx beep
    /// </summary>
    private float m_beepTimer;

    /// <summary>
    /// Get handle for spriteFlash
    /// </summary>
    private void Start()
    {
        m_spriteEffects = m_sprite.GetComponent<SimpleSpriteEffects>();
    }

    private void Update()
    {
        if (!GameGlobals.Instance.IsPlaying())
            return;

        if (m_triggered)
        {
            m_timer -= Time.deltaTime;

            if (m_timer < 0)
            {
                AudioManager.Instance.PlayItemExplosion(transform.position);
                m_sprite.gameObject.SetActive(false);
                m_shadow.gameObject.SetActive(false);
                m_explosionObject.SetActive(true);
                // Disabling stops Update, so the explosion branch runs once.
                this.enabled = false;
            }
            else
            {
                m_beepTimer -= Time.deltaTime;
                if (m_beepTimer <= 0)
                {
                    // m_beepTimer starts at 0, so the first beep plays on the first counting
                    // frame. A 1 second countdown gives about four beeps.
                    m_beepTimer = .25f;
                    AudioManager.Instance.PlaySFX(transform, "Item_Beep");
                }
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D Coll)
    {
        Collision(Coll.gameObject);
    }
    /// <summary>
    /// Stay as well as Enter, so something already inside the trigger sets the mine off once it
    /// arms.
    /// </summary>
    private void OnTriggerStay2D(Collider2D Coll)
    {
        Collision(Coll.gameObject);
    }

    private void Collision(GameObject go)
    {
        // Only the first qualifying contact starts the countdown; later contacts do not reset it.
        if (m_triggered)
            return;

        if (!m_throwable.IsArmed)
            return;

        if (go.layer == 18 || go.layer == 25)
        {
            m_timer = m_countdownTimer;
            m_triggered = true;
            m_spriteEffects.StartFlashing();
        }
    }
}
