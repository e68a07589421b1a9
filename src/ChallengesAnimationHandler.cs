/*
 * Forwards the animation-finished call to the assigned Challenges component.
 */
using Menus;
using UnityEngine;

public class ChallengesAnimationHandler : MonoBehaviour
{
	public Challenges m_challenges;

	public void AnimationFinished()
	{
		m_challenges.AnimationFinished();
	}
}
