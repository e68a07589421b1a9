// Stand-in for the 2D navigation plug-in (global namespace): not the real plug-in; just what the game code calls.
using UnityEngine;

/// <summary>
/// Carves nothing: there is no baked mesh to carve.
/// </summary>
public class NavMeshObstacle2D : MonoBehaviour
{
}
