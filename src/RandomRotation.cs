/*
 * Gives the object a random local Z rotation between minRotation and maxRotation once at Start,
 * then disables itself.
 */
using UnityEngine;

public class RandomRotation : MonoBehaviour
{

    public float minRotation = 0f;
    public float maxRotation = 360f;

    // Use this for initialization
    void Start()
    {
        transform.localEulerAngles = new Vector3(0f, 0f, Random.Range(minRotation, maxRotation));
        this.enabled = false;
    }
}
