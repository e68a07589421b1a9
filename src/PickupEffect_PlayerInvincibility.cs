/*
 * Makes the player invincible for Duration times the bonus timer multiplier. Drink chooses between
 * the drink sound and the generic item sound.
 */
using UnityEngine;

public class PickupEffect_PlayerInvincibility : PickupEffect
{
    [Tooltip("How long does it last for?")]
    public float Duration;

	[Tooltip("Play drink sfx?")]
	public bool Drink;

    // --------------------------------------------------------------------------------------------
	public override void DoUse(Pickup pickup, Transform playerTransform)
	{
		// This runs only while the player is in the in-control state. In any other state nothing
		// happens and DidSomething stays unset.
		if(PlayerControls.Instance.State == PlayerControls.PlayerState.PS_incontrol)
		{
			PlayerControls.Instance.BecomeInvincible(Duration * BonusState.Instance.m_Data.LongerTimersMultiplier);

            if (Drink == true)
            {
                AudioManager.Instance.PlayUseDrink(playerTransform.position);
            }
            else
            {
                AudioManager.Instance.PlayUseGenericItem(playerTransform.position);
            }
            

            pickup.DidSomething = true;
		}
		
	}
}
