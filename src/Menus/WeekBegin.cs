/*
 * Plays the month-opening intro video, then hands over to a cutscene before moving on to job
 * selection. Start records the month start, begins the week, requests a save and prepares a
 * URL-based video player that renders into a texture without audio. Update runs a small state
 * machine: once preparation finishes, it starts the intro music, video and subtitles. When the
 * video reaches a set frame, or the player skips, TriggerCutscene pauses it and picks a cutscene
 * whose completion callback is OnClickStart.
 */
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using Rewired;
using UnityEngine.Video;
using Manager;

namespace Menus
{
	public class WeekBegin : GameSceneBase
	{
		private enum IntroState
		{
			Preparing,
			PlayingIntro,
			PlayingCutscene
		}

		public GameObject				_defaultButton;
		public string					m_videoName;
		public RenderTexture			m_videoRenderTexture;
		public Renderer					m_quadRenderer;
		public GameObject				m_uiVideoRenderer;
		public CutsceneSkipButton		m_skipButton;
		public SubtitlePlayer			m_subtitles;
		
		private VideoPlayer				m_videoPlayer;

		[Header("Debug")]
		[SerializeField]
		private IntroState m_state;
		[SerializeField]
		private long					m_cutscenePoint = 2100;
		
		private void Start()
		{
			StatManager.Instance.RegisterMonthStarted();

			SharedState.StartWeek();

			SaveManager.RequestSave(true);

			// Go to the standard bg from monday
			CutsceneManager.Instance.SetOfficeBackgroundState(OfficeBackgroundStates.Standard);

			m_skipButton.SetInteractive(false);

			// Create a video player to play the intro
			string path = Path.Combine(Application.streamingAssetsPath, m_videoName);

			// UI camera version
			m_uiVideoRenderer.SetActive(true);
			m_quadRenderer.gameObject.SetActive(false);

			GameObject videoPlayerGO = new GameObject("VideoPlayer");
			// The player lives on its own new GameObject, which DisableMovieRenderer later
			// deactivates.
			m_videoPlayer = videoPlayerGO.AddComponent<VideoPlayer>();
			m_videoPlayer.transform.position = new Vector3(0f, 0f, 1f);
			m_videoPlayer.source = VideoSource.Url;
			m_videoPlayer.url = path;
			m_videoPlayer.targetTexture = m_videoRenderTexture;

			m_videoPlayer.audioOutputMode = VideoAudioOutputMode.None;

			// Invoke when we're ready.
			m_videoPlayer.Prepare();
		}


		private void Update()
		{
			switch (m_state)
			{
				case IntroState.Preparing:

					// Preparation is asynchronous, so this is polled every frame until it
					// completes; the skip button stays disabled until then.
					if (m_videoPlayer.isPrepared)
					{
						// Start the bgm
						if (AudioManager.Instance)
							AudioManager.Instance.StartPlaying(AudioManager.Playlists.PL_Intro);

						m_skipButton.SetInteractive(true);

						m_videoPlayer.Play();
						m_subtitles.Play();
						m_state = IntroState.PlayingIntro;
					}
					break;

				case IntroState.PlayingIntro:
					if (m_videoPlayer.frame >= m_cutscenePoint)
					{
						TriggerCutscene();
					}
					break;

				case IntroState.PlayingCutscene:
					break;
			}
		}
		
		public void OnClickStart()
		{
			m_videoPlayer.Stop();

			if (AudioManager.Instance)
				AudioManager.Instance.StartPlaying(AudioManager.Playlists.PL_Menu);

			GameManager.ChangeScene(Scenes.JobSelect);
		}

		public void OnClickSkipMovie()
		{
			// Skips are ignored before the video starts playing and after the cutscene has been
			// triggered, so TriggerCutscene runs only once.
			if (m_state != IntroState.PlayingIntro)
				return;

			TriggerCutscene();
		}

		/// called by the first cutscene controller after it's started
		public void DisableMovieRenderer()
		{
			Debug.Log("Disabling movie renderer");

			// UI camera version
			m_videoPlayer.gameObject.SetActive(false);
			m_uiVideoRenderer.gameObject.SetActive(false);
		}
		
		private void TriggerCutscene()
		{
			// The video is paused rather than stopped; its object stays active until
			// DisableMovieRenderer runs.
			m_videoPlayer.Pause();
			m_state = IntroState.PlayingCutscene;
			m_skipButton.SetInteractive(false);
			m_subtitles.Stop();

			// We are sharing the cutscene controller between cutscene types to start the cutscene
			CutsceneManager.Instance.SetWeekBeginMenu(this);

			// Candidates are tried in order, and the first Play that returns true ends the search.
			// Because && short-circuits, Play is only attempted when the month counts match. For
			// example, with three months started, Start_Month is tried first, then
			// Time_Reset_After_Success_After_Fail.
			if (CutsceneManager.Instance.Play(Cutscenes.Start_Month, OnClickStart, true))
				return;

			if (StatManager.Instance.GetMonthsStarted() == 2 && StatManager.Instance.GetMonthsPassed() == 0 && CutsceneManager.Instance.Play(Cutscenes.Time_Reset_After_Fail, OnClickStart, true))
				return;

			if (StatManager.Instance.GetMonthsStarted() == 2 && StatManager.Instance.GetMonthsPassed() == 1 && CutsceneManager.Instance.Play(Cutscenes.Time_Reset_After_Success, OnClickStart, true))
				return;

			if (StatManager.Instance.GetMonthsStarted() == 3 && CutsceneManager.Instance.Play(Cutscenes.Time_Reset_After_Success_After_Fail, OnClickStart, true))
				return;

			if (StatManager.Instance.GetMonthsStarted() == 4 && CutsceneManager.Instance.Play(Cutscenes.Time_Reset_2, OnClickStart, true))
				return;

			if (StatManager.Instance.GetMonthsPassed() > 0 && CutsceneManager.Instance.Play(Cutscenes.Time_Reset_Eventual_Success_After_Multiple_Fails, OnClickStart, true))
				return;

			// No cutscene played, so the menu reference is cleared and the scene moves straight to
			// job selection.
			CutsceneManager.Instance.SetWeekBeginMenu(null);
			OnClickStart();
		}
	}
}
