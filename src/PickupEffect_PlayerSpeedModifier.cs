/*
 * Applies one of ten player speed effects, chosen by Effect. Each receives Duration times the
 * bonus timer multiplier together with SpeedMultiplier. Some cases play their own sound first, and
 * the generic item sound always follows before DidSomething is set.
 */
using UnityEngine;

public class PickupEffect_PlayerSpeedModifier : PickupEffect
{
    [Tooltip("Which speed effect to turn on")]
    public SpeedEffect Effect;

    // -------------------------------------------
    public enum SpeedEffect
    {
        Coffee,
        EnergyDrink,
        FloppyDisk,
        Honey,
        IrnBru,
        Soda,
        Sofa,
        BrokenClock,
        SweatBand,
        Trainers
    }

	[Tooltip("Speed multiplier")]
    public float SpeedMultiplier;

	[Tooltip("How long does it last for?")]
    public float Duration;

    // --------------------------------------------------------------------------------------------
    public override void DoUse(Pickup pickup, Transform playerTransform)
    {
		// The duration is scaled once for every case: for example, Duration 8 with a multiplier of
		// 1.25 gives 10.
		float fTime = Duration * BonusState.Instance.m_Data.LongerTimersMultiplier;

        switch (Effect)
        {
            case SpeedEffect.Coffee:
                PlayerControls.Instance.SetCoffee(fTime, SpeedMultiplier);
	            AudioManager.Instance.PlayUseDrink(playerTransform.position);
                break;
            case SpeedEffect.EnergyDrink:
                PlayerControls.Instance.SetEnergyDrink(fTime, SpeedMultiplier);
	            AudioManager.Instance.PlayUseDrink(playerTransform.position);
                break;
            // FloppyDisk, Sofa, SweatBand and Trainers add no sound of their own, so only the
            // generic item sound plays for them.
            case SpeedEffect.FloppyDisk:
                PlayerControls.Instance.SetFloppyDisk(fTime, SpeedMultiplier);
                break;
            case SpeedEffect.Honey:
                PlayerControls.Instance.SetHoney(fTime, SpeedMultiplier);
	            AudioManager.Instance.PlayUseFood(playerTransform.position);
                break;
            case SpeedEffect.IrnBru:
                PlayerControls.Instance.SetIrnBru(fTime, SpeedMultiplier);
		        // IrnBru's sound plays on this effect's transform rather than at the player's
		        // position.
		        AudioManager.Instance.PlaySFX(transform, "Item_Bru");
                break;
            case SpeedEffect.Soda:
                PlayerControls.Instance.SetSoda(fTime, SpeedMultiplier);
	            AudioManager.Instance.PlayUseDrink(playerTransform.position);
                break;
            case SpeedEffect.Sofa:
                PlayerControls.Instance.SetSofa(fTime, SpeedMultiplier);
                break;
            case SpeedEffect.BrokenClock:
                // The multiplier's sign is flipped on a coin toss. When Random.value is above 0.5
                // the effect gets -SpeedMultiplier, for example -1.5 instead of 1.5.
                PlayerControls.Instance.SetBrokenClock(fTime, Random.value > 0.5f ? -SpeedMultiplier : SpeedMultiplier);
                AudioManager.Instance.PlayItemClock();
                break;
            case SpeedEffect.SweatBand:
                PlayerControls.Instance.SetSweatBand(fTime, SpeedMultiplier);
                break;
	        case SpeedEffect.Trainers:
		        PlayerControls.Instance.SetTrainers(fTime, SpeedMultiplier);
		        break;
        }

        // This runs after every case, so Coffee, EnergyDrink, Honey, IrnBru, Soda and BrokenClock
        // each play two sounds.
        AudioManager.Instance.PlayUseGenericItem(playerTransform.position);
        pickup.DidSomething = true;
    }

}
