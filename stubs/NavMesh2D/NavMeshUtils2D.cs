// Stand-in for the 2D navigation plug-in (global namespace): not the real plug-in; just what the game code calls.
using UnityEngine;

public static class NavMeshUtils2D
{
	/// <summary>
	/// With no baked mesh every point is walkable, so the closest one is the point itself.
	/// </summary>
	public static bool ClosestPositionOnNavMesh(Vector2 position, float maxDistance, out Vector2 result)
	{
		result = position;
		return true;
	}
}
