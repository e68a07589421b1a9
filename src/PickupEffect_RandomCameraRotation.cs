/*
 * Sets the global DoSpiritLevel flag and gives the camera a random angle. It then plays the
 * generic item sound and sets DidSomething.
 */
using UnityEngine;

public class PickupEffect_RandomCameraRotation : PickupEffect
{
    public override void DoUse(Pickup pickup, Transform playerTransform)
    {
        GameGlobals.Instance.DoSpiritLevel = true;

        CameraShake.Instance.DoRandomAngle();

        AudioManager.Instance.PlayUseGenericItem(playerTransform.position);
        pickup.DidSomething = true;
    }
}
