/*
 * Runs an idle loop that alternates between wandering toward the current target and a charge that
 * spawns a pool of lava. The State setter does the setup for each state and then passes the value
 * to the base. ProcessIdle calls HandleLava first on every tick and then moves between states.
 * HandleLava runs the lava's own lifecycle: spawn, expand, wait, disappear and destroy. The charge
 * setup, HandleLava and CleanUp share the lava object, its spine state and its light, and a new
 * charge can begin only once the previous lava is gone.
 */
using UnityEngine;
using DG.Tweening;

public class Idle_Foundry : IdleBehaviour
{
    [Space]
    [Header("Wander Times")]
    [Tooltip("For how long will the idle last?")]
    [SerializeField] private ScalingValue wanderTimeMin;
    [SerializeField] private ScalingValue wanderTimeMax;

    [Space]
    [Header("Attack")]
    [Tooltip("Add the lava gameobject to spawn during the attack")]
    [SerializeField] private GameObject lavaPrefab;
    [SerializeField] private Transform lavaPosition;
    [SerializeField] private float lavaWait = 4f;
    [SerializeField] private float screenShake = 2f;
    /// <summary>
    /// Lifecycle step of the lava. Its default, Lava_Init, idles until m_lava is assigned, and
    /// Lava_End parks it until the next charge sets it back to Lava_Init.
    /// </summary>
    private LavaState m_LavaState;
    private Vector2 m_targetPos;
    /// <summary>
    /// Seconds until the wander target is refreshed. ChooseTargetCoords resets it to 1, so the
    /// target follows the player about once a second.
    /// </summary>
    private float m_updateTimer;
    private GameObject m_lava;
    private Spine.AnimationState m_spineAnim;
    private Light m_lavaLamp;
    private float m_maxLightIntensity;
    private float m_LavaWaitTime;

    [Space]
    [Header("Debug")]
    [SerializeField] private float m_calculatedIdleTimeMin;
    [SerializeField] private float m_calculatedIdleTimeMax;

    private enum LavaState
    {
        Lava_Init,
        Lava_Expand,
        Lava_Wait,
        Lava_Disappear,
        Lava_Destroy,
        Lava_End,
    }

    #region Unity
    protected override void Start()
    {
        base.Start();
        m_calculatedIdleTimeMin = wanderTimeMin.ScaledValue(_myEnemy.Difficulty);
        m_calculatedIdleTimeMax = wanderTimeMax.ScaledValue(_myEnemy.Difficulty);
        CreateNavAgentIfNeeded();
    }

    #endregion

    protected override IdleState State
    {
        get { return _idleState; }
        set
        {
            switch (value)
            {
                case IdleState.IS_Wander:
                    TurnAgent(true);
                    _myEnemy.DoNotFire(true);
                    _myEnemy.CanBeInterruptedBySuck = true;
                    _myEnemy.CanKnockBack = true;
                    _myEnemy.CanHitPause = false;
                    _myEnemy.FaceTarget();
                    _myEnemyAnimationController.IdleMove();
                    // The float overload of Random.Range returns any value between the bounds. For
                    // example, bounds of 2 and 5 give a wander of 2 to 5 seconds before
                    // ProcessIdle may charge.
                    _stateTimerMax = Random.Range(m_calculatedIdleTimeMin, m_calculatedIdleTimeMax);
                    ChooseTargetCoords();
                    break;
                case IdleState.IS_Charge_ChargeUp:
                    TurnAgent(false);
                    _myEnemy.MoveTargetPosition = transform.position;
                    _myEnemy.DoNotFire(true);
                    _myEnemy.FaceTarget();
                    _myEnemyAnimationController.ChargeChargeUp();
                    AudioManager.Instance.PlayGhostAttack(_myEnemy);
                    break;
                case IdleState.IS_Charge_Charge:
                    _myEnemy.CanBeInterruptedBySuck = false;
                    _myEnemy.CanKnockBack = false;
                    _myEnemyAnimationController.PlayAnim("Charge", false, true);
                    CameraShake.Instance.TriggerShake(screenShake);
                    // The lava appears at lavaPosition with the prefab's own rotation. It is
                    // parented to the EnemyManager, so it does not move with this enemy.
                    m_lava = Instantiate(lavaPrefab, lavaPosition.position, lavaPrefab.transform.rotation);
                    m_lava.transform.SetParent(EnemyManager.Instance.transform);
                    m_LavaState = LavaState.Lava_Init;
                    // Unity's null check is also true once an earlier lava, and its light with it,
                    // has been destroyed. Each new lava therefore re-reads its own light and
                    // maximum intensity before the light is dimmed to zero for the fade-up.
                    if (m_lavaLamp == null)
                    {
                        m_lavaLamp = m_lava.transform.GetComponentInChildren<Light>();
                        m_maxLightIntensity = m_lavaLamp.intensity;
                    }
                    m_lavaLamp.intensity = 0;
                    break;
                case IdleState.IS_Charge_End:
                    _myEnemyAnimationController.PlayAnim("Charge_End", false, true);
                    break;
                default:
                    break;
            }
            base.State = value;
        }
    }

    public override void ProcessIdle()
    {
        base.ProcessIdle();
        // Runs on every tick whatever the idle state, so the lava keeps expanding, waiting and
        // disappearing while the enemy wanders again.
        HandleLava();
        switch (State)
        {
            case IdleState.IS_Wander:
                if (m_updateTimer <= 0f)
                {
                    ChooseTargetCoords();
                }
                else
                {
                    m_updateTimer -= Time.deltaTime;
                }

                // Charges when the target is reached or the wander time is used up. If lava from
                // the previous charge still exists, it keeps wandering instead.
                if (_myEnemy.AtPosition(_myEnemy.MoveTargetPosition) || _stateTimer > _stateTimerMax)
                {
                    if (m_lava == null)
                    {
                        State = IdleState.IS_Charge_ChargeUp;
                    }
                }
                break;
            case IdleState.IS_Charge_ChargeUp:
                // Each charge step waits for its animation to finish before moving to the next,
                // and the last step returns to IS_Wander.
                if (_animationFinished)
                {
                    State = IdleState.IS_Charge_Charge;
                }
                break;
            case IdleState.IS_Charge_Charge:
                if (_animationFinished)
                {
                    State = IdleState.IS_Charge_End;
                }
                break;
            case IdleState.IS_Charge_End:
                if (_animationFinished)
                {
                    State = IdleState.IS_Wander;
                }
                break;
            default:
                break;
        }
    }

    public override void IdleStarts()
    {
        base.IdleStarts();
        State = IdleState.IS_Wander;
    }

    public override void IdleEnds()
    {
        base.IdleEnds();
    }

    public override void CleanUp()
    {
        base.CleanUp();
        // If idle is cleaned up while lava still exists, the lava plays its disappear animation,
        // its collision child shrinks over 1.5 s, and the object is destroyed after 0.7 s without
        // waiting for HandleLava.
        if(m_lava != null)
        {
            m_spineAnim.SetAnimation(0, "Dissapear", false);
            m_lava.transform.Find("Collision").transform.DOScale(0f, 1.5f).SetEase(Ease.OutCubic);
            Destroy(m_lava, 0.7f);
        }
    }

    private void ChooseTargetCoords()
    {
        // Aims straight at the current target, clamps that point into the room and, when a navmesh
        // point lies within 100 units, snaps to it.
        m_targetPos = _myEnemy.CurrentTarget.transform.position;
        m_targetPos = GameGlobals.Instance.CurrentRoom.ClampToRoom(m_targetPos);

        if (NavMeshUtils2D.ClosestPositionOnNavMesh(m_targetPos, 100.0f, out Vector2 hit))
        {
            m_targetPos = hit;
        }

        if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
        {
            m_agent.destination = m_targetPos;
        }

        _myEnemy.MoveTargetPosition = m_targetPos;
        AWDebug.DrawDebugCross(m_targetPos, Color.cyan, 5f);
        m_updateTimer = 1f;
    }

    private void HandleLava()
    {
        switch (m_LavaState)
        {
            // Waits until the charge has created the lava, then arms the wait time, caches the
            // lava's spine animation state and starts its sound.
            case LavaState.Lava_Init:
                if (m_lava != null)
                {
                    m_LavaWaitTime = lavaWait;
                    m_LavaState = LavaState.Lava_Expand;
                    m_spineAnim = m_lava.GetComponentInChildren<Spine.Unity.SkeletonAnimation>().state;
                    AudioManager.Instance.PlaySFX(m_lava.transform, "EnemyAttack_Lava");
                }
                break;
            case LavaState.Lava_Expand:
                // Expand is started only once. The collision scale tween and the light fade-up are
                // requested on every tick of this step. When the non-looping Expand completes, the
                // lava switches to a looping Idle and begins its wait.
                if (m_spineAnim.GetCurrent(0).Animation.Name != "Expand")
                {
                    m_spineAnim.SetAnimation(0, "Expand", false);
                }
                m_lava.transform.Find("Collision").transform.DOScale(1, 2f).SetEase(Ease.OutCubic);
                if (m_spineAnim.GetCurrent(0).IsComplete)
                {
                    m_spineAnim.SetAnimation(0, "Idle", true);
                    m_LavaState = LavaState.Lava_Wait;
                }
                m_lavaLamp.DOIntensity(m_maxLightIntensity, 2f);
                break;
            case LavaState.Lava_Wait:
                m_LavaWaitTime -= Time.deltaTime;
                if (m_LavaWaitTime <= 0)
                {
                    m_LavaState = LavaState.Lava_Disappear;
                }
                break;
            case LavaState.Lava_Disappear:
                // Runs for a single tick: it starts the disappear animation, shrinks the collision
                // and dims the light over 1.5 s, then moves on.
                m_spineAnim.SetAnimation(0, "Dissapear", false);
                m_lava.transform.Find("Collision").transform.DOScale(0f, 1.5f).SetEase(Ease.OutCubic);
                m_lavaLamp.DOIntensity(0f, 1.5f); ;
                m_LavaState = LavaState.Lava_Destroy;
                break;
            case LavaState.Lava_Destroy:
                // Once the disappear animation completes, the lava's sound is stopped before the
                // object is destroyed, and the lifecycle parks in Lava_End.
                if (m_spineAnim.GetCurrent(0).IsComplete)
                {
                    AudioManager.Instance.StopSFX(m_lava.transform);
                    Destroy(m_lava);
                    m_LavaState = LavaState.Lava_End;
                }
                break;
            case LavaState.Lava_End:
                break;
            default:
                break;
        }
    }
}
