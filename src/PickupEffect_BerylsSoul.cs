/*
 * Reports a collected soul to the boss fight controller, plays the generic item sound and sets the
 * pickup's DidSomething flag.
 */
using UnityEngine;

public class PickupEffect_BerylsSoul : PickupEffect
{
    public override void DoUse(Pickup pickup, Transform playerTransform)
    {
        BossFightController.Instance.SoulCollected();
        AudioManager.Instance.PlayUseGenericItem(playerTransform.position);
        pickup.DidSomething = true;
    }
}
