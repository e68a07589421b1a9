/*
 * Starts a pickup-value boost through PickupManager, plays the generic item sound and sets
 * DidSomething. The boost length is Duration scaled by the bonus-state timer multiplier: for
 * example, Duration 10 with a multiplier of 1.5 gives 15.
 */
using UnityEngine;

public class PickupEffect_BoostPickupValue : PickupEffect
{
    [Tooltip("Duration")]
    public float Duration;

    public override void DoUse(Pickup pickup, Transform playerTransform)
    {
        PickupManager.Instance.SetPickupBoost(Duration * BonusState.Instance.m_Data.LongerTimersMultiplier);

        AudioManager.Instance.PlayUseGenericItem(playerTransform.position);
        pickup.DidSomething = true;
    }
}
