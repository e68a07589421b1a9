using UnityEngine;

[System.Serializable]
public enum GalleryArtist
{
	Joe,
	Searra,
	Ewan,
	Steve
}

[System.Serializable]
public struct GalleryItem
{
	public Sprite image;
	public bool landscape;
	public GalleryArtist artist;

	public int cost; // The cost of this image in Director Points. NOT REWARD (although similar in most cases)

	/// <summary>
	/// Each lock flag pairs with the unlock value after it.
	/// </summary>
	public bool lockOnEnvironment;
	public JobEnvironment unlockEnvironment;
	public bool lockOnMonthsPassed;
	public int unlockMonthsPassed;
}
