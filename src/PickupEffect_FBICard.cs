/*
 * Randomly shifts the current floor's FBICardDifficultyModifier by two and logs the new value. It
 * then plays the confusion sound and sets DidSomething.
 */
using UnityEngine;

public class PickupEffect_FBICard : PickupEffect
{
    // --------------------------------------------------------------------------------------------
    public override void DoUse(Pickup pickup, Transform playerTransform)
    {
        // The integer overload of Random.Range excludes its maximum, so it returns 0, 1 or 2. That
        // gives a 1-in-3 chance of lowering the modifier and a 2-in-3 chance of raising it.
        if(Random.Range(0, 3) == 0)
        {
            GameGlobals.Instance.Building.CurrentFloor.FBICardDifficultyModifier -= 2;
        }
        else
        {
            GameGlobals.Instance.Building.CurrentFloor.FBICardDifficultyModifier += 2;
        }

        Debug.Log(" FBI card effect: " + GameGlobals.Instance.Building.CurrentFloor.FBICardDifficultyModifier);

        AudioManager.Instance.PlayItemConfusion(playerTransform.position);

        pickup.DidSomething = true;
    }
}
