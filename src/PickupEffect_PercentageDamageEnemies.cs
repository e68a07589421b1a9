/*
 * Deals fractional damage to enemies through the enemy manager. It makes the player show a
 * harsh-language speech bubble, plays a laugh track and sets DidSomething.
 */
using UnityEngine;

public class PickupEffect_PercentageDamageEnemies : PickupEffect
{
    [Tooltip("%age amount to damage")]
    [Range(0f, 1f)]
    public float Damage;

    [Tooltip("%age amount to not go below")]
    [Range(0f, 1f)]
    public float LowerCap;

	public bool InstaKill = true;

    public override void DoUse(Pickup pickup, Transform playerTransform)
    {
		EnemyManager.Instance.DoPercentageDamage(Damage, LowerCap, InstaKill);

		PlayerControls.Instance.MakeSpeechBubble(SpeechBubble.SpeechType.ST_PlayerHarshLanguage);
        AudioManager.Instance.PlaySFX(null, "LaughTrack");
        pickup.DidSomething = true;
    }
}
