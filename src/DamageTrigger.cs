/*
 * Watches 2D trigger overlaps from objects on layers 16 or 21. When the overlapping object carries
 * a PlayerProjectile or Explosion with scenery damage above zero, it fires the assigned
 * DamageEffect and activates DestructionObject. It can also disable this BoxCollider2D.
 */
using UnityEngine;

public class DamageTrigger : MonoBehaviour
{
	public bool TriggerOnce;

	public DamageEffect DamageEffectScript;

	public GameObject DestructionObject;

	public bool removeCollisionOnDeath = true;

	private bool _triggered;

	#region Unity Functions
	private void Start()
	{

	}

	// Update is called once per frame
	private void Update()
	{
	}

	private void OnTriggerEnter2D(Collider2D coll)
	{
		// With TriggerOnce, only the first damaging overlap counts; overlaps that do no scenery
		// damage don't use it up.
		if (TriggerOnce && _triggered)
		{
			return;
		}

		if (coll.gameObject.layer == 16 || coll.gameObject.layer == 21)
		{
			bool damagedSomething = false;

			PlayerProjectile playerProjectile = coll.gameObject.GetComponent<PlayerProjectile>();

			if(playerProjectile && playerProjectile.SceneryDamage > 0)
			{
				damagedSomething = true;
			}

			Explosion enemyProjectile = coll.gameObject.GetComponent<Explosion>();

			if(enemyProjectile && enemyProjectile._damageScenery > 0)
			{
				damagedSomething = true;
			}

			// A single overlap fires once, even when the object carries both components.
			if(damagedSomething)
			{
				this.DamageEffectScript.TakeDamage();

				this.DestructionObject.SetActive(true);

				if(removeCollisionOnDeath)
				{
					GetComponent<BoxCollider2D>().enabled = false;
				}
				
				_triggered = true;
			}
		}
	}
	#endregion
}
