// Stand-in for the standard image effects (UnityStandardAssets.ImageEffects): not the real assets; just what the game code calls.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	/// <summary>
	/// Filters no image; holds its vignette intensity.
	/// </summary>
	public class VignetteAndChromaticAberration : MonoBehaviour
	{
		public float intensity;
	}
}
