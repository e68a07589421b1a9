/*
 * Base effect whose DoUse does nothing; Pickup.DoUse calls every attached one.
 */
using UnityEngine;

public class PickupEffect : MonoBehaviour
{
	public virtual void DoUse(Pickup pickup, Transform playerTransform)
	{

	}
}
