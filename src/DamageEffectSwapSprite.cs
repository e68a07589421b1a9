/*
 * On the first hit, replaces the target renderer's sprite with ResultSprite; later hits are
 * ignored.
 */
using UnityEngine;

public class DamageEffectSwapSprite : DamageEffect
{
	public SpriteRenderer TargetSpriteRenderer;

	public Sprite ResultSprite;

	private bool _hasFired;

	#region Unity Functions
	protected override void Start()
	{
	}
	#endregion

	#region Public Functions

	public override void TakeDamage()
	{
		if(_hasFired)
		{
			return;
		}

		TargetSpriteRenderer.sprite = ResultSprite;

		_hasFired = true;
	}
	#endregion
}
