/*
 * Turns on the player's big-head animation, plays the confusion sound and sets the pickup's
 * DidSomething flag.
 */
using UnityEngine;

public class PickupEffect_BigHeadMode : PickupEffect
{
	public override void DoUse(Pickup pickup, Transform playerTransform)
	{
        PlayerControls.Instance.AnimationController.SetBigHead(true);

        AudioManager.Instance.PlayItemConfusion(playerTransform.position);
        pickup.DidSomething = true;
    }
}
