/*
 * Runs a boss encounter as a linear state machine. Start enters PlayerEntering, and Update
 * advances a per-state timer and dispatches to the current state's Update_ method, but only while
 * the game is playing or an engine cutscene runs. InitialDelay, BeginCutscene and SoulCollected
 * advance themselves on timers, and PlayerEntering waits for the player to have control. The other
 * states move on only when one of the public callbacks, such as BossHasSpawned or BossDefeated, is
 * called. SetState runs the old state's End_ method, then the new state's Start_ method, then
 * zeroes the timer, so every transition pairs a leave action with an enter action. During Fight,
 * pickups are spawned into fixed slots on a timer, alternating between boss-fight items and food.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class BossFightController : MonoBehaviour
{
    /// <summary>
    /// Singleton reference, set in Awake; a second controller destroys itself instead of replacing
    /// this one.
    /// </summary>
    public static BossFightController Instance;

    [Header("Debug")]
    [SerializeField] private BossFightState m_state;
    /// <summary>
    /// Seconds since the last SetState, zeroed at the end of every transition; it only grows while
    /// Update's play or cutscene guard passes.
    /// </summary>
    private float m_stateTimer;

    private Enemy m_boss;
    /// <summary>
    /// Animator on this same GameObject, fetched in Start and used to play "BossIntro" in
    /// Start_Intro.
    /// </summary>
    private Animator m_introAnimator;

    [Space(5)]
    [SerializeField] private float m_spawnItemTimer = 0;
    /// <summary>
    /// Flipped after every successful spawn; starting false, the first pickup comes from
    /// GetRandomBossFight, the second from GetRandomFood, and so on.
    /// </summary>
    [SerializeField] private bool m_healthItemToggle = false;

    /// <summary>
    /// One slot per entry in m_pickupPositions, allocated in Start; a non-null slot makes
    /// SpawnPickup pick another position.
    /// </summary>
    [SerializeField] private Pickup[] m_placedPickups;

    // tentacle attacks

    [SerializeField] private int m_activeTentacles = 0;    

    // properties

    public float m_cameraMoveSpeed = 1.0f;

    /// <summary>
    /// Camera targets for the BossSpawn, Intro and Transform phases, read from their Start_
    /// methods.
    /// </summary>
    [Space(5)]
    public Transform m_cameraSpawnPhaseMovePosition;
    /// <summary>
    /// Reached at a fixed speed of 0.5 rather than m_cameraMoveSpeed.
    /// </summary>
    public Transform m_cameraIntroPhaseMovePosition;
    /// <summary>
    /// Used in Start_Transform together with m_cameraMoveSpeed.
    /// </summary>
    public Transform m_cameraTransformPhaseMovePosition;

    /// <summary>
    /// Given the same text as the boss health bar name in Start_BossSpawn.
    /// </summary>
    public TextMeshPro m_introName;

    /// <summary>
    /// Player destination and facing angle passed to SetDestinationPointAndAngle when the boss
    /// spawns.
    /// </summary>
    [Space(5)]
    public Transform m_playerSpawnPhaseMovePosition;
    public float m_playerSpawnPhaseAngle;

    /// <summary>
    /// Player destination and facing angle applied when the boss starts transforming.
    /// </summary>
    public Transform m_playerTransformPhaseMovePosition;
    public float m_playerTransformPhaseAngle;

    /// <summary>
    /// Its length fixes how many pickup slots exist; each Fight spawn uses the position at the
    /// chosen slot index.
    /// </summary>
    public GameObject[] m_pickupPositions;
    /// <summary>
    /// Spawn point for the BerylSoul pickup in Start_SoulSpawned; the cast to Vector2 drops its z.
    /// </summary>
    public GameObject m_soulPosition;

    [Space(5)]
    public int m_dontSpawnMoreEnemiesCutoff = 2;

    /// <summary>
    /// Seconds between pickup spawn attempts during Fight; with the default 20, one attempt every
    /// 20 seconds.
    /// </summary>
    [Space(10)]
    [Header("Items")]
    public float m_itemSpawnTime = 20;

    [Space(10)]
    [Header("Floater")]
    public float m_hoverTimeUntilInitialAttack = 3.0f;
    public float m_hoverTimeAfterEnemyWave = 30.0f;
    public float m_hoverTimeAfterFireballWave = 3.0f;
    public float m_timeBetweenFireballs = 0.5f;
    public float m_fireballWaveLength = 5.0f;

    [Space(5)]
    public NextWaveType[] m_hoverWaves;

    public GameObject[] m_hoverFireballPositions;

    public GameObject[] m_hoverEnemyPositions;
    public WaveEnemies[] m_hoverEnemyTypes;

    public GameObject m_fireballPrefab;

    [Space(10)]
    [Header("Blob")]
    public float m_blobTimeUntilInitialAttack = 3.0f;
    public float m_blobTimeAfterEnemyWave = 30.0f;
    public float m_blobTimeAfterTentacleWave = 3.0f;
    public float m_timeBetweenTentacles = 0.25f;

    [Space(5)]
    public NextWaveType[] m_blobWaves;

    public GameObject[] m_blobTentaclePositions;

    public GameObject[] m_blobEnemyPositions;
    public WaveEnemies[] m_blobEnemyTypes;

    public GameObject m_tentaclePrefab;

    // enums

    public enum NextWaveType
    {
        Special = 0, // attack, beam, etc.
        Enemies
    }

    /// <summary>
    /// Declared in the order a fight runs; Fight and Transform can alternate, since
    /// BossFinishedTransforming returns to Fight.
    /// </summary>
    private enum BossFightState
    {
        None = 0,
        PlayerEntering,
        InitialDelay,
        BeginCutscene,
        BossSpawn,
        Intro,
        Fight,
        Transform,
        BossKilled,
        SoulSpawned,
        SoulCollected,
        JobComplete
    }

    // structs

    [System.Serializable]
    public struct WaveEnemies
    {
        /// <summary>
        /// Serializable so each wave's list of enemy types can be edited in the inspector.
        /// </summary>
        public EnemyType[] m_enemies;
    }

    // property

    public Enemy Boss
    {
        get
        {
            return m_boss;
        }
    }

    public bool IsInIntro
    {
        get
        {
            // True only while the Intro state is active, between BossHasSpawned and
            // BossIntroFinished.
            return (m_state == BossFightState.Intro);
        }
    }

    public bool IsInBossFight
    {
        get
        {
            // SetState is never called with None here, so once Start has run this stays true
            // through JobComplete.
            return (m_state != BossFightState.None);
        }
    }

    public int TentacleCount
    {
        get
        {
            // Raised by AddTentacle, lowered by RemoveTentacle and zeroed by CleanAllAttacks.
            return m_activeTentacles;
        }
    }

    // functions

    private void Awake()
    {
        // Keeps the first instance; a later duplicate destroys its whole GameObject at once and
        // returns before overwriting Instance.
        if (Instance && Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }

        Instance = this;
    }

    private void Start()
    {
        // Because m_state is still None here, the SetState below runs no End_ method, only
        // Start_PlayerEntering.
        m_introAnimator = GetComponent<Animator>();

        // create the pickup slots
        m_placedPickups = new Pickup[m_pickupPositions.Length];

        // enter the state
        SetState(BossFightState.PlayerEntering);
    }

    private void Update()
    {
        // Freezes both the timer and the state logic; engine cutscenes are turned on in
        // BeginCutscene, Transform and SoulCollected, so those stretches keep ticking.
        if (!GameGlobals.Instance.IsPlaying() && !GameGlobals.Instance.IsEngineCutscene())
        {
            return;
        }

        // generic situation stuff
        m_stateTimer += Time.deltaTime;

        // Every enum value has a case; None does nothing.
        switch (m_state)
        {
            case BossFightState.None:
                break;
            
            case BossFightState.PlayerEntering:
                Update_PlayerEntering();
                break;
            
            case BossFightState.InitialDelay:
                Update_InitialDelay();
                break;

            case BossFightState.BeginCutscene:
                Update_BeginCutscene();
                break;

            case BossFightState.BossSpawn:
                Update_BossSpawn();
                break;

            case BossFightState.Intro:
                Update_Intro();
                break;

            case BossFightState.Fight:
                Update_Fight();
                break;

            case BossFightState.Transform:
                Update_Transform();
                break;

            case BossFightState.BossKilled:
                Update_BossKilled();
                break;

            case BossFightState.SoulSpawned:
                Update_SoulSpawned();
                break;

            case BossFightState.SoulCollected:
                Update_SoulCollected();
                break;
                
            case BossFightState.JobComplete:
                Update_JobComplete();
                break;
        }
    }

    /// <summary>
    /// Update_BossSpawn does nothing, so BossSpawn ends only when a callback such as this one is
    /// called.
    /// </summary>
    public void BossHasSpawned()
    {
        SetState(BossFightState.Intro);
    }

    public void BossGoToIdle()
    {
        // Needs m_boss, which is first assigned in Start_BossSpawn; the two bool arguments are
        // passed through to PlayAnim unchanged.
        m_boss.AnimationController.PlayAnim("Idle_Floating", true, false);
    }

    public void BossIntroFinished()
    {
        // Leaving Intro runs End_Intro, which restores lighting, music and player control before
        // Start_Fight shows the health bar.
        SetState(BossFightState.Fight);
    }

    public void BossStartingTransform()
    {
        // End_Fight runs first, clearing enemies, projectiles and boss attacks before the
        // transform cutscene starts.
        SetState(BossFightState.Transform);
    }

    public void BossFinishedTransforming()
    {
        // Re-entering Fight re-runs Start_Fight, so the item spawn timer starts again from zero.
        SetState(BossFightState.Fight);
    }

    public void BossDefeated()
    {
        // End_Fight clears the arena before Start_BossKilled removes pickups left lying around.
        SetState(BossFightState.BossKilled);
    }

    public void BossFinishedDeathAnim()
    {
        // End_BossKilled marks the room cleared and records the kill before the soul appears.
        SetState(BossFightState.SoulSpawned);
    }

    public void SoulCollected()
    {
        SetState(BossFightState.SoulCollected);
    }

    public void AddTentacle()
    {
        // Not clamped, so unmatched Remove calls can take the count below zero.
        m_activeTentacles++;
    }

    public void RemoveTentacle()
    {
        m_activeTentacles--;
    }

    //
    // BossFightState.PlayerEntering
    //

    private void Start_PlayerEntering()
    {
        // Widens the camera by a 1.4 size multiplier and fades the top HUD group to invisible over
        // 0.5 seconds with DOTween.
        CameraMover.Instance.SetTargetSizeMultiplier(1.4f);
        GameplayHUD.Instance.m_topHalfGroup.DOFade(0, 0.5f);

        LightingController.Instance.TurnOffPlayerLight();
        LightingController.Instance.TurnOff(true);
    }

    private void Update_PlayerEntering()
    {
        // Re-applied every frame, so the lights stay off for as long as the player is entering.
        LightingController.Instance.TurnOffPlayerLight();
        LightingController.Instance.TurnOff(true);

        // wait until player is in control
        if (PlayerControls.Instance.State == PlayerControls.PlayerState.PS_incontrol)
        {
            // Leaving this state runs End_PlayerEntering, which flags the room as a boss fight.
            SetState(BossFightState.InitialDelay);
        }
    }

    private void End_PlayerEntering()
    {
        // Called once, on the transition to InitialDelay.
        GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.IsBossFight = true;
        EnemyManager.Instance.AddBonusEnemyCount();
    }

    //
    // BossFightState.InitialDelay
    //

    private void Start_InitialDelay()
    {
        
    }

    private void Update_InitialDelay()
    {
        // simple delay before the boss shows up
        if (m_stateTimer > 3.0f)
        {
            // Three seconds after the player gains control, the cutscene begins.
            SetState(BossFightState.BeginCutscene);
        }
    }

    private void End_InitialDelay()
    {

    }

    //
    // BossFightState.BeginCutscene
    //

    private void Start_BeginCutscene()
    {
        // The engine cutscene flag keeps Update ticking; the music stops before the boss appears.
        GameGlobals.Instance.PlayEngineCutscene(true);
        AudioManager.Instance.StopMusic();
    }

    private void Update_BeginCutscene()
    {
        // stall for a bit...
        if (m_stateTimer > 0.5f)
        {
            // Half a second after the cutscene starts, the boss spawns.
            SetState(BossFightState.BossSpawn);
        }
    }

    private void End_BeginCutscene()
    {

    }

    //
    // BossFightState.BossSpawn
    //

    private void Start_BossSpawn()
    {
        // Player and camera move to the spawn-phase targets in parallel with the boss being
        // created.
        PlayerControls.Instance.SetDestinationPointAndAngle(m_playerSpawnPhaseMovePosition.position, m_playerSpawnPhaseAngle);
        CameraMover.Instance.MoveToPosition(m_cameraSpawnPhaseMovePosition.position, m_cameraMoveSpeed);

        // the actual boss...
        EnemyTypeData enemyData = EnemyManager.Instance.GetEnemyTypeData(EnemyType.Boss);
        // Created at the origin, then parented under EnemyManager with scale reset and local
        // position zeroed, so it sits at the manager's origin.
        GameObject enemyObj = Instantiate(enemyData.Prefab, Vector3.zero, transform.rotation);
        enemyObj.transform.SetParent(EnemyManager.Instance.transform);
        enemyObj.transform.localScale = Vector3.one;
        enemyObj.transform.localPosition = Vector3.zero;

        // Stored so the later states and BossGoToIdle can reach the boss and its health bar.
        m_boss = enemyObj.GetComponent<Enemy>();
        m_boss.Initialise(null, enemyData, 20, false, false, 100.0f);

        // update HUD health bar!
        m_boss.HealthBar.m_name.text = EnemyManager.Instance.GetEnemyCurrentName(EnemyType.Boss);

        // update the other name
        m_introName.text = m_boss.HealthBar.m_name.text;
    }

    private void Update_BossSpawn()
    {
        
    }

    private void End_BossSpawn()
    {

    }

    //
    // BossFightState.Intro
    //

    private void Start_Intro()
    {
        // Moves the camera to the intro target, then plays the intro animation on this object's
        // Animator.
        CameraMover.Instance.MoveToPosition(m_cameraIntroPhaseMovePosition.position, 0.5f);

        // play spawn animation on the boss
        m_introAnimator.Play("BossIntro");
    }

    /// <summary>
    /// Empty: the state ends when BossIntroFinished is called.
    /// </summary>
    private void Update_Intro()
    {
        // handled on animations
    }

    private void End_Intro()
    {
        // Hands the camera back, ends the engine cutscene, makes the player react, turns the
        // lights back on and starts the boss-fight playlist.
        CameraMover.Instance.RoomMoveComplete();

        // go back to normal...
        GameGlobals.Instance.PlayEngineCutscene(false);
        PlayerControls.Instance.MakeSpeechBubble(SpeechBubble.SpeechType.ST_PlayerBossReaction);

        LightingController.Instance.TurnOn();

        AudioManager.Instance.StartPlaying(AudioManager.Playlists.PL_BossFight);
    }

    //
    // BossFightState.Fight
    //

    private void Start_Fight()
    {
        // Shows the boss health bar and restarts the item countdown each time Fight begins.
        m_boss.HealthBar.TurnOn();
        m_spawnItemTimer = 0;
    }

    private void Update_Fight()
    {
        // every X seconds spawn another health or rewards item...

        m_spawnItemTimer += Time.deltaTime;

        // The timer is set back to zero rather than reduced by m_itemSpawnTime, so the frame time
        // past the threshold is dropped.
        if (m_spawnItemTimer >= m_itemSpawnTime)
        {
            m_spawnItemTimer = 0;
            SpawnPickup();
        }
    }

    /// <summary>
    /// Runs on both ways out of Fight, into Transform and into BossKilled.
    /// </summary>
    private void End_Fight()
    {
        // clear enemies and projectiles...
        EnemyManager.Instance.DeleteAllEnemies(false);
        // Enemies and projectiles go first, then every BossSpawnAttack under EnemyManager.
        EnemyProjectileManager.Instance.DeleteAllProjectiles();

        // clean up any other ones that are still in the level
        CleanAllAttacks();
    }

    //
    // BossFightState.Transform
    //

    private void Start_Transform()
    {
        // Wipes the arena before the engine cutscene takes over and moves the player and camera to
        // the transform targets.
        PickupManager.Instance.DestroyAllExceptPickups();
        
        // we will control the environment...
        GameGlobals.Instance.PlayEngineCutscene(true);

        // player moves to safety
        CameraMover.Instance.MoveToPosition(m_cameraTransformPhaseMovePosition.position, m_cameraMoveSpeed);
        PlayerControls.Instance.SetDestinationPointAndAngle(m_playerTransformPhaseMovePosition.position, m_playerTransformPhaseAngle);

        AudioManager.Instance.StopMusic();
    }

    /// <summary>
    /// Empty: the state ends when BossFinishedTransforming is called.
    /// </summary>
    private void Update_Transform()
    {
        // handled by animation events, etc.
    }

    private void End_Transform()
    {
        // Mirrors End_Intro without turning lights on or making a speech bubble: camera released,
        // cutscene ended, boss music restarted.
        CameraMover.Instance.RoomMoveComplete();

        GameGlobals.Instance.PlayEngineCutscene(false);

        AudioManager.Instance.StartPlaying(AudioManager.Playlists.PL_BossFight);
    }

    //
    // BossFightState.BossKilled
    //

    private void Start_BossKilled()
    {
        // clean up any pickups that haven't been grabbed
        CleanPickups();

        // Pickups not already in the inventory are destroyed first, then the music stops.
        AudioManager.Instance.StopMusic();
    }

    /// <summary>
    /// Empty: the state ends when BossFinishedDeathAnim is called.
    /// </summary>
    private void Update_BossKilled()
    {
        // boss plays an animation that switches UG off...
    }

    /// <summary>
    /// The kill key is built from the enum name, so EnemyType.Boss gives "ENEMY_BOSS".
    /// </summary>
    private void End_BossKilled()
    {
        // mark room as cleared
        GameGlobals.Instance.CurrentRoom.MarkCleared(false, true);

        // register the killing, even though player did not do this!
        StatManager.Instance.RegisterEnemyKilled("ENEMY_" + EnemyType.Boss.ToString().ToUpper(), false, JobEnvironment.Ghost);
    }

    //
    // BossFightState.SoulSpawned
    //

    private void Start_SoulSpawned()
    {
        // Spawns the soul pickup at m_soulPosition; the state then waits for SoulCollected.
        PickupManager.Instance.SpawnPickup(PickupID.BerylSoul, (Vector2)m_soulPosition.transform.position, true);
    }

    /// <summary>
    /// Empty: the state ends when SoulCollected is called.
    /// </summary>
    private void Update_SoulSpawned()
    {
        // it's in the player's hands...
    }

    private void End_SoulSpawned()
    {
        
    }

    //
    // BossFightState.SoulCollected
    //

    private void Start_SoulCollected()
    {
        // Celebration, HUD switch-off, muted loops and a hidden pointer, with the job recorded as
        // COMPLETE before the three-second wait below.
        AudioManager.Instance.PlayCollectItemSpecial();

        GameGlobals.Instance.PlayEngineCutscene(true);

        PlayerControls.Instance.ClearDestinationPoint(true);
        PlayerControls.Instance.PlayCelebrateAnim();

        CameraMover.Instance.LevelUpSize();

        GameplayHUD.Instance.SwitchOff(0.5f);
        AudioManager.Instance.MuteLoops(true);

        MousePointer.Instance.Hide(true);

        // register complete now!
        GameGlobals.Instance.RegisterJobResult(GameOverResults.Overall.COMPLETE);
    }

    private void Update_SoulCollected()
    {
        // Three seconds after the soul is collected, the job ends.
        if (m_stateTimer > 3.0f)
        {
            SetState(BossFightState.JobComplete);
        }
    }

    private void End_SoulCollected()
    {
        
    }

    //
    // BossFightState.JobComplete
    //

    private void Start_JobComplete()
    {
        // The final state; nothing here moves it on.
        GameGlobals.Instance.StopGame(GameOverResults.Overall.COMPLETE);
    }

    private void Update_JobComplete()
    {
        
    }

    private void End_JobComplete()
    {
        
    }

    //
    // functions
    //

    private void SetState(BossFightState newState)
	{
		// A repeated request for the current state is ignored, so a callback fired twice neither
		// re-runs Start_ nor resets the timer.
		if (newState == m_state)
		{
            return;
        }

        // Logs each transition as old state > new state.
        Debug.Log("BossFightController state " + m_state + " > " + newState);

        // exit the prev state
        switch (m_state)
        {
            case BossFightState.None:
                break;
            
            case BossFightState.PlayerEntering:
                End_PlayerEntering();
                break;
            
            case BossFightState.InitialDelay:
                End_InitialDelay();
                break;

            case BossFightState.BeginCutscene:
                End_BeginCutscene();
                break;

            case BossFightState.BossSpawn:
                End_BossSpawn();
                break;

            case BossFightState.Intro:
                End_Intro();
                break;

            case BossFightState.Fight:
                End_Fight();
                break;

            case BossFightState.Transform:
                End_Transform();
                break;

            case BossFightState.BossKilled:
	            End_BossKilled();
                break;

            case BossFightState.SoulSpawned:
                End_SoulSpawned();
                break;

            case BossFightState.SoulCollected:
                End_SoulCollected();
                break;
                
            case BossFightState.JobComplete:
                End_JobComplete();
                break;
        }

        // set the index
        m_state = newState;

        // enter the new state
        switch (m_state)
        {
            case BossFightState.None:
                break;

            case BossFightState.PlayerEntering:
                Start_PlayerEntering();
                break;

            case BossFightState.InitialDelay:
                Start_InitialDelay();
                break;

            case BossFightState.BeginCutscene:
                Start_BeginCutscene();
                break;

            case BossFightState.BossSpawn:
                Start_BossSpawn();
                break;

            case BossFightState.Intro:
                Start_Intro();
                break;

            case BossFightState.Fight:
                Start_Fight();
                break;

            case BossFightState.Transform:
                Start_Transform();
                break;

            case BossFightState.BossKilled:
	            Start_BossKilled();
                break;

            case BossFightState.SoulSpawned:
                Start_SoulSpawned();
                break;
            
            case BossFightState.SoulCollected:
                Start_SoulCollected();
                break;
                
            case BossFightState.JobComplete:
                Start_JobComplete();
                break;
        }

        // Zeroed after Start_ runs, so the new state's timer counts from the next Update.
        m_stateTimer = 0.0f;
    }

    private void CleanAllAttacks()
    {
        // GetComponentsInChildren without an includeInactive argument returns only components on
        // active objects; after removing them, the tentacle count is zeroed outright.
        BossSpawnAttack[] attacks = EnemyManager.Instance.transform.GetComponentsInChildren<BossSpawnAttack>();

        foreach(BossSpawnAttack attack in attacks)
        {
            attack.Remove();
        }

        // remove all active tentacle attacks
        m_activeTentacles = 0;
    }

    /// <summary>
    /// A slot index from Random.Range(0, n) is in 0..n-1; while the chosen slot is taken, it
    /// rerolls up to 20 times.
    /// </summary>
    private void SpawnPickup()
    {
        // pick a random slot
        int rand = Random.Range(0, m_pickupPositions.Length);
        
        // check a slot is free
        // and give it a few tries
        int count;

        // Example: with every slot full, the loop stops when count reaches 20.
        for (count = 0; m_placedPickups[rand] != null && count < 20; count++)
        {
            rand = Random.Range(0, m_pickupPositions.Length);
        }

        // A count of 20 ends the method, even when the last reroll found a free slot; nothing is
        // spawned and the food toggle is left as it was.
        if (count > 19)
        {
            return;
        }

        // this is where we want it!
        m_placedPickups[rand] = PickupManager.Instance.SpawnPickup(m_healthItemToggle ? PickupManager.Instance.GetRandomFood() : PickupManager.Instance.GetRandomBossFight(), (Vector2)m_pickupPositions[rand].transform.position, true);

        // swap types...
        m_healthItemToggle = !m_healthItemToggle;
    }

    /// <summary>
    /// Destroys every active Pickup under PickupManager that is not in the inventory; Destroy takes
    /// effect at the end of the frame.
    /// </summary>
    private void CleanPickups()
    {
        // clean up any pickups that haven't been grabbed
        Pickup[] pickups = PickupManager.Instance.GetComponentsInChildren<Pickup>();
        
        foreach(Pickup pickup in pickups)
        {
            if (!pickup.IsInInventory)
            {
                Destroy(pickup.gameObject);
            }
        }
    }
}
