/*
 * Applies one of five XP effects, chosen by Effect, passing Duration times the bonus timer
 * multiplier and XPMultiplier. It then plays the generic item sound and sets DidSomething.
 */
using UnityEngine;

public class PickupEffect_PlayerXPModifier : PickupEffect
{
    [Tooltip("Which XP effect to turn on")]
    public XPEffect Effect;

    // -------------------------------------------
    public enum XPEffect
    {
        PhoneBook,
        Headstone,
        LightSwitch,
        MagnifyingGlass,
        TeddyBear
    }

    [Tooltip("XP multiplier")]
    public float XPMultiplier;

    [Tooltip("How long does it last for?")]
    public float Duration;

    // --------------------------------------------------------------------------------------------
    public override void DoUse(Pickup pickup, Transform playerTransform)
    {
        // The duration is scaled once for all cases: for example, Duration 30 with a multiplier of
        // 2 gives 60.
        float fTime = Duration * BonusState.Instance.m_Data.LongerTimersMultiplier;

        switch (Effect)
        {
            case XPEffect.PhoneBook:
                PlayerControls.Instance.SetPhoneBook(fTime, XPMultiplier);
	            // PhoneBook reuses the UI handbook-closing sound.
	            AudioManager.Instance.PlayUIHandbookClose();
                break;
            case XPEffect.Headstone:
                PlayerControls.Instance.SetHeadstone(fTime, XPMultiplier);
		        // Headstone adds the confusion sound; LightSwitch, MagnifyingGlass and TeddyBear
		        // add no sound of their own.
		        AudioManager.Instance.PlayItemConfusion(playerTransform.position);
                break;
            case XPEffect.LightSwitch:
                PlayerControls.Instance.SetLightSwitch(fTime, XPMultiplier);
                break;
            case XPEffect.MagnifyingGlass:
                PlayerControls.Instance.SetMagnifyingGlass(fTime, XPMultiplier);
                break;
            case XPEffect.TeddyBear:
                PlayerControls.Instance.SetTeddybear(fTime, XPMultiplier);
                break;
        }

        // This plays for every effect, on top of any effect-specific sound above.
        AudioManager.Instance.PlayUseGenericItem(playerTransform.position);
        pickup.DidSomething = true;
    }

}
