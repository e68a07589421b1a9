/*
 * A base behaviour for one visual element of a cutscene. Start makes sure a CanvasGroup exists,
 * hides it, and caches the optional SkeletonGraphic and Animator. Later calls use a Spine skeleton
 * when one is present and otherwise fall back to the Animator or the group, logging a warning if
 * neither applies. SetCutscene must run before AnimationEvent.
 */
using System.Runtime.CompilerServices;
using DG.Tweening;
using I2.Loc;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class CutsceneElement : MonoBehaviour
{
	public CutsceneElements m_element;

	protected Cutscene m_cutscene;

	protected CanvasGroup m_canvasGroup;

	protected SkeletonGraphic m_skeletonGraphic;

	protected Animator m_animator;

	protected virtual void Start()
	{
		m_canvasGroup = GetComponent<CanvasGroup>();
		// Reuses an existing CanvasGroup or adds one, so Show, Hide and FadeOut always have a
		// group once Start has run.
		if (!m_canvasGroup)
		{
			m_canvasGroup = base.gameObject.AddComponent<CanvasGroup>();
		}
		// The element starts invisible and lets clicks pass through until Show is called.
		m_canvasGroup.alpha = 0f;
		m_canvasGroup.blocksRaycasts = false;
		m_canvasGroup.interactable = false;
		m_canvasGroup.ignoreParentGroups = false;
		m_skeletonGraphic = GetComponentInChildren<SkeletonGraphic>();
		m_animator = GetComponent<Animator>();
	}

	protected virtual void Update()
	{
	}

	public virtual void SetCutscene(Cutscene cutscene)
	{
		m_cutscene = cutscene;
	}

	public virtual void AnimationEvent()
	{
		// Forwards to the cutscene given to SetCutscene, so that call must come first.
		m_cutscene.AnimationEvent();
	}

	public virtual void Show()
	{
		m_canvasGroup.alpha = 1f;
	}

	public virtual void Hide()
	{
		m_canvasGroup.alpha = 0f;
	}

	public virtual void FadeOut(float time)
	{
		// A Spine element fades its own graphic rather than the group, so the group's alpha stays
		// where Show left it.
		if ((bool)m_skeletonGraphic)
		{
			((Graphic)m_skeletonGraphic).DOFade(0f, time);
		}
		else
		{
			m_canvasGroup.DOFade(0f, time);
		}
	}

	public virtual void PlayAnimation(string anim)
	{
		if ((bool)m_animator)
		{
			// Layer -1 picks the first layer that has the state, and time 0 restarts it from the
			// beginning.
			m_animator.Play(anim, -1, 0f);
		}
		else
		{
			Debug.LogWarning("Tring to assign anim " + anim + " to a cutscene object that doesn't have an animator " + ((Object)base.gameObject).name);
		}
	}

	public virtual void PlaySpineAnimation(string anim, bool loop, bool transitionInToLoop, string loopAnimation)
	{
		if ((bool)m_skeletonGraphic)
		{
			Debug.Log((object)("Playing Spine anim " + anim + " on " + ((Object)base.gameObject).name + (loop ? " (looped)" : string.Empty)));
			m_skeletonGraphic.AnimationState.SetAnimation(0, anim, loop);
			if (transitionInToLoop)
			{
				// Queued on track 0 with no delay, so it begins when anim completes.
				m_skeletonGraphic.AnimationState.AddAnimation(0, loopAnimation, true, 0f);
				if (loop)
				{
					Debug.LogWarning((object)"added transitionInToLoop animation to an anim that is looping - this will never play");
				}
			}
		}
		else
		{
			Debug.LogWarning((object)("Tring to assign Spine anim " + anim + " to a cutscene object that doesn't have a skeleton " + ((Object)base.gameObject).name));
		}
	}

	public virtual void TurnAround()
	{
		if ((bool)m_skeletonGraphic)
		{
			// Mirrors horizontally, so a second call restores the original facing.
			m_skeletonGraphic.Skeleton.FlipX = !m_skeletonGraphic.Skeleton.FlipX;
		}
		else
		{
			Debug.LogWarning((object)("Tring to turn around a non-Spine cutscene object " + ((Object)base.gameObject).name));
		}
	}

	public virtual void Speak(string locKey, int positionIndex, CutsceneEmotions emotion, DialogueIntensity intensity, float time, float hangaround, bool closeOnEnd)
	{
		Debug.LogWarning((object)("Tring to make " + ((Object)base.gameObject).name + " say " + locKey));
	}
}
