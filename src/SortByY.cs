using UnityEngine;

/// <summary>
/// Sets depth from height on screen, so things lower down are drawn in front.
/// </summary>
public class SortByY : MonoBehaviour
{
	[Tooltip("Added to y first, e.g. to sort by the feet rather than the pivot")]
	public float m_offset;

	private const float DEPTH_PER_UNIT = 0.001f;

	private void LateUpdate()
	{
		Vector3 position = transform.position;
		position.z = (position.y + m_offset) * DEPTH_PER_UNIT;
		transform.position = position;
	}
}
