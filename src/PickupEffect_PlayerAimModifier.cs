/*
 * Applies one of two aim effects, chosen by Effect, lasting Duration times the bonus timer
 * multiplier. It then plays the generic item sound and sets DidSomething.
 */
using UnityEngine;

public class PickupEffect_PlayerAimModifier : PickupEffect
{
    [Tooltip("Which aim effect to turn on")]
    public AimEffect Effect;

    // -------------------------------------------
    public enum AimEffect
    {
        EnergyDrink,
        Dart
    }

    [Tooltip("Aim value")]
    public float AimValue;

    [Tooltip("How long does it last for?")]
    public float Duration;

    // --------------------------------------------------------------------------------------------
    public override void DoUse(Pickup pickup, Transform playerTransform)
    {
        switch (Effect)
        {
            case AimEffect.EnergyDrink:
                // EnergyDrink passes AimValue along with the scaled time.
                PlayerControls.Instance.SetEnergyDrinkAim(Duration * BonusState.Instance.m_Data.LongerTimersMultiplier, AimValue);
                break;
            case AimEffect.Dart:
                // Dart passes only the scaled time; AimValue is not read on this path.
                PlayerControls.Instance.SetDart(Duration * BonusState.Instance.m_Data.LongerTimersMultiplier);
                break;
        }

        AudioManager.Instance.PlayUseGenericItem(playerTransform.position);
        pickup.DidSomething = true;
    }

}
