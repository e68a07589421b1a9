using DG.Tweening;
using UnityEngine;

/// <summary>
/// The smoke cloud the Smokeys share. The first Smokey makes it and each one registers; a charge
/// switches it on for a while. It goes when the last Smokey is killed or the enemies are cleared.
/// </summary>
public class BlockingSmoke : MonoBehaviour
{
    public static BlockingSmoke Instance;

    [Tooltip("Alpha of the smoke when it is on")]
    [Range(0f, 1f)]
    public float m_smokeAlpha = 0.9f;

    public float m_fadeInTime = 0.5f;
    public float m_fadeOutTime = 1f;

    public bool isSmokeEnabled { get; private set; }

    [Header("Debug")]
    [SerializeField]
    private int m_smokeyCount;

    [SerializeField]
    private float m_timer;

    private SpriteRenderer[] m_sprites;

    private void Awake()
    {
        if ((bool)Instance && Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }

        Instance = this;

        m_sprites = GetComponentsInChildren<SpriteRenderer>();
        Fade(0f, 0f);
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void Update()
    {
        if (!GameGlobals.Instance.IsPlaying())
        {
            return;
        }

        if (isSmokeEnabled)
        {
            m_timer -= Time.deltaTime;
            if (m_timer <= 0f)
            {
                isSmokeEnabled = false;
                Fade(0f, m_fadeOutTime);
            }
        }
    }

    public void SwitchOn(float duration)
    {
        isSmokeEnabled = true;
        m_timer = duration;
        Fade(m_smokeAlpha, m_fadeInTime);
    }

    public void RegisterSmokey()
    {
        m_smokeyCount++;
    }

    public void SmokeyKilled()
    {
        m_smokeyCount--;
        if (m_smokeyCount <= 0)
        {
            ClearSmokeys();
        }
    }

    /// <summary>
    /// Instance is cleared at once, so a Smokey starting this frame makes a new cloud.
    /// </summary>
    public void ClearSmokeys()
    {
        m_smokeyCount = 0;
        isSmokeEnabled = false;
        Instance = null;
        Destroy(gameObject);
    }

    private void Fade(float alpha, float time)
    {
        for (int i = 0; i < m_sprites.Length; i++)
        {
            m_sprites[i].DOKill();
            m_sprites[i].DOFade(alpha, time);
        }
    }
}
