// Stand-in for the sprite shatter asset (SpriteShatter): not the real asset; just what the game code calls.
using UnityEngine;

namespace SpriteShatter
{
	/// <summary>
	/// Makes no pieces: shattering hides the whole sprite, which the pieces would replace.
	/// </summary>
	public class Shatter : MonoBehaviour
	{
		public void ShatterNow()
		{
			SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
			if (spriteRenderer)
			{
				spriteRenderer.enabled = false;
			}
		}
	}
}
