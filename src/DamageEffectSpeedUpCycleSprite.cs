/*
 * Each hit multiplies a CycleSprites cycle time by speedUpFactor, using this object's component
 * when none is assigned.
 */
using UnityEngine;

public class DamageEffectSpeedUpCycleSprite : DamageEffect
{
	public CycleSprites targetCycleSprite;
	public float speedUpFactor = 0.7f;

	protected override void Start()
	{
		if(targetCycleSprite == null)
		{
			targetCycleSprite = GetComponent<CycleSprites>();
		}
	}

	public override void TakeDamage()
	{
		targetCycleSprite.MultiplyCycleTime(speedUpFactor);
	}
}
