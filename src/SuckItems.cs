/*
 * Each physics step, pulls DebrisBounce objects inside this trigger toward suckPosition, and can
 * destroy them when they arrive.
 */
using UnityEngine;

public class SuckItems : MonoBehaviour
{
	[Tooltip("Position to be sucked to")]
	[SerializeField]
	private Transform suckPosition;

	[Header("Will suck default items")]
	[SerializeField]
	private float suckSpeed = 500f;

	[Tooltip("Will destroy once sucked")]
	[SerializeField]
	private bool destroyOnSuckUp = true;

	private void OnTriggerStay2D(Collider2D coll)
	{
		if (coll.gameObject.GetComponent<DebrisBounce>())
		{
			// At the default speed of 500, this moves debris 10 units per 0.02 s physics step.
			coll.transform.position = Vector2.MoveTowards(coll.transform.position, suckPosition.position, suckSpeed * Time.deltaTime); // Move towards
			// Arrival means within 2 units on both axes, which is a square rather than a circle.
			// With destroyOnSuckUp off, the debris is held at that point.
			if(AtPosition(coll.transform.position, suckPosition.position)) // If near
			{
				if (destroyOnSuckUp) // Destory if need be
					Destroy(coll.gameObject);
			}
		}
	}

	private bool AtPosition(Vector2 coll, Vector2 Position)
	{
		if(Position.x > coll.x -2 && Position.x < coll.x + 2 && Position.y > coll.y - 2 && Position.y < coll.y + 2)
		{
			return true;
		}
		return false;
	}
}
