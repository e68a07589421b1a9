/*
 * Once at Start, sets one random scale between minScale and maxScale on X and Y, keeping Z at 1,
 * then disables itself.
 */
using UnityEngine;

public class RandomScale : MonoBehaviour
{

    public float minScale = 0.9f;
    public float maxScale = 1.1f;

    // Use this for initialization
    void Start()
    {
        float scale = Random.Range(minScale, maxScale);
        transform.localScale = new Vector3(scale, scale, 1f);
        this.enabled = false;
    }
}
