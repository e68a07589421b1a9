/*
 * Registers the named special stat. When the value returned by that call equals Value, it throws a
 * PickupToSpawn pickup from this effect's position, using the player's aim angle minus 90 degrees.
 * The sound and DidSomething follow in every case.
 */
using UnityEngine;

public class PickupEffect_IncrementStat : PickupEffect
{
    [Tooltip("Special stat to increment")]
    public string StatName;

    public int Value;
	public PickupID PickupToSpawn;

    public override void DoUse(Pickup pickup, Transform playerTransform)
    {
        if(StatManager.Instance.RegisterSpecialStat(StatName) == Value)
		{
			PickupManager.Instance.SpawnThrownPickup(PickupToSpawn, transform.position, PlayerControls.Instance.AimAngle - 90f, true);
		}

		AudioManager.Instance.PlayItemConfusion(playerTransform.position);
        pickup.DidSomething = true;
	}
}
