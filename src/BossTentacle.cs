/*
 * Drives one boss tentacle through a spawn, idle, attack and exit cycle. Spine animation
 * completion events and the per-frame Update switch both act on the shared m_state field. Start
 * plays Spawn and registers the tentacle with BossFightController, and the Spawn clip's Complete
 * callback moves it to Idle. Touching the player while Idle starts the side-to-side attack, during
 * which Update switches the tip collider on and off in four timed windows. Once its lifetime
 * passes m_leaveTime, the tentacle waits a short random delay, plays Exit, and on completion
 * unregisters itself and removes the parent BossSpawnAttack.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;

public class BossTentacle : MonoBehaviour
{
    [Header("Debug")]
    [SerializeField] private AttackState m_state;
    /// <summary>
    /// Seconds spent in the current state, reset on entering Idle, Attack and AboutToLeave; it
    /// times the attack windows and the pre-exit delay.
    /// </summary>
    [SerializeField] private float m_stateTimer;
    /// <summary>
    /// Seconds since spawn, never reset, so the Idle check compares the whole lifetime against
    /// m_leaveTime; it only advances while the game is playing.
    /// </summary>
    [SerializeField] private float m_timer;
    /// <summary>
    /// Which of the four collider windows of the attack comes next; at 4 all windows are done and
    /// no condition in Update matches.
    /// </summary>
    [SerializeField] private int m_attackPhase;

    public SkeletonAnimation m_skeletonAnimation;
    public Collider2D m_tipCollider;
    private Collider2D m_collider;
    private BossSpawnAttack m_bossSpawnAttack;

    public float m_totalTimeMin;
    public float m_totalTimeMax;

    private const float ARRIVAL_ACCURACY = 2f;

    /// <summary>
    /// Holds the total lifetime rolled in Start, then is reused by GoAway as the short delay before
    /// Exit.
    /// </summary>
    [SerializeField] private float m_leaveTime;

    private enum AttackState
    {
        None = 0,
        Spawn = 1,
        Idle = 2,
        Attack = 3,
        AboutToLeave = 4,
        Exit = 5
    }

    private void Start()
    {
        // Flip graphic randomly
        if (UnityEngine.Random.Range(0, 2) == 0)
        {
            // Range with int arguments excludes the upper bound, so this is a 0 or 1 roll and
            // about half the tentacles are mirrored.
            transform.localScale = new Vector3(-1f, 1f, 1f);
        }

        // Needs a parent holding BossSpawnAttack, because Remove calls it at the end of the Exit
        // animation.
        m_bossSpawnAttack = transform.parent.GetComponent<BossSpawnAttack>();

        m_leaveTime = UnityEngine.Random.Range(m_totalTimeMin, m_totalTimeMax);

        // Animation starting
        m_stateTimer = 0f;
        m_state = AttackState.Spawn;
        AudioManager.Instance.PlayBoss_ArmSpawn(transform.position);

        m_tipCollider.enabled = false;

        // The Complete handler is bound to this entry only, so it fires once when Spawn ends and
        // switches to Idle; the queued looping Idle entry has no handler.
        TrackEntry track = m_skeletonAnimation.state.SetAnimation(0, "Spawn", false);
        track.Complete += delegate {
            SetAnimFinished();
        };
        m_skeletonAnimation.state.AddAnimation(0, "Idle", true, 0f);

        BossFightController.Instance.AddTentacle();
    }

    private void Update()
    {
        if (!GameGlobals.Instance.IsPlaying() || m_state == AttackState.None) return;

        m_stateTimer += Time.deltaTime;
        m_timer += Time.deltaTime;

        switch (m_state)
        {
            case AttackState.Spawn:
                break;
            case AttackState.Idle:
                if (m_timer > m_leaveTime)
                {
                    GoAway();
                }
                break;
            case AttackState.Attack:
                // Example for phase 0: the collider turns on once m_stateTimer passes 0.594 and
                // off after 0.756, the phase becomes 1, and the next window opens at 0.972. After
                // the fourth window closes the collider stays off until the clip completes.
                if (m_tipCollider.enabled)
                {
                    // Switch to collider off
                    if ((m_attackPhase == 0 && m_stateTimer > 0.75600004f) ||
                        (m_attackPhase == 1 && m_stateTimer > 1.134f) ||
                        (m_attackPhase == 2 && m_stateTimer > 1.6200001f) ||
                        (m_attackPhase == 3 && m_stateTimer > 2.052f))
                    {
                        m_attackPhase++;
                        m_tipCollider.enabled = false;
                    }
                }
                else
                {
                    // Switch to collider on
                    if ((m_attackPhase == 0 && m_stateTimer > 0.594f) ||
                        (m_attackPhase == 1 && m_stateTimer > 0.97200006f) ||
                        (m_attackPhase == 2 && m_stateTimer > 1.4580001f) ||
                        (m_attackPhase == 3 && m_stateTimer > 1.89f))
                    {
                        m_tipCollider.enabled = true;
                        AudioManager.Instance.PlayBoss_BlobArmHitFloor(transform.position);
                    }
                }
                break;
            case AttackState.AboutToLeave:
                // Here m_leaveTime holds the 0 to 1 second roll from GoAway, timed from entering
                // AboutToLeave.
                if (m_stateTimer > m_leaveTime)
                {
                    m_state = AttackState.Exit;
                    AudioManager.Instance.PlayBoss_ArmDespawn(transform.position);

                    // Exit replaces the queued Idle loop, and its completion reaches
                    // SetAnimFinished while m_state is Exit, which removes the tentacle.
                    TrackEntry track = m_skeletonAnimation.state.SetAnimation(0, "Exit", false);
                    track.Complete += delegate {
                        SetAnimFinished();
                    };
                }
                break;
            case AttackState.Exit:
                break;
        }
    }

    private void OnTriggerEnter2D(Collider2D Coll)
    {
        if (Coll.CompareTag("Player"))
        {
            Collision();
        }
    }

    /// <summary>
    /// Reacting on Stay as well as Enter lets a player who is already overlapping start an attack
    /// as soon as the tentacle turns Idle.
    /// </summary>
    private void OnTriggerStay2D(Collider2D Coll)
    {
        if (Coll.CompareTag("Player"))
        {
            Collision();
        }
    }

    /// <summary>
    /// Called from Spine Complete events; Idle, AboutToLeave and None leave the state unchanged.
    /// </summary>
    public void SetAnimFinished()
    {
        switch (m_state)
        {
            case AttackState.Spawn:
                m_state = AttackState.Idle;
                m_stateTimer = 0f;
                
                break;
            case AttackState.Attack:
                // Clears the tip collider in case a window left it on when the clip ended.
                m_tipCollider.enabled = false; // lazy
                m_state = AttackState.Idle;
                m_stateTimer = 0f;
                break;
            case AttackState.Exit:
                m_stateTimer = 0f;
                Remove();
                break;
        }
    }

    public void Remove()
    {
        BossFightController.Instance.RemoveTentacle();
        m_bossSpawnAttack.Remove();
    }

    /// <summary>
    /// Public, so it can be called in any state; the reroll gives a float between 0 and 1 second of
    /// delay.
    /// </summary>
    public void GoAway()
    {
        Debug.Log("Setting about to leave");
        m_state = AttackState.AboutToLeave;
        m_leaveTime = UnityEngine.Random.Range(0, 1f);
        m_stateTimer = 0f;
    }

    private void Collision()
    {
        // Only Idle reacts, so contact during Spawn, Attack or leaving is ignored and attacks
        // never overlap.
        if (m_state == AttackState.Idle)
        {
            // Do the attack.
            Debug.Log("Setting attack");
            m_state = AttackState.Attack;
            m_attackPhase = 0;
            m_stateTimer = 0f;
            TrackEntry track = m_skeletonAnimation.state.SetAnimation(0, "Attack_side_To_Side", false);
            track.Complete += delegate {
                SetAnimFinished();
            };

            // Idle is queued after the attack so the loop resumes, while the Complete handler sets
            // m_state back to Idle.
            m_skeletonAnimation.state.AddAnimation(0, "Idle", true, 0f);
        }
    }
}
