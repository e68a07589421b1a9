/*
 * A one-shot charge weapon mounted on the player's vacuum. Setup runs once, blocks normal player
 * firing, plays the charge sound and spawns the charge prefab as a child. After m_shootTime
 * seconds of playing time, Shoot fires a projectile and a visual effect through
 * PlayerProjectileManager toward a point ahead of the gun. Destroy then lifts the firing block and
 * removes this object.
 */
using UnityEngine;

public class Railgun : MonoBehaviour
{
    [Header("Settings")]
    [Tooltip("Shot timings")]
    public float m_shootTime;
    [Tooltip("Charge up prefab to use")]
    public GameObject m_chargePrefab;
    [Tooltip("Shot prefab to use")]
    public int m_shotPrefabIndex;
    [Tooltip("Visual effect prefab")]
    public int m_vfxPrefabIndex;
    [Header("SFX")]
    public string m_chargeSFX;
    public string m_shootSFX;

    private bool m_setupDone;
    [Header("Debug")]
    [SerializeField]
    private float m_currentTime;

    private void Start()
    {
        Setup();
    }

    private void Update()
    {
        if (!GameGlobals.Instance.IsPlaying())
            return;

        m_currentTime += Time.deltaTime;
        // Shoot ends by destroying this object, so the shot is taken once.
        if (m_currentTime >= m_shootTime)
            Shoot();
    }

    private void LateUpdate()
    {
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

        Debug.Log("Railgun blocking player firing");
        PlayerControls.Instance.BlockPlayerFromFiring = true;

        if (m_chargeSFX != string.Empty)
            AudioManager.Instance.PlaySFX(transform, m_chargeSFX);

        if (m_chargePrefab)
        {
            GameObject charge = Instantiate(m_chargePrefab, transform.position, transform.rotation);
            charge.transform.SetParent(transform);
            charge.transform.localPosition = new Vector3(0, 0, 0);
            charge.transform.localRotation = Quaternion.Euler(0, 0, 0);
        }
    }

    public void Stop()
    {
    }

    private void Shoot()
    {
        if (m_shootSFX != string.Empty)
            AudioManager.Instance.PlaySFX(transform, m_shootSFX);

        //find a point directly past our gun to shoot at
        transform.localPosition = Vector3.zero;
        // With a 90 degree local rotation, this object's X axis runs along the vacuum's local Y.
        // The 200 unit step therefore lands 200 units ahead of the muzzle along that axis; that
        // position is read as the target and then reset.
        transform.localEulerAngles = new Vector3(0, 0, 90);
        transform.Translate(200, 0, 0);

        Vector2 stopPos = transform.position;
        transform.localPosition = Vector3.zero;

        //fire the shot
        GameObject projectile = PlayerProjectileManager.Instance.Fire(transform.position, stopPos, m_shotPrefabIndex, PlayerControls.Instance.Vacuum.transform, 0);
        // The projectile takes the same 90 degree local rotation, so it faces along the shot line.
        projectile.transform.rotation = transform.rotation;

        //fire a vfx
        PlayerProjectileManager.Instance.Fire(transform.position, stopPos, m_vfxPrefabIndex, PlayerControls.Instance.Vacuum.transform, 0);

        Destroy();
    }

    private void Destroy()
    {
        Debug.Log("Railgun releasing player firing");
        // This must run before the object goes away, or the player stays unable to fire.
        PlayerControls.Instance.BlockPlayerFromFiring = false;
        Destroy(gameObject);
    }
}
