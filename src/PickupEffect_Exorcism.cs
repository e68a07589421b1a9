/*
 * Triggers the enemy manager's smart bomb with the argument 500. It then plays the generic item
 * sound and sets DidSomething.
 */
using UnityEngine;

public class PickupEffect_Exorcism : PickupEffect
{
    // --------------------------------------------------------------------------------------------
	public override void DoUse(Pickup pickup, Transform playerTransform)
	{
        EnemyManager.Instance.DoSmartBomb(500f);

        AudioManager.Instance.PlayUseGenericItem(playerTransform.position);

        pickup.DidSomething = true;
    }
}
