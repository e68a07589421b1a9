/*
 * Selects one of six simulated video signal types, from RF to VGAFast.
 */
namespace JetFistGames.RetroTVFX
{
	public enum VideoType
	{
		RF,
		Composite,
		SVideo,
		Component,
		VGA,
		VGAFast
	}
}
