/*
 * Runs the title screen on a timer. Two seconds in, the Spine logo appears and plays its intro
 * animation once before a queued loop. From seven seconds, once a character-select instance
 * exists, the start button bar becomes interactive. Pressing start fades the logo, locks the bar,
 * hands control to character select and stops all further Update work.
 */
using TMPro;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using Manager;

namespace Menus
{
	public class Title : GameSceneBase
	{
		public ControlContextButtonBar		_startButtonBar;
		public SkeletonGraphic				m_skeletonGraphic;

		private bool						m_startedLogo;
		private bool						m_showedButton;
		private float						m_timer;
		private bool						m_isInteractive;

		public Title() : base() { }
		
		public void Start()
		{
			// bgm
			if (AudioManager.Instance)
				AudioManager.Instance.StartPlaying(AudioManager.Playlists.PL_TitleScreen);

			_startButtonBar.SetInteractive(false, true);

			m_startedLogo = false;
			m_skeletonGraphic.enabled = false;
			m_isInteractive = true;
		}

		public void Update()
		{
			// Cleared by OnClickStart, which also freezes the timer and the cheat fullscreen key.
			if (!m_isInteractive) return;

			if (AWUtils.Cheats && Input.GetKeyDown(KeyCode.F))
			{
				Screen.fullScreen = !Screen.fullScreen;
			}

			m_timer += Time.deltaTime;
			if (!m_startedLogo && m_timer > 2f)
			{
				m_startedLogo = true;
				m_skeletonGraphic.enabled = true;
				m_skeletonGraphic.timeScale = 1.0f;
				m_skeletonGraphic.AnimationState.SetAnimation(0, "animation", false);
				m_skeletonGraphic.AnimationState.AddAnimation(0, "Loop", true, 0f);
			}

			// If CharSelect.Instance is still null at seven seconds, this check repeats every
			// frame until it appears.
			if (!m_showedButton && m_timer > 7f && CharSelect.Instance != null)
			{
				_startButtonBar.SetInteractive(true, false);
				m_showedButton = true;
			}
		}

		public void OnClickStart()
		{
			AudioManager.Instance.PlayUISelect();
			m_skeletonGraphic.DOFade(0.0f, 0.5f);
			_startButtonBar.SetInteractive(false, false);
			CharSelect.Instance.Activate();
			m_isInteractive = false;
		}
	}
}
