// Stand-in for the text warp asset (global namespace): not the real asset; just what the game code calls.
using UnityEngine;

/// <summary>
/// Warps nothing; callers only turn it on and off.
/// </summary>
public class WarpText : MonoBehaviour
{
}
