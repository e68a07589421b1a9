/*
 * Runs a boss enemy as a timer-driven state machine: it spawns, waits out an intro, fights in a
 * hovering form, transforms into a blob form with its own health pool, and then dies. Each frame
 * ProcessIdle advances a shared state timer, checks health, and dispatches to the Update_ method
 * for the current state. SetBossState is the only way to change state; it calls the old state's
 * End_ method, then the new state's Start_ method, then resets the timer and the
 * animation-finished flag. End_ methods often set m_bossStateTimerTarget, which the next idle
 * state reads to decide when to attack. Wave order, timings, prefabs and spawn layouts come from
 * BossFightController.Instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

using DG.Tweening;

public class Idle_Boss : IdleBehaviour
{
    /// <summary>
    /// Declaration order matters: ProcessIdle, Hurt and Hit compare states with &lt; and &gt;, so
    /// Hover states must stay between Intro and Transforming, and Blob states between Transforming
    /// and Dying.
    /// </summary>
    enum BossState
    {
        None,
        PreSpawn,
        Spawning,
        Intro,
        HoverPause,
        HoverIdle,
        HoverSummonFireballsIn,
        HoverSummonFireballsLoop,
        HoverSummonFireballsOut,
        HoverSummonEnemies,
        Transforming,
        BlobIdle,
        BlobSummonTentacles,
        BlobSummonEnemies,
        Dying,
        Dead,
    }

    /// <summary>
    /// Disabled one by one in Start_Dying.
    /// </summary>
    [Space(5)][Header("General")]
    public Collider2D[] m_collidersToTurnOffOnDeath;

    [Space(5)][Header("Floating")]
    public GameObject m_HoverSmashDamageCollision;
    /// <summary>
    /// Active only while the fireball loop runs.
    /// </summary>
    public GameObject m_HoverSmashCollision;
    /// <summary>
    /// Reparented to EnemyManager in Start, so the cracks stay where they were placed instead of
    /// following the boss.
    /// </summary>
    public Transform m_floorCrackRoot;
    public SpriteRenderer[] m_floorCracks;
    public Sprite[] m_crackSprites;

    [Space(5)]
    public float m_HoverMaxHealth;

    /// <summary>
    /// Strength passed to CameraShake when the smash lands.
    /// </summary>
    public float m_HoverSmashCameraShake;

    [Space(5)][Header("Blob")]
    public GameObject m_BlobCollision;
    
    [Space(5)]
    public float m_BlobMaxHealth;

    [Header("Debug")]
    [SerializeField]
    private BossState m_bossState;
    [SerializeField]
    private float m_bossStateTimer;
    [SerializeField]
    private float m_bossStateTimerTarget; // when the timer is higher than target we change state back to the default (hover idle/blob idle)
    private bool m_startedHealthRegen; // used to make regen change steady in first part of the fight

    /// <summary>
    /// Index into m_hoverWaves or m_blobWaves. It is reset to 0 when each phase begins and wraps at
    /// the array length.
    /// </summary>
    [SerializeField]
    private int m_waveCounter;

    [SerializeField]
    private float m_fireballTimer;
    /// <summary>
    /// Counts up from entering HoverIdle. Past one second the target is refreshed every frame,
    /// because only Start_HoverIdle zeroes it.
    /// </summary>
    [SerializeField]
    private float m_chaseTimer;
    [SerializeField]
    private float m_shoutTimer;
    /// <summary>
    /// The player's position with x clamped. It is given to both the nav agent and the enemy mover.
    /// </summary>
    private Vector2 m_moveTargetPos;

    protected override void Start()
    {
        base.Start();
        _myEnemy.State = Enemy.EnemyState.ES_idle;
        // The fight starts with the hover health pool. The blob pool is set during the
        // transformation.
        _myEnemy.SetNewMaxHealth(m_HoverMaxHealth, true);
        m_BlobCollision.SetActive(false);

        // The floor cracks are hidden instantly so they start invisible.
        CreateNavAgentIfNeeded();
        DoFloorCracks(false, true);

        m_floorCrackRoot.parent = EnemyManager.Instance.transform;
    }

    /// <summary>
    /// Replaces the base Update without calling it. Here ProcessIdle runs only while GameGlobals
    /// reports an engine cutscene.
    /// </summary>
    protected override void Update()
    {
        if (GameGlobals.Instance.IsEngineCutscene())
        {
            ProcessIdle();
        }
    }

    /// <summary>
    /// The getter reads the backing field directly, and the setter goes through the base property.
    /// </summary>
    protected override IdleState State
    {
        get
        {
            return _idleState;
        }

        set
        {
            base.State = value;
        }
    }

    public override void ProcessIdle()
    {
        base.ProcessIdle();

        m_bossStateTimer += Time.deltaTime;

        // Low health ends the current form. From a Blob state it leads to Dying, from any earlier
        // state to Transforming. Transforming is excluded because it restores health, and Dying
        // and Dead are excluded so death does not restart.
        if (m_bossState < BossState.Dying && m_bossState != BossState.Transforming && _myEnemy.Health < 1)
        {
            if (m_bossState >= BossState.BlobIdle)
            {
                SetBossState(BossState.Dying);
            }
            else
            {
                SetBossState(BossState.Transforming);
            }
        }

        switch (m_bossState)
        {
            case BossState.PreSpawn: Update_PreSpawn(); break;
            case BossState.Spawning: Update_Spawning(); break;

            case BossState.Intro: Update_Intro(); break;

            case BossState.HoverPause: Update_HoverPause(); break;
            case BossState.HoverIdle: Update_HoverIdle(); break;
            case BossState.HoverSummonFireballsIn: Update_HoverSummonFireballsIn(); break;
            case BossState.HoverSummonFireballsLoop: Update_HoverSummonFireballsLoop(); break;
            case BossState.HoverSummonFireballsOut: Update_HoverSummonFireballsOut(); break;
            case BossState.HoverSummonEnemies: Update_HoverSummonEnemies(); break;

            case BossState.Transforming: Update_Transforming(); break;

            case BossState.BlobIdle: Update_BlobIdle(); break;
            case BossState.BlobSummonTentacles: Update_BlobSummonTentacles(); break;
            case BossState.BlobSummonEnemies: Update_BlobSummonEnemies(); break;

            case BossState.Dying: Update_Dying(); break;
        }
    }

    /// <summary>
    /// Enters PreSpawn, which moves on to Spawning on the next processed frame.
    /// </summary>
    public override void IdleStarts()
    {
        _myEnemy.CanHitPause = false;
        State = IdleState.IS_Idle;

        SetBossState(BossState.PreSpawn);
    }

    public override void IdleEnds()
    {
    }

    public override void CleanUp()
    {
        base.CleanUp();
    }

    // from EnemyAnimationController

    public override void Hurt()
    {
        // Plays the hover pain sound only in HoverPause through HoverSummonEnemies, and the blob
        // pain sound only in BlobIdle through BlobSummonEnemies.
        if (m_bossState > BossState.Intro && m_bossState <BossState.Transforming)
        {
            AudioManager.Instance.PlayBoss_HoverPain(transform.position);
        }
        else if (m_bossState > BossState.Transforming && m_bossState < BossState.Dying)
        {
            AudioManager.Instance.PlayBoss_BlobPain(transform.position);
        }
    }

    public override void Hit()
    {
        // Gun-hit sound plays only in the hover states.
        if (m_bossState > BossState.Intro && m_bossState < BossState.Transforming)
        {
            AudioManager.Instance.PlayBoss_HoverGunHit(transform.position);
        }
    }

    void Start_PreSpawn()
    {
        // The boss starts invincible. In the hover phase only Start_HoverSummonFireballsLoop
        // clears this, so the hover form can be damaged only during a fireball loop.
        _myEnemy.Invincible(true);
        _myEnemy.CanKnockBack = false;
    }

    void Update_PreSpawn()
    {
        SetBossState(BossState.Spawning);
    }

    void End_PreSpawn()
    {
    }

    void Start_Spawning()
    {
        _myEnemyAnimationController.Visible(true);
        _myEnemyAnimationController.PlayAnim("Spawn", false, true);
        _myEnemy.SwitchColliders(true);
        _myEnemy.PointLight.enabled = true;

        AudioManager.Instance.PlayBoss_Start(transform.position);
    }

    void Update_Spawning()
    {
        // Moves on by time alone, whether or not the Spawn animation has finished.
        if (m_bossStateTimer > 3.5f) // max time before we move on
        {
            SetBossState(BossState.Intro);
        }
    }

    void End_Spawning()
    {
        BossFightController.Instance.BossHasSpawned();
    }

    void Start_Intro()
    {
        _myEnemyAnimationController.PlayAnim("Intro_Card_Idle", true, false);
    }

    void Update_Intro()
    {
        // Waits for the controller to end its intro. This state has no time limit.
        if (!BossFightController.Instance.IsInIntro)
        {
            SetBossState(BossState.HoverPause);
        }
    }

    void End_Intro()
    {
        _myEnemy.CanKnockBack = true;
        _myEnemy.ShowShadow(true);
        // Read by HoverIdle. Because entering HoverIdle resets the timer, this delay counts from
        // HoverIdle, after the fixed 4 s pause.
        m_bossStateTimerTarget = BossFightController.Instance.m_hoverTimeUntilInitialAttack;
        m_waveCounter = 0;
    }

    void Start_HoverPause()
    {
        _myEnemyAnimationController.PlayAnim("Idle_Floating", true, false);
    }

    void Update_HoverPause()
    {
        // Fixed 4 s pause before the first chase begins.
        if (m_bossStateTimer > 4)
        {
            SetBossState(BossState.HoverIdle);
        }
    }

    void End_HoverPause()
    {
    }

    void Start_HoverIdle()
    {
        _myEnemyAnimationController.PlayAnim("Idle_Floating", true, false);

        if (m_agent)
        {
            // Converts the enemy's speed into nav-agent units.
            m_agent.speed = _myEnemy.Speed * IdleBehaviour.SPEED_TO_NAVAGENT_SPEED;
        }
        TurnAgent(true);

        UpdateMoveTargetPos();
        _myEnemy.Invincible(true);
        _myEnemy.CanKnockBack = true;

        m_chaseTimer = 0;
        m_shoutTimer = 0;
    }

    void Update_HoverIdle()
    {
        if (m_shoutTimer <= 0)
        {
            AudioManager.Instance.PlayBoss_HoverShout(transform.position);
            m_shoutTimer = Random.Range(2f, 5f);
        }
        m_chaseTimer += Time.deltaTime;
        if (m_chaseTimer > 1)
        {
            UpdateMoveTargetPos();
        }

        // Uses the wave array in order. With waves [Enemies, Fireballs, Enemies], the counter goes
        // 0,1,2,0. An Enemies entry becomes a fireball attack if the active enemy count is at or
        // above the cutoff. The counter advances either way.
        if (m_bossStateTimer > m_bossStateTimerTarget)
        {
            if(BossFightController.Instance.m_hoverWaves[m_waveCounter] == BossFightController.NextWaveType.Enemies && EnemyManager.Instance.ActiveEnemyCount < BossFightController.Instance.m_dontSpawnMoreEnemiesCutoff)
            {
                SetBossState(BossState.HoverSummonEnemies);
            }
            else
            {
                SetBossState(BossState.HoverSummonFireballsIn);
            }

            m_waveCounter++;
            if(m_waveCounter >= BossFightController.Instance.m_hoverWaves.Length)
            {
                m_waveCounter = 0;
            }
        }
    }

    void End_HoverIdle()
    {
        if(m_agent)
        {
            m_agent.speed = 0;
        }
        TurnAgent(false);
    }

    void Start_HoverSummonFireballsIn()
    {
        // Pins the move target to the current position so the boss stays still while it smashes.
        _myEnemy.MoveTargetPosition = _myEnemy.transform.position;
        _myEnemy.CanKnockBack = false;
        _myEnemyAnimationController.PlayAnim("Floating_Attack_2_Into", false, true);
        // Queues the looping pose to follow the one-shot smash.
        _myEnemyAnimationController.AddAnim("Floating_Attack_2_Loop", true, false);
        AudioManager.Instance.PlayBoss_HoverSmash(transform.position);
    }

    void Update_HoverSummonFireballsIn()
    {
        // Turns the smash damage on only once, 0.5 s in. The activeSelf check stops it from being
        // set again every frame.
        if(!m_HoverSmashDamageCollision.activeSelf && m_bossStateTimer > 0.5f)
        {
            m_HoverSmashDamageCollision.SetActive(true);
        }

        // The flag is set when the one-shot animation finishes and is cleared by SetBossState, so
        // each state waits for its own animation.
        if (_animationFinished)
        {
            SetBossState(BossState.HoverSummonFireballsLoop);
        }
    }

    void End_HoverSummonFireballsIn()
    {
        CameraShake.Instance.TriggerShake(m_HoverSmashCameraShake);
        m_HoverSmashDamageCollision.SetActive(false);
        // Becomes the delay before the next attack, counted from the next HoverIdle entry.
        m_bossStateTimerTarget = BossFightController.Instance.m_hoverTimeAfterFireballWave;
        // Shows the cracks at full opacity right away, placed at the boss.
        DoFloorCracks(true, true);
        AudioManager.Instance.PlayFloorSlam(transform.position);
    }

    void Start_HoverSummonFireballsLoop()
    {
        // The only window where the hover form can be damaged. End_HoverSummonFireballsLoop makes
        // it invincible again.
        _myEnemy.Invincible(false);
        m_HoverSmashCollision.SetActive(true);
        m_fireballTimer = 0;
    }

    void Update_HoverSummonFireballsLoop()
    {
        // The wave-length check comes before spawning, so no fireball spawns on the frame the loop
        // ends.
        if(m_bossStateTimer > BossFightController.Instance.m_fireballWaveLength)
        {
            SetBossState(BossState.HoverIdle);
            return;
        }

        m_fireballTimer += Time.deltaTime;
        // One fireball every m_timeBetweenFireballs seconds. The timer is zeroed, not reduced, so
        // any leftover time is dropped. With a 6 s wave and a 1.5 s interval, about four fireballs
        // spawn.
        if (m_fireballTimer >= BossFightController.Instance.m_timeBetweenFireballs)
        {
            GameObject go = Instantiate(BossFightController.Instance.m_fireballPrefab, Vector3.zero, transform.rotation);
            go.transform.SetParent(EnemyManager.Instance.transform);
            // Each fireball is placed at the player's position at the moment it spawns.
            go.transform.position = PlayerControls.Instance.transform.position;
            go.GetComponent<BossSpawnAttack>().Setup(0);

            m_fireballTimer = 0;
        }
    }

    void End_HoverSummonFireballsLoop()
    {
        _myEnemy.Invincible(true);
        m_HoverSmashCollision.SetActive(false);
        // Fades the cracks out over 3 s instead of hiding them at once.
        DoFloorCracks(false, false);
    }

    void Start_HoverSummonFireballsOut()
    {
        _myEnemyAnimationController.PlayAnim("Floating_Attack_2_Out", false, true);
        _myEnemyAnimationController.AddAnim("Floating_Idle", true, false);
    }

    void Update_HoverSummonFireballsOut()
    {
        if (_animationFinished)
        {
            SetBossState(BossState.HoverIdle);
        }
    }

    void End_HoverSummonFireballsOut()
    {
        m_bossStateTimerTarget = BossFightController.Instance.m_hoverTimeAfterFireballWave;
    }

    void Start_HoverSummonEnemies()
    {
        AudioManager.Instance.PlayBoss_HoverShout(transform.position);
        _myEnemyAnimationController.PlayAnim("Floating_Attack_1", false, true);

        // get spawn positions
        int spawnIndex = Random.Range(0, BossFightController.Instance.m_hoverEnemyPositions.Length);
        // Index 0 is the layout root, so the usable points are indices 1 to Length-1.
        Transform[] spawnPositions = BossFightController.Instance.m_hoverEnemyPositions[spawnIndex].GetComponentsInChildren<Transform>(true); // the first thing in list is the parent
        

        int enemyListIndex = Random.Range(0, BossFightController.Instance.m_hoverEnemyTypes.Length);
        // Example: 5 listed enemies with 4 child points logs this warning, and only the first 4
        // enemies spawn.
        if (BossFightController.Instance.m_hoverEnemyTypes[enemyListIndex].m_enemies.Length > spawnPositions.Length - 1)
        {
            Debug.LogWarning("More enemies in list " + enemyListIndex + " than spawn points in list " + spawnIndex + " enemy spawns will be cut short");
        }
        // Dont go off end
        int closeSighted = Mathf.Min(BossFightController.Instance.m_hoverEnemyTypes[enemyListIndex].m_enemies.Length, spawnPositions.Length - 1);


        // set up a bunch of midpoints to be the positions to spawn enemies
        List<int> alreadyPicked = new List<int>();
        Vector2[] pos = new Vector2[closeSighted];
        EnemyType[] types = new EnemyType[closeSighted];
        for (int i = 0; i < types.Length; ++i)
        {
            types[i] = BossFightController.Instance.m_hoverEnemyTypes[enemyListIndex].m_enemies[i];
            // The random pick can land on a point already taken.
            int posIndex = Random.Range(1, spawnPositions.Length); // start at 1 to get rid of parent top
            // On a clash, steps forward to the next free point and wraps from the last index back
            // to 1. With points 1 to 4, {2,3} taken, and a roll of 2, it checks 3 (taken) and
            // lands on 4.
            if (alreadyPicked.Contains(posIndex))
            {
                int startingIndex = posIndex;
                while (alreadyPicked.Contains(posIndex))
                {
                    posIndex++;
                    if (posIndex == spawnPositions.Length)
                    {
                        posIndex = 1;
                    }
                    if (posIndex == startingIndex)
                    {
                        break;
                    }
                }
                if (posIndex == startingIndex)
                {
                    Debug.LogWarning(" OH NO ");
                }
            }
            alreadyPicked.Add(posIndex);

            pos[i] = spawnPositions[posIndex].position;
        }

        Debug.Log(" Spawned " + pos.Length + " enemies in pattern " + spawnIndex);

        // Spawns every chosen enemy at once. Position i pairs with type i.
        EnemyManager.Instance.SpawnExtraEnemy(types, pos, 0.5f);
    }

    void Update_HoverSummonEnemies()
    {
        if (_animationFinished)
        {
            SetBossState(BossState.HoverIdle);
        }
    }

    void End_HoverSummonEnemies()
    {
        // Sets the wait before the next hover attack after an enemy wave.
        m_bossStateTimerTarget = BossFightController.Instance.m_hoverTimeAfterEnemyWave;
    }

    void Start_Transforming()
    {
        _myEnemy.Invincible(true);
        _myEnemy.CanKnockBack = false;
        // Lets the health bar ignore parent canvas groups while the transformation plays.
        _myEnemy.HealthBar.Canvas.ignoreParentGroups = true;
        _myEnemy.MoveTargetPosition = Vector2.zero;

        // Speed 4 only while transforming. End_Transforming sets it to 0, so the blob does not
        // move.
        _myEnemy.Speed = 4;

        _myEnemyAnimationController.PlayAnim("Transition", false, true);
        BossFightController.Instance.BossStartingTransform();
        AudioManager.Instance.PlayBoss_Transform(transform.position);
    }

    void Update_Transforming()
    {
        // After 6 s, runs once: switches the name and max health to the blob's and turns on regen,
        // with a rate equal to the full blob pool. The flag keeps this from repeating.
        if(m_bossStateTimer > 6 && !m_startedHealthRegen)
        {
            _myEnemy.HealthBar.m_name.text = EnemyManager.Instance.GetEnemyCurrentName(EnemyType.Boss2);
            _myEnemy.SetNewMaxHealth(m_BlobMaxHealth, false);
            m_startedHealthRegen = true;
            _myEnemy.percentageOfHealthToRegen = 1;
            _myEnemy.healthRegenRate = m_BlobMaxHealth;
        }
        // Called every frame so the regen started above fills the bar while the animation plays.
        _myEnemy.UpdateHealth();

        if (_animationFinished)
        {
            SetBossState(BossState.BlobIdle);
        }
    }

    void End_Transforming()
    {
        _myEnemy.ShowShadow(false);
        // Sets the blob maximum again, this time with true, and then turns regen and speed off.
        _myEnemy.SetNewMaxHealth(m_BlobMaxHealth, true);
        _myEnemy.percentageOfHealthToRegen = 0;
        _myEnemy.healthRegenRate = 0;
        _myEnemy.Speed = 0;
        _myEnemy.Invincible(false);
        _myEnemy.HealthBar.Canvas.ignoreParentGroups = false;

        // Called before the blob collision turns on and the first blob attack delay is set.
        BossFightController.Instance.BossFinishedTransforming();

        m_BlobCollision.SetActive(true);
        m_bossStateTimerTarget = BossFightController.Instance.m_blobTimeUntilInitialAttack;
        m_waveCounter = 0;
    }

    void Start_BlobIdle()
    {
        _myEnemyAnimationController.PlayAnim("Idle_Blob", true, false);

        m_shoutTimer = 0;
    }

    void Update_BlobIdle()
    {
        if (m_shoutTimer <= 0)
        {
            AudioManager.Instance.PlayBoss_BlobShout(transform.position);
            m_shoutTimer = Random.Range(2f, 5f);
        }

        if (m_bossStateTimer > m_bossStateTimerTarget)
        {
            // Tries, in this order: an enemy wave if the entry is Enemies and there is room under
            // the cutoff, then tentacles if none are left.
            if (BossFightController.Instance.m_blobWaves[m_waveCounter] == BossFightController.NextWaveType.Enemies && EnemyManager.Instance.ActiveEnemyCount < BossFightController.Instance.m_dontSpawnMoreEnemiesCutoff)
            {
                SetBossState(BossState.BlobSummonEnemies);
            }
            else
            if (BossFightController.Instance.TentacleCount < 1)
            {
                SetBossState(BossState.BlobSummonTentacles);
            }
            else
            {
                // If both are blocked, the boss stays in BlobIdle and checks again 5 s later. The
                // wave counter still advances, so that wave entry is skipped.
                Debug.Log("Haven't been able to do anything check again soon");
                m_bossStateTimerTarget = 5;
                m_bossStateTimer = 0;
            }

            m_waveCounter++;
            if (m_waveCounter >= BossFightController.Instance.m_blobWaves.Length)
            {
                m_waveCounter = 0;
            }
        }
    }

    void End_BlobIdle()
    {
    }

    void Start_BlobSummonTentacles()
    {
        _myEnemyAnimationController.PlayAnim("Blob_Attack_2", false, true);
        _myEnemyAnimationController.AddAnim("Idle_Blob", true, false);
        int randBlobIndex = Random.Range(0, BossFightController.Instance.m_blobTentaclePositions.Length);
        Transform[] blobPositions = BossFightController.Instance.m_blobTentaclePositions[randBlobIndex].GetComponentsInChildren<Transform>(true);
        // Starts at 1 to skip the layout root. Child i is given i times m_timeBetweenTentacles, so
        // with 0.2 the values are 0.2, 0.4, 0.6 and so on.
        for(int i = 1; i < blobPositions.Length; ++i)
        {
            GameObject go = Instantiate(BossFightController.Instance.m_tentaclePrefab, Vector3.zero, transform.rotation);
            go.transform.SetParent(EnemyManager.Instance.transform);
            go.transform.position = blobPositions[i].position;
            go.GetComponent<BossSpawnAttack>().Setup(i * BossFightController.Instance.m_timeBetweenTentacles);
        }
        
        AudioManager.Instance.PlayBoss_BlobArmsInGround(transform.position);
    }

    void Update_BlobSummonTentacles()
    {
        if (_animationFinished)
        {
            SetBossState(BossState.BlobIdle);
        }
    }

    void End_BlobSummonTentacles()
    {
        // Sets the wait before the next blob attack after tentacles.
        m_bossStateTimerTarget = BossFightController.Instance.m_blobTimeAfterTentacleWave;
    }

    void Start_BlobSummonEnemies()
    {
        _myEnemyAnimationController.PlayAnim("Blob_Attack_1", false, true);
        AudioManager.Instance.PlayBoss_BlobShout(transform.position);

        // get spawn positions
        int spawnIndex = Random.Range(0, BossFightController.Instance.m_blobEnemyPositions.Length);
        Transform[] spawnPositions = BossFightController.Instance.m_blobEnemyPositions[spawnIndex].GetComponentsInChildren<Transform>(true);


        int enemyListIndex = Random.Range(0, BossFightController.Instance.m_blobEnemyTypes.Length);
        // Same capping and collision probing as Start_HoverSummonEnemies, but using the blob
        // layouts and enemy lists.
        if (BossFightController.Instance.m_blobEnemyTypes[enemyListIndex].m_enemies.Length > spawnPositions.Length - 1)
        {
            Debug.LogWarning("More enemies in list " + enemyListIndex + " than spawn points in list " + spawnIndex + " enemy spawns will be cut short");
        }
        // Dont go off end
        int closeSighted = Mathf.Min(BossFightController.Instance.m_blobEnemyTypes[enemyListIndex].m_enemies.Length, spawnPositions.Length - 1);


        // set up a bunch of midpoints to be the positions to spawn enemies
        List<int> alreadyPicked = new List<int>();
        Vector2[] pos = new Vector2[closeSighted];
        EnemyType[] types = new EnemyType[closeSighted];
        for (int i = 0; i < types.Length; ++i)
        {
            types[i] = BossFightController.Instance.m_blobEnemyTypes[enemyListIndex].m_enemies[i];
            int posIndex = Random.Range(1, spawnPositions.Length); // start at 1 to get rid of parent top
            if (alreadyPicked.Contains(posIndex))
            {
                int startingIndex = posIndex;
                while (alreadyPicked.Contains(posIndex))
                {
                    posIndex++;
                    if (posIndex == spawnPositions.Length)
                    {
                        posIndex = 1;
                    }
                    if (posIndex == startingIndex)
                    {
                        break;
                    }
                }
                if (posIndex == startingIndex)
                {
                    Debug.LogWarning(" OH NO ");
                }
            }
            alreadyPicked.Add(posIndex);

            pos[i] = spawnPositions[posIndex].position;
        }

        Debug.Log(" Spawned " + pos.Length + " enemies in pattern " + spawnIndex);

        EnemyManager.Instance.SpawnExtraEnemy(types, pos, 0.5f);
    }

    void Update_BlobSummonEnemies()
    {
        if (_animationFinished)
        {
            SetBossState(BossState.BlobIdle);
        }
    }

    void End_BlobSummonEnemies()
    {
        // Sets the wait before the next blob attack after an enemy wave.
        m_bossStateTimerTarget = BossFightController.Instance.m_blobTimeAfterEnemyWave;
    }

    void Start_Dying()
    {
        AudioManager.Instance.PlayBoss_BlobExplode(transform.position);
        _myEnemyAnimationController.PlayAnim("Death", false, true);
        _myEnemyAnimationController.AddAnim("Death_Idle", true, false);
        // Turns off the blob collision and every listed collider, so the dying body cannot be hit
        // or block movement.
        m_BlobCollision.SetActive(false);
        foreach (Collider2D c in m_collidersToTurnOffOnDeath)
        {
            c.enabled = false;
        }
        _myEnemy.DisableHealthBar(true);
        // Defeat is reported at the start of the death animation. BossFinishedDeathAnim follows
        // when it ends.
        BossFightController.Instance.BossDefeated();
    }

    void Update_Dying() {
        // Waits for the one-shot Death animation, not the Death_Idle loop queued after it.
        if (_animationFinished)
        {
            BossFightController.Instance.BossFinishedDeathAnim();

            // Dead has no handlers, and ProcessIdle's health check skips it, so the machine stops
            // here.
            SetBossState(BossState.Dead);
        }
    }

    void End_Dying()
    {
    }

    void SetBossState(BossState newState)
    {
        // Re-requesting the current state does nothing: no End_ or Start_ runs and the timer keeps
        // counting.
        if (newState == m_bossState)
        {
            return;
        }
        Debug.Log("Idle_Boss state " + m_bossState + " > " + newState);
        // end previous state
        switch (m_bossState)
        {
            // Runs before m_bossState changes, so End_ methods act on the state being left. Their
            // timer-target changes carry over to the new state.
            case BossState.PreSpawn: End_PreSpawn(); break;
            case BossState.Spawning: End_Spawning(); break;

            case BossState.Intro: End_Intro(); break;

            case BossState.HoverPause: End_HoverPause(); break;
            case BossState.HoverIdle: End_HoverIdle(); break;
            case BossState.HoverSummonFireballsIn: End_HoverSummonFireballsIn(); break;
            case BossState.HoverSummonFireballsLoop: End_HoverSummonFireballsLoop(); break;
            case BossState.HoverSummonFireballsOut: End_HoverSummonFireballsOut(); break;
            case BossState.HoverSummonEnemies: End_HoverSummonEnemies(); break;

            case BossState.Transforming: End_Transforming(); break;

            case BossState.BlobIdle: End_BlobIdle(); break;
            case BossState.BlobSummonTentacles: End_BlobSummonTentacles(); break;
            case BossState.BlobSummonEnemies: End_BlobSummonEnemies(); break;

            case BossState.Dying: End_Dying(); break;
        }

        m_bossState = newState;

        // start new state
        switch (m_bossState)
        {
            case BossState.PreSpawn: Start_PreSpawn(); break;
            case BossState.Spawning: Start_Spawning(); break;

            case BossState.Intro: Start_Intro(); break;

            case BossState.HoverPause: Start_HoverPause(); break;
            case BossState.HoverIdle: Start_HoverIdle(); break;
            case BossState.HoverSummonFireballsIn: Start_HoverSummonFireballsIn(); break;
            case BossState.HoverSummonFireballsLoop: Start_HoverSummonFireballsLoop(); break;
            case BossState.HoverSummonFireballsOut: Start_HoverSummonFireballsOut(); break;
            case BossState.HoverSummonEnemies: Start_HoverSummonEnemies(); break;

            case BossState.Transforming: Start_Transforming(); break;

            case BossState.BlobIdle: Start_BlobIdle(); break;
            case BossState.BlobSummonTentacles: Start_BlobSummonTentacles(); break;
            case BossState.BlobSummonEnemies: Start_BlobSummonEnemies(); break;

            case BossState.Dying: Start_Dying(); break;
        }
        // Reset after Start_ runs, so each state's timer and animation flag count from its own
        // entry.
        m_bossStateTimer = 0;
        _animationFinished = false;
    }

    void UpdateMoveTargetPos()
    {
        // Only x is clamped. A player at (420, -12) gives (300, -12).
        m_moveTargetPos = new Vector2(Mathf.Clamp(PlayerControls.Instance.transform.position.x, -300f, 300f), PlayerControls.Instance.transform.position.y);
        // The nav agent gets the target only when it is enabled and on the NavMesh. The enemy's
        // own move target is always set.
        if (m_agent && m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
        {
            m_agent.destination = m_moveTargetPos;
        }
        _myEnemy.MoveTargetPosition = m_moveTargetPos;
    }

    void DoFloorCracks(bool show, bool immediate)
    {
        if (show)
        {
            // Only showing moves the root, and hiding leaves it active, so a fade-out happens
            // where the cracks appeared.
            m_floorCrackRoot.gameObject.SetActive(true);
            m_floorCrackRoot.position = transform.position;
        }
        foreach (SpriteRenderer sr in m_floorCracks)
        {
            if (show)
            {
                // Each crack gets its own random sprite every time the cracks are shown.
                sr.sprite = m_crackSprites[Random.Range(0, m_crackSprites.Length)];
            }
            // Stops any running fade so a new show or hide does not fight it. A duration of 0
            // applies the new alpha at once.
            sr.DOKill();
            sr.DOFade(show ? 1 : 0, immediate ? 0 : 3);
        }
    }
}
