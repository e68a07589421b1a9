/*
 * Singleton that creates player shots under itself, tracks the live ones per player index in
 * capped lists, and holds the timed pickup damage multipliers that PlayerProjectile.Fire reads.
 * Fire creates a prefab, calls the shot's own Fire, then files it. If that player already has 20
 * tracked shots, the oldest is removed and despawned. Update counts each pickup timer down; when
 * one runs out, its multiplier goes back to 1 and its HUD item turns off. During an engine
 * cutscene, all shots are deleted.
 */
using System.Collections.Generic;
using UnityEngine;


public class PlayerProjectileManager : MonoBehaviour
{
    public static PlayerProjectileManager Instance;

    public GameObject[] _projectilePrefab;

    /// <summary>
    /// One list per player index 0 to 2; shots with any other index are never tracked or capped.
    /// </summary>
    [SerializeField] List<PlayerProjectile>[] _projectiles;
    const int MAX_PROJECTILES = 20;

    public float ElectricMultiplier { get; private set; }
    float m_electricTimer = 0.0f;
    BonusEffectItemHUD m_electricEffectHUD;

    public float FireMultiplier { get; private set; }
    public float FireHeatMultiplier { get; private set; }
    float m_fireTimer = 0.0f;
    BonusEffectItemHUD m_fireEffectHUD;

    public float UnicornMultiplier { get; private set; }
    public int UnicornShots { get; private set; }
    float m_unicornTimer = 0.0f;
    BonusEffectItemHUD m_unicornEffectHUD;

    public float BeetleJuiceMultiplier { get; private set; }
    float m_beetleJuiceTimer = 0.0f;
    BonusEffectItemHUD m_beetleJuiceEffectHUD;

    void Awake()
    {
        // The first instance wins; any later one is destroyed at once.
        if (Instance && Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }
        Instance = this;
    }

    void Start ()
    {
        // A value of 1 means no effect, because PlayerProjectile only applies multipliers above 1.
        ElectricMultiplier = 1.0f;
        FireMultiplier = 1.0f;
        FireHeatMultiplier = 1.0f;
        UnicornMultiplier = 1.0f;
        UnicornShots = 0;
        BeetleJuiceMultiplier = 1.0f;

        _projectiles = new List<PlayerProjectile>[3];
        for (int i = 0; i < _projectiles.Length; i++)
        {
            _projectiles[i] = new List<PlayerProjectile>();
        }
    }

    void Update ()
    {
        if (GameGlobals.Instance.IsEngineCutscene())
        {
            // Checked before IsPlaying, so shots are cleared even while play is stopped.
            DeleteAllProjectiles();
        }

        if (!GameGlobals.Instance.IsPlaying())
            return;

        // Timers tick only while playing, so a pause also pauses pickup durations.
        if (m_electricTimer > 0.0f)
        {
            m_electricTimer -= Time.deltaTime;

            if (m_electricTimer <= 0.0f)
            {
                ElectricMultiplier = 1.0f;
                // The timer becomes positive only in SetElectric, which also fetches the HUD item,
                // so it is set by the time the timer runs out; the same holds for the three timers
                // below.
                m_electricEffectHUD.TurnOff();
            }
        }

        if (m_fireTimer > 0.0f)
        {
            m_fireTimer -= Time.deltaTime;

            if (m_fireTimer <= 0.0f)
            {
                FireMultiplier = 1.0f;
                FireHeatMultiplier = 1.0f;

                m_fireEffectHUD.TurnOff();
            }
        }

        if (m_unicornTimer > 0.0f)
        {
            m_unicornTimer -= Time.deltaTime;

            if (m_unicornTimer <= 0.0f)
            {
                UnicornMultiplier = 1.0f;
                UnicornShots = 0;

                m_unicornEffectHUD.TurnOff();
            }
        }

        if (m_beetleJuiceTimer > 0.0f)
        {
            m_beetleJuiceTimer -= Time.deltaTime;

            if (m_beetleJuiceTimer <= 0.0f)
            {
                BeetleJuiceMultiplier = 1.0f;

                m_beetleJuiceEffectHUD.TurnOff();
            }
        }
    }

    public GameObject Fire(Vector2 Position, Vector2 Destination, int PrefabIndex, Transform FireTransform, int PlayerIndex)
    {
        // PrefabIndex picks the prefab and is not range-checked.
        GameObject Projectile = Instantiate(_projectilePrefab[PrefabIndex], Position, transform.rotation);
        Projectile.transform.parent = transform;

        PlayerProjectile ShotComponent = Projectile.GetComponent<PlayerProjectile>();
        // The shot's Fire sets its PlayerIndex, so it must run before AddProjectile files it.
        ShotComponent.Fire(Position, Destination, FireTransform, PlayerIndex);

        AddProjectile(ShotComponent);

        return Projectile;
    }

    public void StopAllProjectiles()
    {
        PlayerProjectile[] pps = GetComponentsInChildren<PlayerProjectile>();
        for (int i = 0; i < pps.Length; i++)
        {
            // PS_despawning only disables the collider and stops Move. PlayerProjectile's own
            // Update does not destroy a shot in that state, and the shot stays in the lists.
            pps[i].GetComponent<PlayerProjectile>().State = PlayerProjectile.ProjectileState.PS_despawning;
        }
    }

    public void DeleteAllProjectiles()
    {
        PlayerProjectile[] pps = GetComponentsInChildren<PlayerProjectile>();
        for (int i = 0; i < pps.Length; i++)
        {
            // Destroy takes effect at the end of the frame, while the lists are cleared at once.
            Destroy(pps[i].gameObject);
        }

        ClearProjectileLists();
    }

    public void SetElectric (float Time, float DamageMultiplier)
    {
        // Calling again restarts the duration and replaces the multiplier rather than adding to
        // it.
        m_electricTimer = Time;
        ElectricMultiplier = DamageMultiplier;

        if (m_electricEffectHUD == null)
        {
            m_electricEffectHUD = BonusEffectPanelHUD.Instance.GetBonusEffectHUD(BonusEffectItemType.Electric);
        }

        m_electricEffectHUD.TurnOn(Time);
    }

    public void SetFire(float Time, float DamageMultiplier)
    {
        m_fireTimer = Time;
        FireMultiplier = DamageMultiplier;
        // Halfway between 1 and the damage multiplier. Example: 3 gives a heat multiplier of 2.
        FireHeatMultiplier = Mathf.Lerp(1.0f, DamageMultiplier, 0.5f);

        if (m_fireEffectHUD == null)
        {
            m_fireEffectHUD = BonusEffectPanelHUD.Instance.GetBonusEffectHUD(BonusEffectItemType.Fire);
        }

        m_fireEffectHUD.TurnOn(Time);
    }

    public void SetUnicorn (float Time, float DamageMultiplier, int Shots)
    {
        m_unicornTimer = Time;
        UnicornMultiplier = DamageMultiplier;
        UnicornShots = Shots;

        if (m_unicornEffectHUD == null)
        {
            m_unicornEffectHUD = BonusEffectPanelHUD.Instance.GetBonusEffectHUD(BonusEffectItemType.Unicorn);
        }

        m_unicornEffectHUD.TurnOn(Time);
    }

    public void SetBeetleJuice(float Time, float DamageMultiplier)
    {
        m_beetleJuiceTimer = Time;
        BeetleJuiceMultiplier = DamageMultiplier;

        if (m_beetleJuiceEffectHUD == null)
        {
            m_beetleJuiceEffectHUD = BonusEffectPanelHUD.Instance.GetBonusEffectHUD(BonusEffectItemType.BeetleJuice);
        }

        m_beetleJuiceEffectHUD.TurnOn(Time);
    }

    public void RemoveProjectile (PlayerProjectile projectile)
    {
        int playerIndex = projectile.PlayerIndex;

        // Indices outside 0 to 2 were never filed, so there is nothing to remove.
        if (playerIndex < 0 || playerIndex >= _projectiles.Length)
        {
            return;
        }

        // The shot is removed before Despawn. Despawn goes through Collided and SwitchOff, which
        // calls this method again; that second Remove finds nothing, and the nested Despawn sees
        // the shot already inactive.
        _projectiles[playerIndex].Remove(projectile);

        if (projectile != null)
        {
            projectile.Despawn();
        }
    }

    public void SwitchOffAllProjectileLights ()
    {
        // Covers lights on shots and on impact effects, which are parented under this object, but
        // not spawn effects, which sit under the firing transform.
        Light[] lights = GetComponentsInChildren<Light>();
        for (int i = 0; i < lights.Length;i++)
        {
            lights[i].enabled = false;
        }
    }

    void ClearProjectileLists ()
    {
        for (int i = 0; i < _projectiles.Length; i++)
        {
            _projectiles[i].Clear();
        }
    }

    void AddProjectile (PlayerProjectile projectile)
    {
        int playerIndex = projectile.PlayerIndex;

        if (playerIndex < 0 || playerIndex >= _projectiles.Length)
        {
            return;
        }

        // Example: with 20 shots filed, a 21st makes the one at index 0 be removed and despawned
        // first, so the count stays at 20.
        if (_projectiles[playerIndex].Count >= MAX_PROJECTILES)
        {
            PlayerProjectile oldestProjectile = _projectiles[playerIndex][0];
            RemoveProjectile(oldestProjectile);
        }

        _projectiles[playerIndex].Add(projectile);
    }
}
