/*
 * Spine-Unity contracts for components that expose an animation state, a skeleton, its data asset
 * or a renderer. It also has the mesh buffers passed to generator callbacks and the delegates for
 * bone updates and Spine events.
 */
namespace Spine.Unity
{
	public interface IAnimationStateComponent
	{
		AnimationState AnimationState { get; }
	}

	public interface IHasSkeletonComponent
	{
		ISkeletonComponent SkeletonComponent { get; }
	}

	public interface IHasSkeletonDataAsset
	{
		SkeletonDataAsset SkeletonDataAsset { get; }
	}

	public interface IHasSkeletonRenderer
	{
		SkeletonRenderer SkeletonRenderer { get; }
	}

	public interface ISkeletonAnimation
	{
		/// <summary>
		/// Each of the three events uses UpdateBonesDelegate, whose handlers receive an
		/// ISkeletonAnimation.
		/// </summary>
		event UpdateBonesDelegate UpdateLocal;
		event UpdateBonesDelegate UpdateWorld;
		event UpdateBonesDelegate UpdateComplete;
		Skeleton Skeleton { get; }
	}

	public interface ISkeletonComponent
	{
		SkeletonDataAsset SkeletonDataAsset { get; }
		Skeleton Skeleton { get; }
	}

	public struct MeshGeneratorBuffers
	{
		/// <summary>
		/// vertexCount is kept separate from the array lengths.
		/// </summary>
		public int vertexCount;
		public UnityEngine.Vector3[] vertexBuffer;
		public UnityEngine.Vector2[] uvBuffer;
		public UnityEngine.Color32[] colorBuffer;
		public MeshGenerator meshGenerator;
	}

	public delegate void MeshGeneratorDelegate(MeshGeneratorBuffers buffers);
	public delegate void UpdateBonesDelegate(ISkeletonAnimation animated);
}

namespace Spine.Unity.Playables
{
	public delegate void SpineEventDelegate(Spine.Event e);
}
