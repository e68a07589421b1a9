/*
 * Runs a stationary enemy that reacts to being dazed and, in some variants, blows itself up. The
 * serialized variant picks the behaviour. Office only regenerates after a daze. Park explodes when
 * idle is entered after a daze. Restaurant winds up and explodes when it takes damage. Factory and
 * Ghostworld do the same when the target comes within range. Update only records that a daze
 * happened; the flag is acted on when IS_Idle is entered, and ProcessIdle clears it for the
 * regenerating variants once health is back to its start value. Every explosion path activates the
 * attached explosion, spawns a shockwave and kills the enemy.
 */
using UnityEngine;

public class Idle_Squit : IdleBehaviour
{
    ////////////////////////////////////////////////////////////////////////
    // Parameters
    ////////////////////////////////////////////////////////////////////////
    #region Parameters

    [Space]
    [Header("Explosion")]
    [SerializeField] private ExplodeOnDeath explosion;

    // copy implementation. Easier to debug
    private float m_savedEnemyHealth;
    /// <summary>
    /// Set from Update while the enemy is dazed and read when IS_Idle is entered. Only the recovery
    /// branches in ProcessIdle clear it, so for Park it stays set once raised.
    /// </summary>
    private bool m_EnemyWasDazed = false;

    [Space]
    [Tooltip("Choose Squit type")]
    [SerializeField] private EnemyBehaviour m_EnemyBehaviour;

    /// <summary>
    /// Compared against Vector2.Distance to the current target. At the default of 50, Factory and
    /// Ghostworld wind up once the target is 50 units away or closer.
    /// </summary>
    [Tooltip("How close can the player get before it explodes?")]
    [SerializeField] private float targetPosDistance = 50;

    /// <summary>
    /// Used as the fade duration for both the Park daze tint and the charge tint.
    /// </summary>
    [Tooltip("How slow will it be colored red?")]
    [SerializeField] private float colorFadeTime = 3;

    /// <summary>
    /// This radius and the three values below go straight to ShockwaveManager.CreateShockwave in
    /// both explosion paths.
    /// </summary>
    [Tooltip("How bit will the shockwave of the explosion be?")]
    [SerializeField] private float shockwaveRadius = 0.1f;
    [SerializeField] private float shockwaveIntensity = 5.0f;
    [SerializeField] private float shockwaveSpeedMultiplier = 25.0f;
    [SerializeField] private float shockwaveWaveSize = 0.025f;

    /// <summary>
    /// Unity stores the chosen member as its number. The explicit values keep existing choices
    /// pointing at the same variant if the members are reordered.
    /// </summary>
    private enum EnemyBehaviour
    {
        Office_Squit = 0,
        Park_Squit = 1,
        Restaurant_Squit = 2,
        Factory_Squit = 3,
        Ghostworld_Squit = 4,
    }

    #endregion Parameters

    ////////////////////////////////////////////////////////////////////////
    // Initialisation
    ////////////////////////////////////////////////////////////////////////
    #region Initialisation

    override protected void Start()
    {
        base.Start();

        // This is the baseline for IsEnemyDamaged. It is taken once here and only lowered
        // afterwards, when a hit is detected.
        m_savedEnemyHealth = _myEnemy.Health;
    }

    #endregion Initialisation

    ////////////////////////////////////////////////////////////////////////
    // Main Update
    ////////////////////////////////////////////////////////////////////////
    #region Main Update

    override protected void Update()
    {
        // Noting the daze here lets the IS_Idle setup react to it the next time idle is entered.
        switch (m_EnemyBehaviour)
        {
            case EnemyBehaviour.Office_Squit:
            case EnemyBehaviour.Restaurant_Squit:
            case EnemyBehaviour.Factory_Squit:
            case EnemyBehaviour.Ghostworld_Squit:

                if (_myEnemy.State == Enemy.EnemyState.ES_dazed)
                {
                    m_EnemyWasDazed = true;
                }
                break;
            case EnemyBehaviour.Park_Squit:
                if (_myEnemy.State == Enemy.EnemyState.ES_dazed)
                {
                    // The flag guard starts the red fade once per daze, rather than restarting it
                    // on every frame the enemy stays dazed.
                    if (!m_EnemyWasDazed)
                    {
                        m_EnemyWasDazed = true;

                        // Set enemy color to red
                        _myEnemyAnimationController.FadeColour(Color.red, colorFadeTime, 0.0f);
                    }
                }
                break;
            default:
                break;
        }
    }

    #endregion Main Update

    ////////////////////////////////////////////////////////////////////////
    // State Machine
    ////////////////////////////////////////////////////////////////////////
    #region State Machine

    override protected IdleState State
    {
        get
        {
            return _idleState;
        }

        set
        {
            switch (value)
            {
                case IdleState.IS_Idle:

                    switch (m_EnemyBehaviour)
                    {
                        case EnemyBehaviour.Office_Squit:
                        case EnemyBehaviour.Restaurant_Squit:
                        case EnemyBehaviour.Factory_Squit:
				case EnemyBehaviour.Ghostworld_Squit:

                            // These regen settings and the invincibility stay in force until
                            // ProcessIdle sees Health at or above StartHealth.
                            if (m_EnemyWasDazed)
                            {
                                // The enemy was dazed. 100% bonus heath. Rate of 50% of max per second. Invincible
                                _myEnemy.percentageOfHealthToRegen = 1.0f;
                                _myEnemy.healthRegenRate = 50;
                                _myEnemy.Invincible(true);
                            }
                            break;

                        case EnemyBehaviour.Park_Squit:

                            // Park has no attack states of its own. A daze followed by entering
                            // idle is what makes it explode.
                            if (m_EnemyWasDazed)
                            {
                                explosion.gameObject.SetActive(true);
                                explosion.Explode();
                                ShockwaveManager.Instance.CreateShockwave(transform.position, shockwaveRadius, shockwaveIntensity, shockwaveSpeedMultiplier, shockwaveWaveSize);
                                _myEnemy.Die();
                            }
                            break;
                        default:
                            break;
                    }

                    _myEnemy.DoNotFire(true);
                    _myEnemy.CanBeInterruptedBySuck = true;
                    _myEnemy.CanKnockBack = false;
                    _myEnemy.CanHitPause = false;
                    _myEnemyAnimationController.IdleStill();
                    _myEnemy.FaceTarget();
                    // Holding MoveTargetPosition at the current spot keeps the Squit stationary
                    // while idle.
                    _myEnemy.MoveTargetPosition = transform.position;
                    break;

                case IdleState.IS_Attack_In:

                    // Only Restaurant, Factory and Ghostworld play charge animations. Other
                    // variants just stop firing and face the target.
                    switch (m_EnemyBehaviour)
                    {
                        case EnemyBehaviour.Restaurant_Squit:
                        case EnemyBehaviour.Factory_Squit:
				case EnemyBehaviour.Ghostworld_Squit:
                            _myEnemyAnimationController.PlayAnim("Charge_Pre", false, true);
                            break;
                    }

                    _myEnemy.DoNotFire(true);
                    _myEnemy.FaceTarget();
                    break;

                case IdleState.IS_Attack:

                    switch (m_EnemyBehaviour)
                    {
                        case EnemyBehaviour.Restaurant_Squit:
                        case EnemyBehaviour.Factory_Squit:
				case EnemyBehaviour.Ghostworld_Squit:
                            _myEnemyAnimationController.PlayAnim("Charge", false, true);
                            // The red tint starts with the Charge animation and builds over
                            // colorFadeTime before the blast in IS_Attack_Out.
                            _myEnemyAnimationController.FadeColour(Color.red, colorFadeTime, 0.0f);
                            break;
                    }

                    _myEnemy.CanBeInterruptedBySuck = false;
                    // Every state this class sets up switches firing off. The enemy's threat comes
                    // only from the explosion paths.
                    _myEnemy.DoNotFire(true);
                    break;

                case IdleState.IS_Attack_Out:

                    switch (m_EnemyBehaviour)
                    {
                        case EnemyBehaviour.Restaurant_Squit:
                        case EnemyBehaviour.Factory_Squit:
				case EnemyBehaviour.Ghostworld_Squit:
                            // The explosion, shockwave and Die all happen as soon as IS_Attack_Out
                            // is entered, not when its animation ends.
                            explosion.gameObject.SetActive(true);
                            explosion.Explode();
                            ShockwaveManager.Instance.CreateShockwave(transform.position, shockwaveRadius, shockwaveIntensity, shockwaveSpeedMultiplier, shockwaveWaveSize);
                            _myEnemy.Die();
                            break;
                    }
               

                    _myEnemy.DoNotFire(true);
                    break;

                default:
                    break;
            }

            base.State = value;
        }
    }

    override public void ProcessIdle()
    {
        base.ProcessIdle();

        switch (State)
        {
            case IdleState.IS_Idle:

                switch (m_EnemyBehaviour)
                {
                    case EnemyBehaviour.Office_Squit:

                        // Office has no attack branch. Its only work in idle is ending the
                        // post-daze regen once health reaches StartHealth.
                        if (m_EnemyWasDazed && _myEnemy.Health >= _myEnemy.StartHealth)
                        {
                            // if he is dazed and has regained his health
                            // he will go back to being normal. He loses his bonus heath. We assume the bonus he had was turned into real health.

                            _myEnemy.healthRegenRate = 0;
                            _myEnemy.Invincible(false);
                            m_EnemyWasDazed = false;
                        }

                        break;

                    case EnemyBehaviour.Restaurant_Squit:

                        if (m_EnemyWasDazed)
                        {
                            if (_myEnemy.Health >= _myEnemy.StartHealth)
                            {
                                // if he is dazed and as regained his health
                                // he will go back to being normal. He loses his bonus heath. We assume the bonus he had was turned into real health.

                                _myEnemy.healthRegenRate = 0;
                                _myEnemy.Invincible(false);
                                m_EnemyWasDazed = false;
                                // Re-saving the baseline measures later hits from the recovered
                                // health. Example: with a saved value of 100 and recovered health
                                // of 150, a hit to 120 would not count against 100, but it does
                                // count against 150.
                                m_savedEnemyHealth = _myEnemy.Health;
                            }
                        }

                        else
                        {
                            // Damage triggers a wind-up only when the Squit is not dazed.
                            // IsEnemyDamaged isn't called during the regen, so hits taken then
                            // don't move the baseline.
                            if (IsEnemyDamaged())
                            {
                                State = IdleState.IS_Attack_In;
                            }
                        }
                        break;

                    case EnemyBehaviour.Factory_Squit:
			case EnemyBehaviour.Ghostworld_Squit:
                            // Factory and Ghostworld trigger on distance alone and never consult
                            // IsEnemyDamaged, so they don't re-save health after recovering.
                            if (m_EnemyWasDazed)
                            {
                                if (_myEnemy.Health >= _myEnemy.StartHealth)
                                {
                                    // if he is dazed and as regained his health
                                    // he will go back to being normal. He loses his bonus heath. We assume the bonus he had was turned into real health.

                                    _myEnemy.healthRegenRate = 0;
                                    _myEnemy.Invincible(false);
                                    m_EnemyWasDazed = false;
                                }
                            }

                            else
                            {
                                if (Vector2.Distance(transform.position, _myEnemy.CurrentTarget.transform.position) <= targetPosDistance)
                                {
                                    State = IdleState.IS_Attack_In;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                    break;

            // Each attack state advances only when its animation finishes. For the exploding
            // variants, Die has already been called on entering IS_Attack_Out.
            case IdleState.IS_Attack_In:
                if (_animationFinished)
                {
                    State = IdleState.IS_Attack;
                }
                break;

            case IdleState.IS_Attack:
                if (_animationFinished)
                {
                    State = IdleState.IS_Attack_Out;
                }
                break;

            case IdleState.IS_Attack_Out:
                if (_animationFinished)
                {
                    State = IdleState.IS_Idle;
                }
                break;
            default:
                break;
        }
    }

    override public void IdleStarts()
    {
        base.IdleStarts();
        // Entering IS_Idle here applies any pending daze, so each idle spell starts with the regen
        // setup or the Park explosion check.
        State = IdleState.IS_Idle;
    }

    override public void IdleEnds()
    {
        base.IdleEnds();
    }

    override public void CleanUp()
    {
        base.CleanUp();
    }

    #endregion State Machine

    ////////////////////////////////////////////////////////////////////////
    // Private Functions
    ////////////////////////////////////////////////////////////////////////
    #region Private Functions

    private bool IsEnemyDamaged()
    {
        // Reports each hit once and lowers the baseline. Example: saved 10 and health 7 returns
        // true and stores 7, so the next tick at 7 returns false. A rise in health never raises
        // the baseline here.
        if (_myEnemy.Health < m_savedEnemyHealth)
        {
            m_savedEnemyHealth = _myEnemy.Health;
            return true;
        }
        else
        {
            return false;
        }
    }

    #endregion Private Functions
}
