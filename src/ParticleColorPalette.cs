using UnityEngine;
/// <summary>
/// No longer changes any particle colors; only warns that it is still in use.
/// </summary>
public class ParticleColorPalette : MonoBehaviour
{
    /// <summary>
    /// Counts frames rather than seconds, since Update subtracts 1 per frame; with the starting
    /// value of 1 it reaches zero on the first playing frame.
    /// </summary>
    private float m_waitTime = 1;
    public ParticleSystem targetParticles;
    public bool setColorToAssetPaletteColor = true;
    void Start()
    {
        Debug.LogWarning(gameObject.name + " is using the ParticleColorPalette script that doesn't do anything now.");
    }

    // Update is called once per frame
    void Update()
    {
        if (!GameGlobals.Instance.IsPlaying())
            return;

        m_waitTime -= 1;
        if (m_waitTime <= 0)
        {
        }
    }
}
