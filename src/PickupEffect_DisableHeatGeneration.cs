/*
 * Freezes the vacuum's heat generation for FreezeTime scaled by the bonus timer multiplier. It
 * then plays the ice pack sound and sets DidSomething.
 */
using UnityEngine;

public class PickupEffect_DisableHeatGeneration : PickupEffect
{
    [Tooltip("How long to freeze heat generation for")]
    public float FreezeTime;

    public override void DoUse(Pickup pickup, Transform playerTransform)
    {
        PlayerControls.Instance.Vacuum.Freeze(FreezeTime * BonusState.Instance.m_Data.LongerTimersMultiplier);
        AudioManager.Instance.PlayUseIcePack();
        pickup.DidSomething = true;
    }
}
