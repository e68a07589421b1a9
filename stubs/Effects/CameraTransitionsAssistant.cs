// Stand-in for the camera transitions asset (CameraTransitions): not the real asset; just what the game code calls.
using UnityEngine;

namespace CameraTransitions
{
	/// <summary>
	/// Starts its transition on the shared CameraTransition, which draws nothing but ends it after
	/// transitionTime seconds of game time.
	/// </summary>
	public class CameraTransitionsAssistant : MonoBehaviour
	{
		public CameraTransitionEffects transitionEffect;
		public float transitionTime = 1f;

		private CameraTransition m_cameraTransition;

		public CameraTransition cameraTransition
		{
			get
			{
				if (!m_cameraTransition)
				{
					m_cameraTransition = FindObjectOfType<CameraTransition>();
				}
				if (!m_cameraTransition)
				{
					m_cameraTransition = new GameObject("CameraTransition").AddComponent<CameraTransition>();
				}
				return m_cameraTransition;
			}
			set { m_cameraTransition = value; }
		}

		public void ExecuteTransition()
		{
			cameraTransition.DoTransition(transitionEffect, transitionTime);
		}
	}
}
