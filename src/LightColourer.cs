/*
 * Applies one colour to all listed lights and sprites; sprites with alpha at or below 0.9 keep
 * their own alpha.
 */
using UnityEngine;

public class LightColourer : MonoBehaviour 
{	
	public SpriteRenderer[] spriteRenderers;
	public Light[] lights;

	public void SetColour(Color palette)
	{
		foreach(SpriteRenderer spriteRenderer in spriteRenderers)
		{
			if(spriteRenderer.color.a > 0.9f)
			{
				spriteRenderer.color = palette;
			}
			else
			{
				spriteRenderer.color = new Color(palette.r, palette.g, palette.b, spriteRenderer.color.a);
			}
		}
		
		foreach(Light light in lights)
		{
			light.color = palette;
		}
	}
}
