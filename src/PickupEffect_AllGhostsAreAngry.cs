/*
 * Sets the global automatic-angry flag, plays a boo sound and always reports success.
 */
using UnityEngine;

public class PickupEffect_AllGhostsAreAngry : PickupEffect
{
	public override void DoUse(Pickup pickup, Transform playerTransform)
	{
		GameGlobals.Instance.DoAutomaticallyAngry = true;
		AudioManager.Instance.PlayItemBoo();
		pickup.DidSomething = true;
	}
}
