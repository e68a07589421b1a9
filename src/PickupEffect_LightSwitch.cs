/*
 * Turns out the lights through the lighting controller, plays the confusion sound and sets
 * DidSomething.
 */
using UnityEngine;

public class PickupEffect_LightSwitch : PickupEffect
{
    public override void DoUse(Pickup pickup, Transform playerTransform)
    {
        LightingController.Instance.TurnOutTheLights(true);

        AudioManager.Instance.PlayItemConfusion(playerTransform.position);
        pickup.DidSomething = true;
    }
}
