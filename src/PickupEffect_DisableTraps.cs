/*
 * Clears traps, plays the skeleton key sound and sets DidSomething. When m_all is true it clears
 * every trap on the current floor; otherwise it clears only the current room's trap.
 */
using UnityEngine;

public class PickupEffect_DisableTraps : PickupEffect
{
	public bool m_all = true;

    public override void DoUse(Pickup pickup, Transform playerTransform)
    {
        if (m_all)
        {
            GameGlobals.Instance.Building.CurrentFloor.ClearTraps();
        }
        else
        {
            GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.ClearTrap();
        }

        AudioManager.Instance.PlayUseSkeletonKey(playerTransform.position);

        pickup.DidSomething = true;
    }
}
