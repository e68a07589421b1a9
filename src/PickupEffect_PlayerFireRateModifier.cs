/*
 * Applies the sweat band fire rate multiplier to the player, plays the generic item sound and sets
 * DidSomething.
 */
using UnityEngine;

public class PickupEffect_PlayerFireRateModifier : PickupEffect
{
    [Tooltip("Which speed effect to turn on")]
    public FireRateEffect Effect;

    // -------------------------------------------
    public enum FireRateEffect
    {
        SweatBand
    }

    [Tooltip("Fire rate multiplier")]
    public float FireRateMultiplier;

    [Tooltip("How long does it last for?")]
    public float Duration;

    // --------------------------------------------------------------------------------------------
    public override void DoUse(Pickup pickup, Transform playerTransform)
    {
        // SweatBand is the enum's only member and the only case handled here.
        switch (Effect)
        {
            case FireRateEffect.SweatBand:
                // Only FireRateMultiplier is passed to the player on this path.
                PlayerControls.Instance.SetSweatBandFireRateMultiplier(FireRateMultiplier);
                break;
        }

        AudioManager.Instance.PlayUseGenericItem(playerTransform.position);
        pickup.DidSomething = true;
    }

}
