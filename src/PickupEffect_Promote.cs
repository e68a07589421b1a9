/*
 * Adds exactly the XP still needed to reach the next target, shown in magenta. For example,
 * current XP 70 with a target of 100 adds 30.
 */
using UnityEngine;

public class PickupEffect_Promote : PickupEffect
{
    public override void DoUse(Pickup pickup, Transform playerTransform)
    {
        GameGlobals.Instance.AddXP(SaveManager.Save.SharedState.NextXPTarget - SaveManager.Save.SharedState.CurrentXP, Color.magenta);

        AudioManager.Instance.PlayUseGenericItem(playerTransform.position);
        pickup.DidSomething = true;
    }
}
