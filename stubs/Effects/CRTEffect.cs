// Stand-in for the retro TV effect asset (JetFistGames.RetroTVFX): not the real asset; just what the game code calls.
using UnityEngine;

namespace JetFistGames.RetroTVFX
{
	/// <summary>
	/// Filters no image; callers only turn it on and off.
	/// </summary>
	public class CRTEffect : MonoBehaviour
	{
	}
}
