// Stand-in for the 2D lighting asset (global namespace): not the real asset; just what the game code calls.
using UnityEngine;

/// <summary>
/// Lights nothing; holds its intensity.
/// </summary>
public class SFLight : MonoBehaviour
{
	public float intensity = 1f;
}
