using UnityEngine;

/// <summary>
/// A background layer behind the room: it moves a share of the camera's offset from the room's
/// middle, so it seems further away, and takes a colour from the room's palette.
/// </summary>
public class ParallaxLayer : MonoBehaviour
{
	public enum PaletteColour
	{
		None,
		WindowLight,
		FloorBase,
		WallDecorations,
		WallLight
	}

	[Tooltip("Share of the camera's movement this layer follows (1 = fixed to the camera)")]
	[Range(0f, 1f)]
	public float m_parallaxFactor = 0.5f;

	[Tooltip("Palette colour the layer's sprites take, keeping their own alpha")]
	public PaletteColour m_colour = PaletteColour.WindowLight;

	private void LateUpdate()
	{
		if (!CameraMover.Instance || !ParallaxHolder.Instance)
		{
			return;
		}

		Vector2 offset = ((Vector2)CameraMover.Instance.transform.position - ParallaxHolder.Instance.Mid) * m_parallaxFactor;
		transform.localPosition = new Vector3(offset.x, offset.y, transform.localPosition.z);
	}

	public void UpdateColours(Room room)
	{
		if (m_colour == PaletteColour.None || room.Palette == null)
		{
			return;
		}

		Color colour = room.Palette.WindowLight;
		switch (m_colour)
		{
			case PaletteColour.FloorBase:
				colour = room.Palette.FloorBase;
				break;
			case PaletteColour.WallDecorations:
				colour = room.Palette.WallDecorations;
				break;
			case PaletteColour.WallLight:
				colour = room.Palette.WallLight;
				break;
		}

		SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>(true);
		for (int i = 0; i < sprites.Length; i++)
		{
			sprites[i].color = AWUtils.SetAlpha(colour, sprites[i].color.a);
		}
	}
}
