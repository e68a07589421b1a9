/*
 * TextMeshPro caret and masking enums, distance-transform event stages, text element and tween
 * contracts, and a regular and italic font pair.
 */
namespace TMPro
{
	public enum CaretPosition
	{
		None,
		Left,
		Right
	}

	public enum Compute_DistanceTransform_EventTypes
	{
		Processing,
		Completed
	}

	public interface ITextElement
	{
		UnityEngine.Material sharedMaterial { get; }
		void Rebuild(UnityEngine.UI.CanvasUpdate update);
		int GetInstanceID();
	}

	internal interface ITweenValue
	{
		/// <summary>
		/// TweenValue takes a float percentage; ValidTarget reports whether the target is usable.
		/// </summary>
		void TweenValue(float floatPercentage);
		bool ignoreTimeScale { get; }
		float duration { get; }
		bool ValidTarget();
	}

	public enum MaskingOffsetMode
	{
		Percentage,
		Pixel
	}

	public enum MaskingTypes
	{
		MaskOff,
		MaskHard,
		MaskSoft
	}

	[System.Serializable]
	public struct TMP_FontWeights
	{
		public TMP_FontAsset regularTypeface;
		public TMP_FontAsset italicTypeface;
	}
}
