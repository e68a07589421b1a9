using UnityEngine;

/// <summary>
/// Base of the scenery reactions: TakeDamage on each hit (from a DamageTrigger or a
/// BulletCollision), Destroyed when a BulletCollision runs out of health.
/// </summary>
public abstract class DamageEffect : MonoBehaviour
{
	protected virtual void Start()
	{
	}

	public virtual void TakeDamage()
	{
	}

	public virtual void Destroyed()
	{
	}
}
