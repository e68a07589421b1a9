/*
 * Switches the UI camera's CRT effect on, plays the generic item sound and sets the pickup's
 * DidSomething flag.
 */
using UnityEngine;

public class PickupEffect_CRT : PickupEffect
{
	public override void DoUse(Pickup pickup, Transform playerTransform)
	{
        UICamera.Instance.CRTEffect(true);

        AudioManager.Instance.PlayUseGenericItem(playerTransform.position);
        pickup.DidSomething = true;
    }
}
