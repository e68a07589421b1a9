/*
 * When it starts, the object attaches to the player's vacuum and blocks player firing. Update
 * counts play time up to m_shootTime, then Shoot fires one projectile, pushes the player back, and
 * Destroy removes the object and lifts the block. LateUpdate keeps it pinned to the vacuum origin.
 */
using UnityEngine;
using Rewired;
using DG.Tweening;

public class NoiseyCricket : MonoBehaviour
{
    [Header("Settings")]
    [Tooltip("Shot timings")]
    public float m_shootTime;
    [Tooltip("Shot prefab to use")]
    public int m_shotPrefabIndex;
    public float m_kickbackForce;

    [Header("SFX")]
    public string m_shootSFX;

    /// <summary>
    /// Lets Setup run only once, so calling it before Start does not repeat the parenting or the
    /// firing block.
    /// </summary>
    bool m_setupDone = false;

    [Header("Debug")]
    [SerializeField] float m_currentTime = 0.0f;

    void Start()
    {
        Setup();
    }

    void Update()
    {

        if (!GameGlobals.Instance.IsPlaying())
        {
            return;
        }

        // Time advances only while the game is playing, so pauses delay the shot.
        m_currentTime += Time.deltaTime;

        if (m_currentTime >= m_shootTime)
        {
            Shoot();
        }
    }

    void LateUpdate()
    {
        // This runs after all Update work, so the object stays at the vacuum origin every frame.
        transform.localPosition = Vector3.zero;
    }

    public void Setup()
    {
        if (m_setupDone)
            return;
        m_setupDone = true;

        transform.SetParent(PlayerControls.Instance.Vacuum.transform);
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;
        transform.localRotation = Quaternion.Euler(0, 0, 0);

        Debug.Log(gameObject.name + " blocking player firing");
        // This stays set until Destroy clears it after the shot.
        PlayerControls.Instance.BlockPlayerFromFiring = true;
    }

    public void Stop()
    {
    }

    private void Shoot()
    {
        if (m_shootSFX != string.Empty)
            AudioManager.Instance.PlaySFX(transform, m_shootSFX);        

        transform.localPosition = Vector3.zero;

        // Rotating to 90 degrees and moving 200 units along local x finds a world point ahead of
        // the vacuum. That point is kept as oldPos, then the position is reset so Fire gets both
        // the origin and that point.
        transform.localEulerAngles = new Vector3(0, 0, 90);
        transform.Translate(200, 0, 0);

        Vector2 oldPos = transform.position;

        transform.localPosition = Vector3.zero;

        PlayerProjectileManager.Instance.Fire(transform.position,
            oldPos,
            m_shotPrefabIndex,
            PlayerControls.Instance.Vacuum.transform, 0);

        // The direction runs from the aim point back to the origin, opposite the shot, so the
        // nudge kicks the player backward.
        PlayerControls.Instance.NudgePlayer(((Vector2)transform.position - oldPos).normalized * m_kickbackForce);

        // Each object fires once, because it is removed right after.
        Destroy(); //destroy self
    }

    void Destroy()
    {
        Debug.Log($"NoiseyCricket releasing player firing");
        PlayerControls.Instance.BlockPlayerFromFiring = false;
        // The call with no argument uses this class's Destroy. This call passes an argument, so it
        // uses Unity's Object.Destroy.
        Destroy(gameObject);
    }
}
