/*
 * Applies one of two luck effects, chosen by Effect, lasting Duration times the bonus timer
 * multiplier. It then plays the confusion sound and sets DidSomething.
 */
using UnityEngine;

public class PickupEffect_PlayerLuckModifier : PickupEffect
{
    [Tooltip("Which effect to turn on")]
    public LuckEffect Effect;

    // -------------------------------------------
    public enum LuckEffect
    {
        Shamrock,
		BrokenMirror
    }

    [Tooltip("How long does it last for?")]
    public float Duration;

    // --------------------------------------------------------------------------------------------
    public override void DoUse(Pickup pickup, Transform playerTransform)
    {
		// The duration is scaled once for both cases: for example, Duration 20 with a multiplier
		// of 1.5 gives 30.
		float time = Duration * BonusState.Instance.m_Data.LongerTimersMultiplier;

        switch (Effect)
        {
            case LuckEffect.Shamrock:
		        PlayerControls.Instance.SetShamrock(time);
                break;
            case LuckEffect.BrokenMirror:
                PlayerControls.Instance.SetBrokenMirror(time);
                // BrokenMirror also plays the broken glass sound, so this case plays two sounds.
                AudioManager.Instance.PlayItemBrokenGlass();
                break;
        }

        AudioManager.Instance.PlayItemConfusion(playerTransform.position);
        pickup.DidSomething = true;
    }

}
