/*
 * Colour set for one palette, edited in the Inspector; Wall holds one colour per side in its
 * tooltip's order.
 */
using UnityEngine;

public class PaletteDef : MonoBehaviour
{
	public Color FloorBase;

	[Space]
	public Color[] Assets;

	[Space]
	public Color[] FloorHighlight;

	[Space]
	[Tooltip("North\nEast\nSouth\nWest")]
	public Color[] Wall;

	[Space]
	public Color WallDecorations;

	[Space]
	public Color Door;

	[Space]
	public Color WindowLight;

	[Space]
	public Color WallLight;

	[Space]
	public int PaletteIndexToCopy;
}
