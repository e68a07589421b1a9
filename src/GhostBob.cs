/*
 * Bobs its object between 0 and 10 units up. The random start phase keeps copies out of step.
 */
using UnityEngine;

public class GhostBob : MonoBehaviour
{
	private float bob;

	private void Start()
	{
		bob = Random.Range(0f, Mathf.PI * 2f);
	}

	private void Update()
	{
		bob += Time.deltaTime * 2f;
		base.transform.localPosition = new Vector2(0f, Mathf.Sin(bob) * 5f + 5f);
	}
}
