/*
 * Spawns money at the player's message position, plays the invoice sound and sets DidSomething.
 */
using UnityEngine;

public class PickupEffect_MoneyFountain : PickupEffect
{
    [Tooltip("How many notes to fire out")]
    public int MoneyFountainAmount;

    [Tooltip("How much they're worth")]
    public int MoneyFountainValue;

    public override void DoUse(Pickup pickup, Transform playerTransform)
    {
        // Each setting fills two consecutive parameters. For example, value 10 and amount 5 are
        // passed as (10, 10, 5, 5).
        MoneySpawner.Instance.Spawn(PlayerControls.Instance.MessagePosition(), MoneyFountainValue, MoneyFountainValue, MoneyFountainAmount, MoneyFountainAmount);

        AudioManager.Instance.PlayInvoiceMoney();
        pickup.DidSomething = true;
    }
}
