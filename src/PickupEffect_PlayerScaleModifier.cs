/*
 * Scales the player toward EndScale using Duration times the bonus timer multiplier, then plays
 * the drink sound and sets DidSomething.
 */
using UnityEngine;

public class PickupEffect_PlayerScaleModifier : PickupEffect
{
    [Tooltip("How long does it last for?")]
    public float Duration;

    [Tooltip("What's the final scale?")]
    public float EndScale;

    public override void DoUse(Pickup pickup, Transform playerTransform)
    {
        // Outside the in-control state nothing happens and DidSomething stays unset.
        if(PlayerControls.Instance.State == PlayerControls.PlayerState.PS_incontrol)
        {
	        PlayerControls.Instance.SetScale(EndScale, Duration * BonusState.Instance.m_Data.LongerTimersMultiplier);

            AudioManager.Instance.PlayUseDrink(playerTransform.position);
            pickup.DidSomething = true;
        }
    }
}
