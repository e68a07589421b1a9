using UnityEngine;

/// <summary>
/// How the dust a vacuum circle throws up looks and moves.
/// </summary>
[System.Serializable]
public class DustParticleData
{
    [Tooltip("How quickly the dust is drawn to the nozzle")]
    public float _speed = 5f;

    [Tooltip("Seconds before the dust fades out")]
    public float _lifetime = 0.5f;

    public Color _colour = Color.white;
}
