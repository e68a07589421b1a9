// Stand-in for the 2D sprite effects asset (global namespace): not the real asset; just what the game code calls.
using UnityEngine;

/// <summary>
/// Draws nothing; holds how far the sprite has disintegrated (0 whole, 1 gone).
/// </summary>
public class _2dxFX_DesintegrationFX : MonoBehaviour
{
	public float Desintegration;
}
