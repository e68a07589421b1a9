/*
 * Single-instance confetti effect: Trigger moves the particle system 100 units above the player,
 * plays it and plays the promotion confetti sound.
 */
using UnityEngine;

public class PromotionVFX : MonoBehaviour
{

    public static PromotionVFX Instance;

    private ParticleSystem _particles;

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
        _particles = GetComponent<ParticleSystem>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Trigger()
    {
        // The Vector2 cast drops the player's z, so the effect is placed at depth zero.
        transform.position = (Vector2)PlayerControls.Instance.transform.position + new Vector2(0f, 100f);
        _particles.Play();
        AudioManager.Instance.PlayPromotionConfetti();
    }
}
