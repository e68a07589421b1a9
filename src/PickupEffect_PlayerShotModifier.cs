/*
 * Turns on any combination of electric, fire and BeetleJuice shot effects for the player's
 * projectiles. Each gets Duration times the bonus timer multiplier and DamageMultiplier. The
 * method then plays the generic item sound and sets DidSomething.
 */
using UnityEngine;

public class PickupEffect_PlayerShotModifier : PickupEffect
{
    [Tooltip("Turn on bonus electric effect")]
    public bool Electric;

	[Tooltip("Turn on bonus fire effect")]
	public bool Fire;

	[Tooltip("Turn on bonus BeetleJuice effect")]
	public bool BeetleJuice;

    [Tooltip("Damage multiplier")]
    public float DamageMultiplier;

    [Tooltip("How long does it last for?")]
    public float Duration;

    // --------------------------------------------------------------------------------------------
    public override void DoUse(Pickup pickup, Transform playerTransform)
    {
        // The three flags are checked independently, so one pickup can enable several effects, and
        // each adds its own sound.
        if(Electric == true)
        {
            PlayerProjectileManager.Instance.SetElectric(Duration * BonusState.Instance.m_Data.LongerTimersMultiplier, DamageMultiplier);
            AudioManager.Instance.PlaySFX(transform, "EnemyAttack_Electric");
        }

        if (Fire == true)
        {
            PlayerProjectileManager.Instance.SetFire(Duration * BonusState.Instance.m_Data.LongerTimersMultiplier, DamageMultiplier);
            AudioManager.Instance.PlaySFX(transform, "Item_LightFire");
        }

        if (BeetleJuice == true)
        {
            PlayerProjectileManager.Instance.SetBeetleJuice(Duration * BonusState.Instance.m_Data.LongerTimersMultiplier, DamageMultiplier);
            AudioManager.Instance.PlayUseDrink(playerTransform.position);
        }


		// This sound plays, and DidSomething is set, even when no flag is enabled.
		AudioManager.Instance.PlayUseGenericItem(playerTransform.position);
        pickup.DidSomething = true;
	}
}
