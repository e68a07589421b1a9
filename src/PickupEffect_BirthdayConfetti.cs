/*
 * Plays the particle system on the scene object named BirthdayConfetti and the cheering sound,
 * then sets the pickup's DidSomething flag.
 */
using UnityEngine;

public class PickupEffect_BirthdayConfetti : PickupEffect
{
	public override void DoUse(Pickup pickup, Transform playerTransform)
	{

        GameObject.Find("BirthdayConfetti").GetComponent<ParticleSystem>().Play();

        AudioManager.Instance.PlaySFX(null, "Item_Cheering");
        pickup.DidSomething = true;
    }
}
