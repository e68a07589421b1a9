/*
 * On the first hit, moves this object three levels up the hierarchy, then shatters it through its
 * Shatter component.
 */
using SpriteShatter;
using UnityEngine;

public class DamageEffectShatter : DamageEffect
{
	private bool _hasFired;

	#region Public Functions
	public override void TakeDamage()
	{
		if(_hasFired)
		{
			return;
		}
		
		_hasFired = true;

		transform.SetParent(transform.parent.parent.parent);
		GetComponent<Shatter>().ShatterNow();
	}
	#endregion
}
