/*
 * Runs the player's vacuum weapon. Initialise builds a chain of VacuumCircle segments and must run
 * before Update does anything. The IsFiring setter switches the circles, suck lines, trigger
 * collider, cone collision and wind zone together whenever its value changes. Energy drains while
 * firing, and UpdateEnergy moves between a firing state and a venting state that locks the weapon
 * out until energy refills. Every energy change passes through AdjustEnergy, which clamps it and
 * mirrors it on VacuumBar.
 */
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerVacuum : MonoBehaviour
{
    #region Public Variables
    [Space(10)]
    [Header("Handles")]
    public GameObject vacuumCirclePrefab;
    public VacuumCollision vacuumCollision;
    public GhostKillExplosion killRewardPrefab;
    public GameObject vacuumWindZone;
    public PlayerCoolDownJet[] coolDownJets;
    public VacuumLine[] suckLines;
    [Space(10)]
    [Header("Parameters")]
    public int vacuumSegments;
    public float funnelAngleStartWidth;
    public float startSize;
    public float endSize;
    public AnimationCurve sizeCurve;
    public float rotateSpeed;
    public Vector2 offsetFromPlayer;
    public Vector2 rotateOffsetFromPlayer;
    /// <summary>
    /// Recharge waits this many seconds after the most recent LowerEnergy call before energy starts
    /// climbing again.
    /// </summary>
    public float _continuousRechargeTargetTime = 0.5f;
    #endregion


    #region Private Variables
    //Flag for waiting until the creation sequence has ended before the system starts firing.
    private bool _IsFullyInitialised = false;
    private BonusState _bonus;

    private List<VacuumCircle> vacuumCircles = new List<VacuumCircle>();
    private CircleCollider2D myCollider;

    private SkeletonAnimation linesSkeletonAnimation;
    private MeshRenderer linesMeshRenderer;

    private float targetAngle = -90.0f;
    private float currentEnergy;

    private float currentRechargeTimer = 0.0f;
    private float _currentRechargeTargetTime = 0.0f;

    private bool isFiring;
    private bool snapRotation;
    /// <summary>
    /// Starts false, so the first UpdateEnergy after Initialise takes the venting branch, finds
    /// energy already at MaxEnergy and sets this true.
    /// </summary>
    private bool _canFire;

    private GameObject _vacuumCircleRoot;

    /// <summary>
    /// Seconds left on a freeze; while it is above zero, LowerEnergy is ignored and Update skips
    /// draining.
    /// </summary>
    private float freezeTimer;
    #endregion


    #region Local Positions
    private Vector3 _fireLightLocalPosition;
    #endregion


    public bool CanFire
    {
        get { return _canFire; }
    }

    public float TargetAngle
    {
        get { return targetAngle; }
        set { targetAngle = value; }
    }

    public Vector2 StartPoint
    {
        get { return transform.position; }
    }

    public Vector2 EndPoint
    {
        // Position of the last segment in the chain, so this needs Initialise to have filled
        // vacuumCircles.
        get { return vacuumCircles[vacuumCircles.Count - 1].transform.position; }
    }

    public float RadiusIncludingPlayer
    {
        get { return _bonus.m_Data.VacuumLength + Vector2.Distance(StartPoint, PlayerControls.Instance.transform.position); }
    }

    public bool HasEnergy
    {
        get { return _canFire; }
    }

    public bool IsFiring
    {
        get { return isFiring; }
        set
        {
            // Acts only when the state changes; setting the same value again just stores it.
            if (!isFiring && value)
            {
                for (int a = 0; a < vacuumCircles.Count; a++)
                    vacuumCircles[a].TurnOnIn((((float)a / (vacuumCircles.Count - 1)) * 0.5f));

                foreach (VacuumLine line in suckLines)
                    line.Start(_bonus.m_Data.VacuumWidth, _bonus.m_Data.VacuumLength);

                myCollider.enabled = true;

                // The cone polygon is rebuilt from the current bonus width and length each time
                // firing starts, so bonus changes take effect on the next start.
                vacuumCollision.TurnOn(_bonus.m_Data.VacuumWidth, _bonus.m_Data.VacuumLength);
                vacuumWindZone.SetActive(true);

                AudioManager.Instance.PlayVacuum();
            }
            else if (isFiring && !value)
            {
                for (int a = 0; a < vacuumCircles.Count; a++)
                    vacuumCircles[a].TurnOffIn(0.0f);

                foreach (VacuumLine line in suckLines)
                    line.Stop();

                myCollider.enabled = false;

                vacuumCollision.TurnOff();
                vacuumWindZone.SetActive(false);

                AudioManager.Instance.StopVacuum();
            }

            isFiring = value;
        }
    }

    private void Start()
    {
    }


    public void Initialise()
    {
        _bonus = BonusState.Instance;

        _vacuumCircleRoot = GameObject.Find("VacuumCircleRoot");

        if (_vacuumCircleRoot == null)
            Debug.LogError("Object \"VacuumCircleRoot\" not found.");

        float tempSizeTime = 0.0f;
        // The size curve is sampled evenly from 0 to 1 across the segments, and each sample is
        // scaled by endSize.
        float tempSizeIncrement = 1.0f / (vacuumSegments - 1);
        float tempCurrentSize = sizeCurve.Evaluate(tempSizeTime) * endSize;
        // Spacing between segments. With VacuumLength 10, endSize 2 and 10 segments, each step is
        // (10 - 1) / 9 = 1.
        float tempIncrement = (_bonus.m_Data.VacuumLength - (endSize / 2)) / (vacuumSegments - 1);

        // The first segment is linked to any VacuumCircle on this object. Each later segment is
        // linked to the one made before it, so the chain follows the vacuum link by link.
        VacuumCircle tempLastVacuumCircle = GetComponent<VacuumCircle>();
        GameObject tempVacuumCircle;

        for (int a = 0; a < vacuumSegments; a++)
        {
            tempVacuumCircle = Instantiate(vacuumCirclePrefab, transform.position, transform.rotation);
            tempCurrentSize = sizeCurve.Evaluate(tempSizeTime) * endSize;

            tempVacuumCircle.transform.SetParent(_vacuumCircleRoot.transform);
            VacuumCircle vacuumCircle = tempVacuumCircle.GetComponent<VacuumCircle>();
            vacuumCircle.Setup(tempLastVacuumCircle, tempCurrentSize, rotateSpeed, tempIncrement, endSize);
            tempSizeTime += tempSizeIncrement;
            tempLastVacuumCircle = vacuumCircle;

            vacuumCircles.Add(vacuumCircle);
        }

        VacuumBar.Instance.SetMaxValue(_bonus.m_Data.MaxEnergy);

        // The "vacuumlines" child needs both a SkeletonAnimation and a MeshRenderer; its renderer
        // starts hidden, and LateUpdate shows it when firing begins.
        linesSkeletonAnimation = transform.Find("vacuumlines").GetComponent<SkeletonAnimation>();
        linesMeshRenderer = transform.Find("vacuumlines").GetComponent<MeshRenderer>();
        linesMeshRenderer.enabled = false;

        currentEnergy = _bonus.m_Data.MaxEnergy;
        myCollider = GetComponent<CircleCollider2D>();

        vacuumCollision.SetUp();
        vacuumWindZone.SetActive(false);

        _IsFullyInitialised = true;
    }

    private void Update()
    {
        if (!_IsFullyInitialised)
            return;

        if (GameGlobals.Instance.InAnyMenu())
            linesSkeletonAnimation.timeScale = 0.0f;
        else
            linesSkeletonAnimation.timeScale = 1.0f;

        if (!GameGlobals.Instance.IsPlaying())
            return;

        // While frozen, the countdown replaces draining; when it reaches zero the bar is unfrozen.
        if (freezeTimer > 0.0f)
        {
            freezeTimer -= Time.deltaTime;

            if (freezeTimer <= 0.0f)
            {
                freezeTimer = 0.0f;
                VacuumBar.Instance.Freeze(false);
            }
        }
        else if (IsFiring && !_bonus.m_Data.VacuumNoHeatGeneration)
            LowerEnergy(Time.deltaTime * _bonus.m_Data.VacuumEnergyDepleteSpeed);

        // Runs every playing frame, firing or not, so recharge and venting go on while the weapon
        // is idle.
        UpdateEnergy();
    }

    private void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime gives the fixed step, so the lerp factor is that step
        // times rotateSpeed; a factor of 1 or more snaps straight to the target.
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(new Vector3(0.0f, 0.0f, targetAngle)), (Time.deltaTime * rotateSpeed));
        transform.localPosition = PlayerControls.Instance.FireLocalLocation;
    }

    private void LateUpdate()
    {
        if (linesSkeletonAnimation)
        {
            if (IsFiring)
            {
                // The renderer's enabled flag marks whether the suck animation is already running.
                // This makes Suck_Start play once per firing start, followed by the looping Suck.
                if (!linesMeshRenderer.enabled)
                {
                    linesSkeletonAnimation.state.SetAnimation(0, "Suck_Start", false);
                    linesSkeletonAnimation.state.AddAnimation(0, "Suck", true, 0.0f);
                    linesMeshRenderer.enabled = true;
                }
            }
            else
            {
                if (linesMeshRenderer.enabled)
                {
                    linesSkeletonAnimation.state.SetEmptyAnimations(0.0f);
                    linesMeshRenderer.enabled = false;
                }
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D coll)
    {
        CheckForGhostCollision(coll);
    }

    /// <summary>
    /// Checking on Stay as well catches an enemy whose health drops to the cutoff while it is
    /// already inside the trigger.
    /// </summary>
    private void OnTriggerStay2D(Collider2D coll)
    {
        CheckForGhostCollision(coll);
    }

    private void AdjustEnergy(float Amount)
    {
        // Keeps energy between 0 and MaxEnergy and pushes the new value to VacuumBar.
        currentEnergy = Mathf.Clamp(currentEnergy + Amount, 0.0f, _bonus.m_Data.MaxEnergy);
        VacuumBar.Instance.SetCurrentValue(currentEnergy, true);
    }

    private void UpdateEnergy()
    {
        if (_canFire)
        {
            // In the normal state, energy climbs only once the recharge timer passes the current
            // target time. LowerEnergy resets that timer and sets the target to
            // _continuousRechargeTargetTime.
            if (currentRechargeTimer > _currentRechargeTargetTime)
            {
                BoostEnergy(Time.deltaTime * _bonus.m_Data.RechargeSpeed);
            }
            else
            {
                currentRechargeTimer += Time.deltaTime;
            }

            // Reaching zero starts venting: the jets steam, firing is locked out and the recharge
            // target becomes RechargeDelay.
            if (currentEnergy <= 0.0f)
            {
                foreach (PlayerCoolDownJet jet in coolDownJets)
                    jet.SteamVent(true);

                _canFire = false;
                currentRechargeTimer = 0.0f;
                _currentRechargeTargetTime = _bonus.m_Data.RechargeDelay;
                AudioManager.Instance.PlayPlayerWeaponVenting();

                //Add damage penalty for overheating.
                if (BonusState.Instance.m_Data.OverheatDamageMultiplier > 1.0f)
                    PlayerControls.Instance.TakeHit(gameObject, true, 1, true);
            }
        }
        else
        {
            //Recharge speed-- Currently 1.5x faster than regular recharge.
            BoostEnergy(Time.deltaTime * _bonus.m_Data.RechargeSpeed * 1.5f);

            if (currentEnergy >= _bonus.m_Data.MaxEnergy)
            {
                foreach (PlayerCoolDownJet jet in coolDownJets)
                    jet.SteamVent(false);

                _canFire = true;
                AudioManager.Instance.StopPlayerWeaponVenting();
            }
        }
    }

    private void CheckForGhostCollision(Collider2D coll)
    {
        if (coll.gameObject.CompareTag("enemy"))
        {
            Enemy recognise = coll.GetComponent<Enemy>();

            // Only enemies at or below Enemy.HEALTH_CUTOFF_TO_KILL are taken, and each is
            // reparented to the vacuum before Die is called.
            if (recognise && recognise.Health <= Enemy.HEALTH_CUTOFF_TO_KILL)
            {
                coll.transform.SetParent(transform);
                coll.GetComponent<Enemy>().Die(true);
            }
        }
    }

    public void OnBonusApply()
    {
        // Only the bar's maximum changes here; currentEnergy is not re-clamped until the next
        // AdjustEnergy.
        VacuumBar.Instance.SetMaxValue(_bonus.m_Data.MaxEnergy);
    }

    public void LowerEnergy(float DropAmount)
    {
        if (freezeTimer > 0.0f)
            return;

        currentRechargeTimer = 0.0f;
        _currentRechargeTargetTime = _continuousRechargeTargetTime;

        // Adjust for Heat Multiplier in the Zones + Mods
        DropAmount *= GameGlobals.Instance.CurrentRoom.HeatMultiplier;

        AdjustEnergy(-DropAmount);
    }

    public void BoostEnergy(float BoostAmount)
    {
        AdjustEnergy(BoostAmount);
    }

    public void FireKillReward(Enemy KilledEnemy)
    {
        GhostKillExplosion newReward = Instantiate(killRewardPrefab, KilledEnemy.transform.position, transform.rotation);
        newReward.m_mainColour = KilledEnemy._mainColour;
        newReward.m_darkColour = KilledEnemy._darkColour;
    }

    public void Freeze(float Time)
    {
        freezeTimer = Time;

        VacuumBar.Instance.Freeze(true);
        // The top-up is clamped by AdjustEnergy, so energy ends at most at MaxEnergy.
        AdjustEnergy(1000.0f);
    }
}
