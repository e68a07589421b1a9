/*
 * Sets the global DoRandomNavigation flag, plays the generic item sound and sets DidSomething.
 */
using UnityEngine;

public class PickupEffect_RandomMapTraversal : PickupEffect
{
    public override void DoUse(Pickup pickup, Transform playerTransform)
    {
        GameGlobals.Instance.DoRandomNavigation = true;

        AudioManager.Instance.PlayUseGenericItem(playerTransform.position);
        pickup.DidSomething = true;
    }
}
