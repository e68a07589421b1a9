/*
 * One segment of the vacuum chain. After Setup links it to the previous segment, FixedUpdate
 * places it ySpacing along that segment's local up axis and lets its rotation trail the parent's,
 * so a turning chain bends. PlayerVacuum drives it through TurnOnIn and TurnOffIn, whose delays
 * count down in Update only during play. While on, it spawns dust particles, and LateUpdate pulls
 * any held particle system's particles toward the vacuum's start point.
 */
using UnityEngine;

public class VacuumCircle : MonoBehaviour
{
    public DustParticleData _particleData;

    private VacuumCircle parentVacuum;
    private ParticleSystem myParticleSystem;
    private ParticleSystem.Particle[] myParticles;
    private Vector2 particleTargetPos;
    private float rotateSpeed;
    private float ySpacing;

    /// <summary>
    /// Delays in seconds; each of TurnOnIn and TurnOffIn clears the other counter, so at most one
    /// is pending.
    /// </summary>
    private float turnOnCounter;
    private float turnOffCounter;

    //For spawning hitbox particles within the vacuum.
    [SerializeField]
    private bool _spawnOn;

    private float _spawnTimer;
    [SerializeField]
    private float _spawnRate;
    [SerializeField]
    private float _spawnRadius;

    public Vector2 ParticleTargetPos
    {
        get { return particleTargetPos; }
    }

    private void Start()
    {

    }

    private void Update()
    {
        if (!GameGlobals.Instance.IsPlaying())
            return;

        if (turnOnCounter > 0.0f)
        {
            turnOnCounter -= Time.deltaTime;

            if (turnOnCounter <= 0.0f)
                TurnOn();
        }

        if (turnOffCounter > 0.0f)
        {
            turnOffCounter -= Time.deltaTime;

            if (turnOffCounter <= 0.0f)
                TurnOff();
        }

        // Spawns one dust particle each time the timer reaches _spawnRate, at a random point
        // within _spawnRadius of this segment.
        if (_spawnOn)
        {
            _spawnTimer += Time.deltaTime;
            if (_spawnTimer >= _spawnRate)
            {
                _spawnTimer = 0.0f;
                DustParticleManager.Instance.SpawnParticle((Vector2)transform.position + (Random.insideUnitCircle * _spawnRadius), _particleData);
            }
        }
    }

    private void FixedUpdate()
    {
        if (!GameGlobals.Instance.IsPlaying())
            return;

        if (parentVacuum)
        {
            Quaternion tempOldRotation = transform.rotation;
            // Position is set outright, but rotation is copied from the parent and then eased back
            // from the old rotation, so rotation lags while position does not.
            PositionOffsetFromParent();

            transform.rotation = Quaternion.Lerp(tempOldRotation, transform.rotation, (Time.deltaTime * rotateSpeed));
        }

        // The target updates only while firing; otherwise particles keep heading for the last
        // start point.
        if (PlayerControls.Instance.Vacuum.IsFiring)
            particleTargetPos = PlayerControls.Instance.Vacuum.StartPoint;
    }

    private void LateUpdate()
    {
        UpdateParticles();
    }

    private void PositionOffsetFromParent()
    {
        if (parentVacuum)
        {
            transform.rotation = parentVacuum.transform.rotation;
            transform.position = parentVacuum.transform.position;

            transform.Translate(new Vector2(0.0f, ySpacing));
        }
    }

    private void UpdateParticles()
    {
        if (myParticleSystem == null)
            return;

        if (myParticleSystem.isPlaying)
        {
            // myParticles is sized in Setup to maxParticles, so GetParticles can fit every live
            // particle.
            int tempNumParticlesAlive = myParticleSystem.GetParticles(myParticles);

            float tempSpeed = _particleData._speed;

            // Particles drift at half speed when the vacuum is not firing.
            if (!PlayerControls.Instance.Vacuum.IsFiring)
                tempSpeed *= 0.5f;

            for (int i = 0; i < tempNumParticlesAlive; i++)
            {
                if (myParticleSystem.main.simulationSpace == ParticleSystemSimulationSpace.Local)
                {
                    // In local simulation space, particle positions are local, so the world target
                    // is converted first.
                    myParticles[i].position = Vector2.Lerp(myParticles[i].position, transform.InverseTransformPoint(particleTargetPos), Time.deltaTime * tempSpeed);
                }
                else
                {
                    myParticles[i].position = Vector2.Lerp(myParticles[i].position, particleTargetPos, Time.deltaTime * tempSpeed);
                }
            }

            myParticleSystem.SetParticles(myParticles, tempNumParticlesAlive);
        }
    }

    private void TurnOn()
    {
        turnOnCounter = 0.0f;
        turnOffCounter = 0.0f;

        // Setting the timer to the rate makes the first particle spawn on the next playing Update.
        _spawnTimer = _spawnRate;
        _spawnOn = true;

        if (myParticleSystem == null)
            return;

        if (!myParticleSystem.isPlaying)
        {
            myParticleSystem.Play();
        }
    }

    private void TurnOff()
    {
        turnOnCounter = 0.0f;
        turnOffCounter = 0.0f;

        _spawnOn = false;

        if (myParticleSystem == null)
            return;

        if (myParticleSystem.isPlaying)
        {
            myParticleSystem.Stop();
        }
    }

    public void TurnOnIn(float Delay)
    {
        turnOnCounter = Delay;
        // Any pending off-delay is subtracted. With 0.2 s left on a TurnOffIn, TurnOnIn(0.5) turns
        // on after 0.3 s, and a result of zero or less turns on at once.
        turnOnCounter -= turnOffCounter;
        turnOffCounter = 0.0f;

        if (turnOnCounter <= 0.0f)
            TurnOn();
    }

    public void TurnOffIn(float Delay)
    {
        turnOffCounter = Delay;
        // Mirrors TurnOnIn: any pending on-delay is subtracted and cleared.
        turnOffCounter -= turnOnCounter;
        turnOnCounter = 0.0f;

        if (turnOffCounter <= 0.0f)
            TurnOff();
    }

    public void Setup(VacuumCircle Parent, float NewSize, float RotateSpeed, float YSpacing, float EndSize)
    {
        if (Parent)
        {
            parentVacuum = Parent;
            PositionOffsetFromParent();
        }

        rotateSpeed = RotateSpeed;
        ySpacing = YSpacing;

        // Larger segments spawn more often over a wider area: size 2 spawns every 2.5 s within 3
        // units, size 5 every 1 s within 7.5 units.
        _spawnRate = 10.0f / (NewSize * 2.0f);
        _spawnRadius = NewSize * 1.5f;

        if (myParticleSystem)
        {
            ParticleSystem.ShapeModule tempShape = myParticleSystem.shape;
            tempShape.radius = NewSize * 1.5f;

            ParticleSystem.EmissionModule tempEmission = myParticleSystem.emission;
            tempEmission.rateOverTime = new ParticleSystem.MinMaxCurve(NewSize * 0.5f);

            myParticles = new ParticleSystem.Particle[myParticleSystem.main.maxParticles];

            _particleData._speed = 1.0f;
        }
    }
}
