/*
 * Plays a one-shot explosion effect at the point where the player is hit. Start turns off looping
 * and auto-play and hides the object, and Trigger shows it again, moves it onto the hitting
 * object, turns it away from the player and plays it.
 */
using UnityEngine;

public class PlayerHitCrash : MonoBehaviour
{
    RavingBots.CartoonExplosion.CartoonExplosionFX _explosionController;

    void Start ()
    {
        _explosionController = GetComponent<RavingBots.CartoonExplosion.CartoonExplosionFX>();
        _explosionController.Loop = false;
        _explosionController.PlayOnStart = false;
        gameObject.SetActive(false);
    }

    void Update ()
    {
        
    }

    public void Trigger (GameObject go, Vector2 PlayerColliderPos)
    {
        gameObject.SetActive(true);

        transform.position = go.transform.position;
        // Vector2.Angle returns an unsigned angle from 0 to 180, so two mirrored hit directions
        // give the same Z rotation.
        transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, Vector2.Angle(Vector2.up, (Vector2)go.transform.position - PlayerColliderPos)));
        _explosionController.Play();
    }
}
