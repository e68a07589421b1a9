/*
 * A shield attached to the player or to the vacuum end. It registers itself with PlayerControls,
 * bounces off layer-11 EnemyProjectiles and ends after m_maxHits hits or m_maxTime seconds,
 * whichever limits are non-zero. Setup runs once, attaches the shield and fades in the child named
 * "sprite"; each blocked shot flashes m_hitColour and briefly shrinks the sprite. Stop disables
 * the collider, grows and fades the sprite, and destroys the object when the growth finishes;
 * OnDestroy then clears the shield from PlayerControls.
 */
using UnityEngine;
using DG.Tweening;

public class Shield : MonoBehaviour
{
    [Header("Settings")]
    [Tooltip("Does this only last for an amount of hits? 0 = infinite")]
    public int m_maxHits;
    [Tooltip("Does this only last for an amount of time? 0 = infinite")]
    public float m_maxTime;
    [Tooltip("Where does it attach?")]
    public AttachTo m_attachPoint;
    public Color m_hitColour;
    [Header("SFX")]
    public string m_startSFX;
    public string m_endSFX;

    private bool m_setupDone;
    [Header("Debug")]
    [SerializeField]
    private int m_currentHits = 0;
    [SerializeField]
    private float m_currentTime = 0;

    private Collider2D m_collider;
    private SpriteRenderer m_spriteRenderer;
    private Color m_startColour;
    private float m_startScale;

    private bool m_flickerVisible;


    public enum AttachTo
    {
        PlayerMid,
        VacuumEnd
    }

    private void Start()
    {
        Setup();
    }

    private void Update()
    {
        if (m_maxTime > 0)
        {
            if (!GameGlobals.Instance.IsPlaying())
                return;

            m_currentTime += Time.deltaTime;
            // Over the last 20% of the duration the sprite toggles every frame. For example,
            // m_maxTime 10 flickers from 8 seconds and stops at 10.
            if (m_currentTime >= m_maxTime * .8f)
            {
                m_flickerVisible = !m_flickerVisible;
                m_spriteRenderer.enabled = m_flickerVisible;

                if (m_currentTime >= m_maxTime)
                {
                    // Leaves the sprite visible for the exit animation whatever the flicker state
                    // was.
                    m_spriteRenderer.enabled = true;
                    Stop();
                }
            }
        }
    }

    private void LateUpdate()
    {
        transform.localPosition = Vector3.zero;
    }

    private void OnCollisionEnter2D(Collision2D Coll)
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

    private void OnDestroy()
    {
        PlayerControls.Instance.SetShield(null);
    }

    public void Setup()
    {
        if (m_setupDone)
            return;
        m_setupDone = true;

        PlayerControls.Instance.SetShield(this);

        if (m_startSFX != string.Empty)
            AudioManager.Instance.PlaySFX(transform, m_startSFX);

        switch (m_attachPoint)
        {
            case AttachTo.PlayerMid:
                transform.SetParent(PlayerControls.Instance.CentreBodyTransform);
                break;
            case AttachTo.VacuumEnd:
                transform.SetParent(PlayerControls.Instance.Vacuum.transform);
                break;
        }

        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;
        transform.localRotation = Quaternion.Euler(0, 0, 0);

        m_collider = GetComponent<Collider2D>();
        m_spriteRenderer = transform.Find("sprite").GetComponent<SpriteRenderer>();
        m_startColour = m_spriteRenderer.color;
        m_startScale = m_spriteRenderer.transform.localScale.x;
        // The sprite starts with SetAlpha(0) applied and fades to its original alpha over 0.25
        // seconds.
        m_spriteRenderer.color = m_spriteRenderer.color.SetAlpha(0);
        m_spriteRenderer.DOFade(m_startColour.a, .25f);

        AudioManager.Instance.PlayItemBoing(transform.position);
    }

    public void Stop()
    {
        // A disabled collider marks a shield that is already stopping, so later calls from Update
        // or from further hits do nothing.
        if (!m_collider.enabled)
            return;

        if (m_endSFX != string.Empty)
            AudioManager.Instance.PlaySFX(transform, m_endSFX);

        m_collider.enabled = false;

        // Kills running fade-in or hit tweens so they don't fight the exit scale and fade.
        m_spriteRenderer.transform.DOKill();
        // Grows to twice the starting scale over 0.25 seconds, and Destroy runs when this
        // completes.
        m_spriteRenderer.transform.DOScale(Vector3.one * m_startScale * 2, .25f).SetEase(Ease.InOutBack).OnComplete(Destroy);
        m_spriteRenderer.DOKill();
        m_spriteRenderer.DOFade(0, .25f).SetEase(Ease.InQuad);
    }

    private void Collision(GameObject go)
    {
        if (go.layer == 11)
        {
            EnemyProjectile ep = go.GetComponent<EnemyProjectile>();
            if (ep)
            {
                AudioManager.Instance.PlayItemBoing(transform.position);

                ep.Collided();
                m_spriteRenderer.DOColor(m_hitColour, .05f).SetEase(Ease.OutQuart).OnComplete(BackToNormalColour);
                m_spriteRenderer.transform.DOScale(Vector3.one * m_startScale * .9f, .05f);
                // With m_maxHits at 0, hits are not counted.
                if (m_maxHits > 0)
                {
                    m_currentHits++;

                    if (m_currentHits >= m_maxHits)
                        Stop();
                }
            }
        }
    }

    private void Destroy()
    {
        Destroy(gameObject);
    }

    private void BackToNormalColour()
    {
        // Colour and scale return over 0.05 seconds, so a hit flash lasts about 0.1 seconds in
        // all.
        m_spriteRenderer.DOColor(m_startColour, .05f).SetEase(Ease.InQuart);
        m_spriteRenderer.transform.DOScale(Vector3.one * m_startScale, .05f);
    }
}
