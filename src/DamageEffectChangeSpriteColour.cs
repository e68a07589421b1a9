/*
 * Tints a sprite with DamageColour on each hit; when destroyed, it kills the sprite's running
 * tweens and fades it out over one second.
 */
using UnityEngine;
using DG.Tweening;

public class DamageEffectChangeSpriteColour : DamageEffect
{
	public SpriteRenderer targetSprite;
	public Color DamageColour = Color.red;

	protected override void Start()
	{
	}

	#region Public Functions

	public override void TakeDamage()
	{
		targetSprite.color = DamageColour;
	}

	public override void Destroyed()
	{
		targetSprite.DOKill();
		targetSprite.DOFade(0f, 1f);
	}

	#endregion
}
