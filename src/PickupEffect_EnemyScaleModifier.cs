using UnityEngine;

/// <summary>
/// Changes the scale of all enemies toward EndScale over a duration scaled by the bonus timer
/// multiplier.
/// </summary>
public class PickupEffect_EnemyScaleModifier : PickupEffect
{
    [Tooltip("How long does it last for?")]
    public float Duration;

    [Tooltip("What's the final scale?")]
    public float EndScale;

    public override void DoUse(Pickup pickup, Transform playerTransform)
    {
        EnemyManager.Instance.SetScale(EndScale, Duration * BonusState.Instance.m_Data.LongerTimersMultiplier);

        AudioManager.Instance.PlayUseGenericItem(playerTransform.position);
        pickup.DidSomething = true;
    }
}
