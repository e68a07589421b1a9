/*
 * Knocks back enemies within Radius of the player and can destroy enemy projectiles in the same
 * circle. It can also spawn an effect prefab at the player. It then plays a sound and sets
 * DidSomething.
 */
using UnityEngine;

public class PickupEffect_KnockbackFromTransfom : PickupEffect
{
	[Tooltip("An effect to spawn")]
	public GameObject Effect;

	[Tooltip("Radius")]
	public float Radius;

	[Tooltip("Force")]
	public float KnockbackDistance;

	[Tooltip("Amount of damage caused (0 = none)")]
	public float DamageCaused;

	[Tooltip("Damage is percentage rather than literal")]
	public bool DamageIsPercentage;

	[Tooltip("Can instakill?")]
	public bool InstaKill;

	[Tooltip("Destroy Projectiles")]
    public bool DestroyProjectiles;

    [Tooltip("Play SFX?")]
    public string SFX;

	// --------------------------------------------------------------------------------------------
	public override void DoUse(Pickup pickup, Transform playerTransform)
	{
		// The damage amount, percentage mode and instakill setting are passed to the enemy manager
		// unchanged. The DamageCaused tooltip documents 0 as meaning no damage.
		EnemyManager.Instance.KnockbackFromPoint(playerTransform.position, Radius, KnockbackDistance, DamageCaused, DamageIsPercentage, InstaKill);

		if(DestroyProjectiles)
		{
            EnemyProjectileManager.Instance.DestroyProjectilesWithinArea(playerTransform.position, Radius);
		}

        if (Effect)
        {
            GameObject effect = Instantiate(Effect);
            // The spawned effect is parented to this object's parent but placed at the player's
            // position.
            effect.transform.SetParent(transform.parent);
            effect.transform.position = playerTransform.position;
        }

        // A non-empty SFX name is played on this object's transform. An empty name falls back to
        // the generic item sound at the player.
        if (SFX != string.Empty)
        {
            AudioManager.Instance.PlaySFX(transform, SFX);
        }
        else
        {
            AudioManager.Instance.PlayUseGenericItem(playerTransform.position);
        }

        pickup.DidSomething = true;
    }
}
