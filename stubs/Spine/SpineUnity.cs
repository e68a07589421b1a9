// Stand-in for the Spine runtime for Unity (Spine.Unity): not the real plug-in; just what the game code calls.
using UnityEngine;

namespace Spine.Unity
{
	/// <summary>
	/// The skeleton data (art) is an asset and doesn't ship, so skeletons built from it are blank.
	/// </summary>
	public class SkeletonDataAsset : ScriptableObject
	{
	}

	public class MeshGenerator
	{
	}

	public class SkeletonRenderer : MonoBehaviour
	{
		public SkeletonDataAsset skeletonDataAsset;
		public string initialSkinName;

		Skeleton m_skeleton;

		public SkeletonDataAsset SkeletonDataAsset
		{
			get { return skeletonDataAsset; }
		}

		public Skeleton skeleton
		{
			get
			{
				Initialize(false);
				return m_skeleton;
			}
		}

		/// <summary>
		/// Builds the skeleton from skeletonDataAsset and initialSkinName; overwrite rebuilds it.
		/// </summary>
		public virtual void Initialize(bool overwrite)
		{
			if (m_skeleton != null && !overwrite)
			{
				return;
			}
			m_skeleton = new Skeleton();
			if (!string.IsNullOrEmpty(initialSkinName))
			{
				m_skeleton.SetSkin(initialSkinName);
			}
		}
	}

	public class SkeletonAnimation : SkeletonRenderer
	{
		public float timeScale = 1f;

		AnimationState m_state;

		public AnimationState state
		{
			get
			{
				Initialize(false);
				return m_state;
			}
		}

		public AnimationState AnimationState
		{
			get { return state; }
		}

		public override void Initialize(bool overwrite)
		{
			if (m_state != null && !overwrite)
			{
				return;
			}
			base.Initialize(overwrite);
			m_state = new AnimationState();
		}

		void Update()
		{
			state.Update(Time.deltaTime * timeScale);
		}
	}

	public class SkeletonGraphic : UnityEngine.UI.MaskableGraphic
	{
		public SkeletonDataAsset skeletonDataAsset;
		public string initialSkinName;
		public string startingAnimation;
		public float timeScale = 1f;
		public bool freeze;

		Skeleton m_skeleton;
		AnimationState m_state;

		public SkeletonDataAsset SkeletonDataAsset
		{
			get { return skeletonDataAsset; }
		}

		public Skeleton Skeleton
		{
			get
			{
				Initialize(false);
				return m_skeleton;
			}
		}

		public AnimationState AnimationState
		{
			get
			{
				Initialize(false);
				return m_state;
			}
		}

		/// <summary>
		/// Builds the skeleton and a fresh state from skeletonDataAsset and initialSkinName;
		/// overwrite rebuilds them.
		/// </summary>
		public void Initialize(bool overwrite)
		{
			if (m_state != null && !overwrite)
			{
				return;
			}
			m_skeleton = new Skeleton();
			if (!string.IsNullOrEmpty(initialSkinName))
			{
				m_skeleton.SetSkin(initialSkinName);
			}
			m_state = new AnimationState();
		}

		void Update()
		{
			if (freeze)
			{
				return;
			}
			AnimationState.Update(Time.deltaTime * timeScale);
		}
	}
}
