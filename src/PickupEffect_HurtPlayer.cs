/*
 * Tries to hit the player for Damage, with the player's own object as the source. The sound and
 * DidSomething follow only when TakeHit returns true.
 */
using UnityEngine;

public class PickupEffect_HurtPlayer : PickupEffect
{
	[Tooltip("Damage to cause")]
	public int Damage;

	public override void DoUse(Pickup pickup, Transform playerTransform)
	{
        Debug.Log(name + " trying to hurt the player");
        if (PlayerControls.Instance.TakeHit(PlayerControls.Instance.gameObject, true, Damage, false) == true)
		{
            AudioManager.Instance.PlayUseGenericItem(playerTransform.position);
            pickup.DidSomething = true;
        }
    }
}
