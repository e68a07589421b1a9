/*
 * At Start, finds a sprite under BuildingRoot whose sorting layer is named after the chosen enum
 * value, and the last such sprite found wins. Its RGB is copied onto the lights and child sprites
 * under this object, each keeping its own alpha.
 */
using UnityEngine;

public class MatchColorToPalette : MonoBehaviour 
{
	public enum ColorChoice
	{
		RoomGradient,
		RoomFloor, 
		RoomWalls,
		RoomWallDetails,
	};

	[Header("Matches all children Sprites and Lights to the selected palette color")]

	[Tooltip("Choose what to match the color to")]
	[SerializeField]
	private ColorChoice m_colorChoice;

	#region Unity Functions

	private void Start()
	{
		SpriteRenderer[] spriteRenderers;
		// GetComponentsInChildren includes this object's own components and lists them first.
		SpriteRenderer[] spriteRenderersArray = gameObject.GetComponentsInChildren<SpriteRenderer>();
		Light[] lightsArray = gameObject.GetComponentsInChildren<Light>();
		// Falls back to the first child light's colour (white if there is no light) when no sprite
		// in the building is on the chosen layer.
		Color tempColor = lightsArray.Length > 0 ? lightsArray[0].color : Color.white;
		float newR = tempColor.r;
		float newG = tempColor.g;
		float newB = tempColor.b;

		// Used to leave this object's own sprite untouched, since it comes first in the list when
		// present.
		bool skipFirst = true;

		// GameObject.Find only returns active objects with that exact name.
		spriteRenderers = GameObject.Find("BuildingRoot").GetComponentsInChildren<SpriteRenderer>();

		foreach(SpriteRenderer spriteRenderer in spriteRenderers)
		{
			// Layer names must match the enum names exactly, for example RoomFloor.
			if(spriteRenderer.sortingLayerName == m_colorChoice.ToString())
			{
				newR = spriteRenderer.color.r;
				newG = spriteRenderer.color.g;
				newB = spriteRenderer.color.b;
			}
		}
		
		foreach(Light light in lightsArray)
		{
			light.color = new Color(newR, newG, newB, light.color.a);
		}

		SpriteRenderer parentRenderer = gameObject.GetComponent<SpriteRenderer>();

		foreach(SpriteRenderer spriteRenderer in spriteRenderersArray)
		{
			if(parentRenderer != null && skipFirst)
			{
				skipFirst = false;
			}
			else
			{
				spriteRenderer.color = new Color(newR, newG, newB, spriteRenderer.color.a);
			}
		}
	}
	#endregion
}
