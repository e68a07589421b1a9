// Stand-in for the camera transitions asset (CameraTransitions): not the real asset; just what the game code calls.
using UnityEngine;

namespace CameraTransitions
{
	/// <summary>
	/// Runs one transition at a time over game time and raises transitionEndEvent when it ends.
	/// </summary>
	public class CameraTransition : MonoBehaviour
	{
		public delegate void TransitionEndHandler(CameraTransitionEffects transition);

		public event TransitionEndHandler transitionEndEvent;

		private CameraTransitionEffects m_effect;
		private float m_timeLeft;
		private bool m_running;

		public void DoTransition(CameraTransitionEffects transition, float time)
		{
			m_effect = transition;
			m_timeLeft = time;
			m_running = true;
		}

		private void Update()
		{
			if (!m_running)
			{
				return;
			}
			m_timeLeft -= Time.deltaTime;
			if (m_timeLeft <= 0f)
			{
				m_running = false;
				if (transitionEndEvent != null)
				{
					transitionEndEvent(m_effect);
				}
			}
		}
	}
}
