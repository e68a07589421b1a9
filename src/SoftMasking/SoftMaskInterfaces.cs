/*
 * Contracts for soft masking. Material replacers swap a material and carry an order, and a soft
 * mask hands out replacement materials and takes them back.
 */
namespace SoftMasking
{
	public interface IMaterialReplacer
	{
		int order { get; }
		UnityEngine.Material Replace(UnityEngine.Material material);
	}

	public interface ISoftMask
	{
		bool isAlive { get; }
		bool isMaskingEnabled { get; }
		UnityEngine.Material GetReplacement(UnityEngine.Material original);
		void ReleaseReplacement(UnityEngine.Material replacement);
		void UpdateTransformChildren(UnityEngine.Transform transform);
	}
}
