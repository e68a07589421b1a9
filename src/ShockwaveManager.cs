/*
 * Single-instance host for shockwaves: each CreateShockwave adds a new ShockwaveEffect component
 * to this object and initialises it, so several waves can run at once, and DeleteAllShockwaves
 * destroys every one attached here.
 */
using UnityEngine;

public class ShockwaveManager : MonoBehaviour
{

    public static ShockwaveManager Instance;

    [Space(10)]
    [Header("Test")]
    public bool _testShockwave;
    public float _testRadius = 0.1f;
    public float _testIntensity = 5f;
    public float _testSpeedMultiplier = 10f;
    public float _testWaveSize = 0.025f;

    private void Awake()
    {
        if ((bool)Instance && Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }

        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (_testShockwave)
        {
            // Ticking _testShockwave in the Inspector fires one test wave at the origin; clearing
            // it first makes each tick fire only once.
            _testShockwave = false;

            CreateShockwave(Vector2.zero, _testRadius, _testIntensity, _testSpeedMultiplier, _testWaveSize);
        }
    }

    public void CreateShockwave(Vector2 Pos, float Radius, float Intensity, float SpeedMultiplier = 10f, float WaveSize = 0.025f)
    {
        ShockwaveEffect se = gameObject.AddComponent<ShockwaveEffect>();
        se.Init(Pos, Radius, Intensity, SpeedMultiplier, WaveSize);
    }

    public void DeleteAllShockwaves()
    {
        ShockwaveEffect[] waves = GetComponents<ShockwaveEffect>();
        for (int i = 0; i < waves.Length; i++)
        {
            // Destroy is deferred to the end of the frame, so the effects still exist for the rest
            // of this frame.
            Destroy(waves[i]);
        }
    }
}
