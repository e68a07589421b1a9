// Stand-in for the cartoon explosion asset (RavingBots.CartoonExplosion): not the real asset; just what the game code calls.
using UnityEngine;

namespace RavingBots.CartoonExplosion
{
	/// <summary>
	/// Draws nothing; holds its play settings.
	/// </summary>
	public class CartoonExplosionFX : MonoBehaviour
	{
		public bool Loop;
		public bool PlayOnStart;

		public void Play()
		{
		}
	}
}
