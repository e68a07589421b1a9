// Stand-in for the 2D lighting asset (global namespace): not the real asset; just what the game code calls.
using UnityEngine;

/// <summary>
/// Casts no shadow.
/// </summary>
public class SFPolygon : MonoBehaviour
{
}
