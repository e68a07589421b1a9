/*
 * Applies one of two enemy speed effects, chosen by Effect. Each lasts Duration times the bonus
 * timer multiplier. The method plays the matching sound and then sets DidSomething.
 */
using UnityEngine;

public class PickupEffect_EnemySpeedModifier : PickupEffect
{
    [Tooltip("Which speed effect to turn on")]
    public SpeedEffect Effect;

    // -------------------------------------------
    public enum SpeedEffect
    {
        CrowsFeet,
        Sofa
    }

    [Tooltip("Speed multiplier")]
    public float SpeedMultiplier;

    [Tooltip("How long does it last for?")]
    public float Duration;

    // --------------------------------------------------------------------------------------------
    public override void DoUse(Pickup pickup, Transform playerTransform)
    {
        switch (Effect)
        {
            case SpeedEffect.CrowsFeet:
                // CrowsFeet passes only the scaled duration to SlowAllEnemies; SpeedMultiplier is
                // not read on this path.
                EnemyManager.Instance.SlowAllEnemies(Duration * BonusState.Instance.m_Data.LongerTimersMultiplier);
                // The crow sound is attached to this effect's own transform rather than to the
                // player's position.
                AudioManager.Instance.PlaySFX(transform, "Item_Crow");
                break;
            case SpeedEffect.Sofa:
                // Sofa passes SpeedMultiplier along with the scaled duration.
                EnemyManager.Instance.SetEnemySpeedBoost(Duration * BonusState.Instance.m_Data.LongerTimersMultiplier, SpeedMultiplier);
                AudioManager.Instance.PlayUseGenericItem(playerTransform.position);
                break;
        }

        pickup.DidSomething = true;
    }

}
