using UnityEngine;

public static class AWDebug
{
	private const float CROSS_SIZE = 0.25f;

	/// <summary>
	/// Marks a point with an X of debug lines that lasts duration seconds.
	/// </summary>
	public static void DrawDebugCross(Vector2 position, Color colour, float duration = 0f)
	{
		Debug.DrawLine(position + new Vector2(-CROSS_SIZE, -CROSS_SIZE), position + new Vector2(CROSS_SIZE, CROSS_SIZE), colour, duration);
		Debug.DrawLine(position + new Vector2(-CROSS_SIZE, CROSS_SIZE), position + new Vector2(CROSS_SIZE, -CROSS_SIZE), colour, duration);
	}
}
