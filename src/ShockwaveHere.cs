/*
 * On Start, asks ShockwaveManager for a shockwave at this object's position with the set values,
 * then destroys this object.
 */
using UnityEngine;

public class ShockwaveHere : MonoBehaviour
{

    public float Radius = 0.1f;
    public float Intensity = 5f;
    public float SpeedMultiplier = 10f;
    public float WaveSize = 0.025f;

    // Use this for initialization
    void Start()
    {
        ShockwaveManager.Instance.CreateShockwave(transform.position, Radius, Intensity, SpeedMultiplier, WaveSize);
        Destroy(gameObject);
    }
}
