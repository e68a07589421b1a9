using UnityEngine;

/// <summary>
/// One expanding ring of screen distortion, run as a component on the ShockwaveManager. The ring
/// grows from its centre out to Radius, weakening as it goes, then the component removes itself.
/// </summary>
public class ShockwaveEffect : MonoBehaviour
{
    [Header("Debug")]
    [SerializeField]
    private Vector2 m_position;
    [SerializeField]
    private float m_currentRadius;
    [SerializeField]
    private float m_currentIntensity;

    private float m_radius;
    private float m_intensity;
    private float m_speedMultiplier;
    private float m_waveSize;

    /// <summary>
    /// The ring grows by SpeedMultiplier times WaveSize a second: at the defaults of 10 and 0.025,
    /// a radius of 0.1 takes 0.4 seconds.
    /// </summary>
    public void Init(Vector2 Pos, float Radius, float Intensity, float SpeedMultiplier, float WaveSize)
    {
        m_position = Pos;
        m_radius = Radius;
        m_intensity = Intensity;
        m_speedMultiplier = SpeedMultiplier;
        m_waveSize = WaveSize;

        m_currentRadius = 0f;
        m_currentIntensity = Intensity;
    }

    private void Update()
    {
        m_currentRadius += m_speedMultiplier * m_waveSize * Time.deltaTime;

        if (m_currentRadius >= m_radius)
        {
            Destroy(this);
            return;
        }

        m_currentIntensity = m_intensity * (1f - m_currentRadius / m_radius);
    }
}
