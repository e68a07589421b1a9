/*
 * Plays the Sprinklers particle system and clears all floor slime through FloorSlimeManager. It
 * then plays the rain sound and sets DidSomething.
 */
using UnityEngine;

public class PickupEffect_ClearSlime : PickupEffect
{
    public override void DoUse(Pickup pickup, Transform playerTransform)
    {
        GameObject.Find("Sprinklers").GetComponent<ParticleSystem>().Play();
        FloorSlimeManager.Instance.ClearAllSlime();

        AudioManager.Instance.PlaySFX(null , "Item_Rain");
        pickup.DidSomething = true;
    }
}
