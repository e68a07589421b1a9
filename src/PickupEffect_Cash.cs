/*
 * Awards CashReward money. It shows a green floating score at the player, labelled with the
 * localized TextKey text, adds the same amount to cash in hand and plays the invoice sound.
 */
using UnityEngine;
using I2.Loc;

public class PickupEffect_Cash : PickupEffect
{
	[Tooltip("How much money to give")]
    public int CashReward;

	[Tooltip("Text key to use")]
	public string TextKey = "INVOICE_CASH";

    public override void DoUse(Pickup pickup, Transform playerTransform)
    {
	    // While the pickup-value boost is active, the reward is multiplied by 1.5 and truncated,
	    // so 25 becomes 37.
	    int cash = (PickupManager.Instance.BoostPickupValue) ? (int)((float)CashReward * 1.5f) : CashReward;
	    GameGlobals.Instance.AddScoreWithFloat(playerTransform.position, cash, LocalizationManager.GetTranslation(TextKey), Color.green);
        GameGlobals.Instance.CashInHand += cash;

        AudioManager.Instance.PlayInvoiceMoney();
        pickup.DidSomething = true;
    }
}
