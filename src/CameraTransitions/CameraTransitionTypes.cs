/*
 * Options for camera transitions: one of 22 effects, an in, out or in-out easing mode, and a
 * Manual or OnEnable execution method.
 */
namespace CameraTransitions
{
	public enum CameraTransitionEffects
	{
		CrossZoom,
		Cube,
		Doom,
		FadeToColor,
		FadeToGrayscale,
		Flash,
		Flip,
		Fold,
		Gate,
		Glitch,
		LinearBlur,
		Mosaic,
		PageCurl,
		PageCurlAdvanced,
		Pixelate,
		Radial,
		RandomGrid,
		SmoothCircle,
		SmoothLine,
		Swap,
		Valentine,
		WarpWave
	}

	public enum EaseMode
	{
		In,
		Out,
		InOut
	}

	public enum ExecutionMethod
	{
		Manual,
		OnEnable
	}
}
