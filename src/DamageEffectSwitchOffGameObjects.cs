/*
 * Each hit destroys every GameObject in Turnoff rather than deactivating it.
 */
using UnityEngine;

public class DamageEffectSwitchOffGameObjects : DamageEffect
{
	[Tooltip("Objects to turn off")]
	public GameObject[] Turnoff;

	#region Public Functions

	public override void TakeDamage ()
	{
		if(Turnoff.Length > 0)
		{
			for(int i = 0; i < Turnoff.Length; i++)
			{
				Destroy(Turnoff[i]);
			}
		}
	}
	#endregion
}
