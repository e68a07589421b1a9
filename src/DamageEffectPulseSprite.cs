/*
 * Pulses a sprite's alpha in an endless fade-in and fade-out loop at a random speed per object,
 * starting on a random phase. Each hit cuts the fade duration by 40% and resets the colour.
 * Destruction ends the loop with a one-second fade-out.
 */
using UnityEngine;
using DG.Tweening;

public class DamageEffectPulseSprite : DamageEffect
{
	public SpriteRenderer targetSprite;
	public float pulseSpeedMin = 0.5f;
	public float pulseSpeedMax = 1.5f;
	public Color DamageColour = Color.red;
	private float pulseSpeed;

	protected override void Start()
	{
		pulseSpeed = Random.Range(pulseSpeedMin, pulseSpeedMax);

		if(Random.Range(0, 2) == 0)
		{
			// A zero-duration fade sets alpha to 0, so the fade-in starts from invisible.
			targetSprite.DOFade(0f, 0f);
			FadeIn();
		}
		else
		{
			FadeOut();
		}
	}

	#region Public Functions

	public override void TakeDamage()
	{
		pulseSpeed *= 0.6f;
		// Killing the running tween breaks its OnComplete chain before a new loop starts.
		targetSprite.DOKill();
		targetSprite.color = DamageColour;
		FadeOut();
	}

	public override void Destroyed()
	{
		targetSprite.DOKill();
		targetSprite.DOFade(0f, 1f);
	}

	#endregion

	#region Private Functions

	private void FadeIn()
	{
		targetSprite.DOFade(1f, pulseSpeed).OnComplete(FadeOut);
	}

	private void FadeOut()
	{
		targetSprite.DOFade(0f, pulseSpeed).OnComplete(FadeIn);
	}

	#endregion  
}
