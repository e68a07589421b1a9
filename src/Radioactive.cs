/*
 * Attaches a timed radioactive effect to the player's centre body and mirrors it on the HUD. Setup
 * runs once, from Start or earlier by a caller, parents the effect and turns on the RadioactiveRod
 * HUD item for m_duration. Update counts playing time and calls Stop once; Stop halts particles
 * and collision and fades the light out before the object is destroyed. OnDestroy turns the HUD
 * item off.
 */
using UnityEngine;
using DG.Tweening;

public class Radioactive : MonoBehaviour
{
    [Header("Settings")]
    [Tooltip("Duration")]
    public int m_duration;
    [Header("SFX")]
    public string m_startSFX;
    public string m_endSFX;
    [Header("Handles")]
    public ParticleSystem m_particles;
    public GameObject m_collision;
    public Light m_light;

    private bool m_setupDone;
    private bool m_stopped;
    [Header("Debug")]
    [SerializeField]
    private float m_currentTime;

    private BonusEffectItemHUD m_effectHUD;

    private void Start()
    {
        Setup();
    }

    private void Update()
    {
        if (!GameGlobals.Instance.IsPlaying())
            return;

        m_currentTime += Time.deltaTime;
        if (m_currentTime >= m_duration && !m_stopped)
        {
            m_stopped = true;
            Stop();
        }
    }

    private void LateUpdate()
    {
        // Pins the effect to its parent's origin after all Update movement each frame.
        transform.localPosition = Vector3.zero;
    }

    void OnDestroy()
    {
        if (m_effectHUD)
            m_effectHUD.TurnOff();
    }

    public void Setup()
    {
        if (m_setupDone)
            return;
        m_setupDone = true;

        if (m_startSFX != string.Empty)
            AudioManager.Instance.PlaySFX(transform, m_startSFX);

        transform.SetParent(PlayerControls.Instance.CentreBodyTransform);
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;
        transform.localRotation = Quaternion.Euler(0, 0, 0);
        if (m_effectHUD == null)
            m_effectHUD = BonusEffectPanelHUD.Instance.GetBonusEffectHUD(BonusEffectItemType.RadioactiveRod);
        m_effectHUD.TurnOn(m_duration);
    }

    public void Stop()
    {
        if (m_endSFX != string.Empty)
            AudioManager.Instance.PlaySFX(transform, m_endSFX);

        m_particles.Stop();
        m_collision.SetActive(false);
        // The object is destroyed only after the 0.5 second light fade completes.
        m_light.DOIntensity(0f, .5f).OnComplete(Destroy);
    }

    private void Destroy()
    {
        Destroy(gameObject);
    }
}
