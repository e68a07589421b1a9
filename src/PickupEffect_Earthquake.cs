/*
 * Shakes the camera and deals 10 damage to every BulletCollision found under the current floor's
 * transform. It then plays the earthquake sound and sets DidSomething.
 */
using UnityEngine;

public class PickupEffect_Earthquake : PickupEffect
{
    // --------------------------------------------------------------------------------------------
    public override void DoUse(Pickup pickup, Transform playerTransform)
    {
        DoQuake();

        AudioManager.Instance.PlayItemEarthquake();
        pickup.DidSomething = true;
    }

    // --------------------------------------------------------------------------------------------
    private void DoQuake()
    {
        CameraShake.Instance.TriggerShake(20f, -1);
        // GetComponentsInChildren is called without includeInactive, so it returns only components
        // on active objects.
        BulletCollision[] allBullets = GameGlobals.Instance.Building.CurrentFloor.transform.GetComponentsInChildren<BulletCollision>();
        foreach (BulletCollision bullet in allBullets)
        {
            // Each hit is aimed along the unit vector from the player to the target, which points
            // away from the player.
            Vector2 dir = (bullet.transform.position - PlayerControls.Instance.transform.position).normalized;
            bullet.Damage(10, bullet.transform.position, dir, false, false, -1);
        }
    }
}
