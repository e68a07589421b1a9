/*
 * Calls GainLife HealthReward times. If at least one call succeeds, it spawns a heart at the
 * player's message position, plays the food sound and sets DidSomething.
 */
using UnityEngine;

public class PickupEffect_Health : PickupEffect
{
	[Tooltip("How much health to give in one chunk")]
	public int HealthReward;

	public override void DoUse(Pickup pickup, Transform playerTransform)
	{
        bool got = false;
		for(int i = 0; i < HealthReward; i++)
		{
			// If every call returns false, or HealthReward is zero or less, DidSomething stays
			// unset and only the "gave NO health" line is logged.
			if (PlayerControls.Instance.GainLife() == true)
			{
                pickup.DidSomething = true;
                got = true;
            }
        }

        if (got == true)
		{
            HeartManager.Instance.SpawnHeart(PlayerControls.Instance.MessagePosition());

        }

        if (got == true)
        {
            AudioManager.Instance.PlayUseFood(playerTransform.position);

            Debug.Log(" Pickup " + pickup.ID + " gave health");
        }
        else
        {
            Debug.Log(" Pickup " + pickup.ID + " gave NO health");
        }
    }
}
