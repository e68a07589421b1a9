/*
 * Makes the player's feet always icy for Duration times the bonus timer multiplier. It then plays
 * the generic item sound and sets DidSomething.
 */
using UnityEngine;

public class PickupEffect_Icyfloor : PickupEffect
{
    [Tooltip("Duration")]
    public float Duration;

    public override void DoUse(Pickup pickup, Transform playerTransform)
    {
		PlayerControls.Instance.Feet.SetAlwaysIcy(Duration * BonusState.Instance.m_Data.LongerTimersMultiplier);

		AudioManager.Instance.PlayUseGenericItem(playerTransform.position);
        pickup.DidSomething = true;
    }
}
