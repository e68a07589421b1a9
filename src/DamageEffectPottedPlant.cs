/*
 * On the first hit, sets the PottedPlant component on this object on fire if there is one; later
 * hits do nothing.
 */
using UnityEngine;

public class DamageEffectPottedPlant : DamageEffect
{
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

		PottedPlant pottedPlant = GetComponent<PottedPlant> ();

		if(pottedPlant)
		{
			pottedPlant.SetOnFire ();
		}

		_hasFired = true;
	}
	#endregion
}
