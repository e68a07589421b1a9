using UnityEngine;

/// <summary>
/// One-shot spawner that launches a Throwable from its own position at a random angle in the
/// Min..Max range, then removes itself.
/// </summary>
public class SpawnThrowable : MonoBehaviour
{
	////////////////////////////////////////
	// Inspector vars
	////////////////////////////////////////

	[Tooltip("Prefab of the object to throw")]
	public GameObject ThrowablePrefab;

	[Tooltip("0 = east, -90 = north, 90 = south, 180 = west")]
	public float MinLaunchAngle;															// for random angle, just put both values the same

	public float MaxLaunchAngle;

	////////////////////////////////////////
	// Setup
	////////////////////////////////////////

	private void Start()
	{
		GameObject go = Instantiate(ThrowablePrefab);										// spawn the throwable prefab
		// Sharing our parent keeps the throwable in the same hierarchy, so it remains after this
		// spawner is destroyed.
		go.transform.SetParent(transform.parent);											// attach throwable to the same parent as us

		Throwable script = go.GetComponent<Throwable>();									// get the throwables code
		// Setup must run here, before the throwable's first Update, because the prefab stays in
		// TS_none and does nothing until Setup is called.
		script.Setup(transform.position, UnityEngine.Random.Range(MinLaunchAngle, MaxLaunchAngle));

		Destroy(gameObject);																// destroy us
	}
}
