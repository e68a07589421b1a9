/*
 * On the first hit only, spawns the spill prefab at this transform under a container found by
 * walking up the hierarchy. It can also disable a WobbleContents component on this object. Start
 * resolves the container, and m_hasFired blocks later hits.
 */
using UnityEngine;

public class DamageEffectFoodSplash : DamageEffect
{
	[Tooltip("Object to instantiate in its place")]
	[SerializeField]
	private GameObject foodSpill;

	[Tooltip("Will disable the suck effect")]
	[SerializeField]
	private bool disableWobble = true;

	private bool m_hasFired;
	private Transform parentObject;
	private SpriteRenderer m_spriteRenderer;
	private WobbleContents m_wobbleContents;

	#region Unity Functions
	protected override void Start()
	{
		if(foodSpill == null)
		{
			Debug.LogWarning("Assign prefab 'foodSpill' to " + gameObject.name);
		}

		parentObject = transform.parent;

		// An immediate ExtraSlot parent is skipped.
		if(parentObject.gameObject.name == "ExtraSlot")
		{
			parentObject = transform.parent.parent;
		}

		// This tests the resolved parent's own parent; on a match it climbs four levels from this
		// transform.
		if(parentObject.parent.gameObject.name == "ExtraSlot")
		{
			parentObject = transform.parent.parent.parent.parent;
		}
	}
	#endregion

	#region Public Functions

	public override void TakeDamage()
	{
		if(m_hasFired)
		{
			return;
		}

		GameObject newFoodSpill = Instantiate(foodSpill, transform.position, transform.rotation);
		newFoodSpill.transform.SetParent(parentObject);

		if(disableWobble)
		{
			if(m_wobbleContents == null)
			{
				m_wobbleContents = GetComponent<WobbleContents>();
			}

			if(m_wobbleContents != null)
			{
				m_wobbleContents.enabled = false;
			}
		}

		m_hasFired = true;
	}
	#endregion
}
