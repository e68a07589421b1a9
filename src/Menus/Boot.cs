/*
 * Plays the boot splash: two Spine "Splat" animations start after separate delays, and each gets
 * its sound a further delay after it starts. Each then plays "Splat_End", which reveals its logo.
 * The right side's end also tints both logos white and starts the vacuum sound. When the right
 * side finishes, the game moves to the title scene. The object survives that scene change, and
 * once both sides are done and five named scenes are loaded, it fades out and destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using Spine.Unity;
using Spine;

namespace Menus
{
	public class Boot : Manager.GameSceneBase
	{
		public SkeletonGraphic m_leftSplot;
		public SkeletonGraphic m_rightSplot;

		public Image m_leftLogo;
		public Image m_rightLogo;

		public AudioListener m_listener;

		public GameObject m_audioLeftSplot;
		public GameObject m_audioRightSplot;
		public GameObject m_audioVacuum;

		/// <summary>
		/// Delays in seconds from the first Update before each splot starts, so by default the
		/// right side follows the left by 0.25 s.
		/// </summary>
		public float m_leftStartTime = 0.25f;
		public float m_rightStartTime = 0.5f;

		/// <summary>
		/// Audio delays counted from each splot's own start, so by default the left sound plays at
		/// about 0.55 s and the right at 0.8 s.
		/// </summary>
		public float m_leftAudioTime = 0.3f;
		public float m_rightAudioTime = 0.3f;

		public float m_logoColourDelay = 1.3f;

		private CanvasGroup _canvasGroup;
		private bool _fadeStarted;

		private bool m_leftSplotFinished;
		private bool m_rightSplotFinished;
		private bool m_leftSplotStarted;
		private bool m_rightSplotStarted;

		private float m_leftSplotTimer;
		private float m_rightSplotTimer;
		private float m_leftAudioTimer;
		private float m_rightAudioTimer;

		public void Start()
		{
			// Kept alive so the splash can keep covering the screen and finish its fade after
			// ChangeScene loads the title.
			DontDestroyOnLoad(gameObject);
			_canvasGroup = GetComponent<CanvasGroup>();

			m_leftLogo.gameObject.SetActive(false);
			m_rightLogo.gameObject.SetActive(false);

			m_leftSplotTimer = m_leftStartTime;
			m_rightSplotTimer = m_rightStartTime;

			m_leftAudioTimer = m_leftAudioTime;
			m_rightAudioTimer = m_rightAudioTime;

			SteamRichPresence.Instance.ClearPresence();
		}

		public void Update()
		{
			// The audio countdown runs only in the else branch, after the splot has started, so it
			// measures time from the animation's start rather than from boot.
			if (!m_leftSplotStarted)
			{
				m_leftSplotTimer -= Time.deltaTime;
				if (m_leftSplotTimer <= 0.0f)
				{
					// left splot in
					PlayLeftSplotIn();
				}
			}
			else if (!m_audioLeftSplot.activeSelf)
			{
				m_leftAudioTimer -= Time.deltaTime;
				if (m_leftAudioTimer <= 0.0f)
				{
					// start left splot audio
					m_audioLeftSplot.SetActive(true);
				}
			}

			if (!m_rightSplotStarted)
			{
				m_rightSplotTimer -= Time.deltaTime;
				if (m_rightSplotTimer <= 0.0f)
				{
					// right splot in
					PlayRightSplotIn();
				}
			}
			else if (!m_audioRightSplot.activeSelf)
			{
				m_rightAudioTimer -= Time.deltaTime;
				if (m_rightAudioTimer <= 0.0f)
				{
					// start right splot audio
					m_audioRightSplot.SetActive(true);
				}
			}

			if (m_rightSplotFinished)
			{
				GameManager.ChangeScene(Manager.Scenes.Title);
			}

			// The splash's own AudioListener is turned off whenever an AudioManager instance
			// exists.
			if (AudioManager.Instance)
			{
				m_listener.enabled = false;
			}

			// _fadeStarted keeps this from queuing a new tween every frame. The fade waits 1 s,
			// runs 0.5 s to transparent, then destroys this object through Cleaup.
			if (_fadeStarted == false && AllScenesLoaded() && m_leftSplotFinished && m_rightSplotFinished)
			{
				_canvasGroup.DOFade(0, 0.5f).SetDelay(1f).OnComplete(Cleaup);
				_fadeStarted = true;
			}
		}

		public void PlayLeftSplotIn()
		{
			m_leftSplotStarted = true;
			m_leftSplot.gameObject.SetActive(true);
			m_leftSplot.freeze = false;
			Spine.TrackEntry SplotInTrackEntry = m_leftSplot.AnimationState.SetAnimation(0, "Splat", false);
			// The Complete callback chains straight into the "Splat_End" stage.
			SplotInTrackEntry.Complete += delegate (TrackEntry trackEntry)
			{
				PlayLeftSplotOut();
			};
		}

		public void PlayRightSplotIn()
		{
			m_rightSplotStarted = true;
			m_rightSplot.gameObject.SetActive(true);
			m_rightSplot.freeze = false;
			Spine.TrackEntry SplotInTrackEntry = m_rightSplot.AnimationState.SetAnimation(0, "Splat", false);
			SplotInTrackEntry.Complete += delegate (TrackEntry trackEntry)
			{
				PlayRightSplotOut();
			};
		}

		public void PlayLeftSplotOut()
		{
			m_leftLogo.gameObject.SetActive(true);
			Spine.TrackEntry SplotOutTrackEntry = m_leftSplot.AnimationState.SetAnimation(0, "Splat_End", false);
			SplotOutTrackEntry.Complete += delegate (TrackEntry trackEntry)
			{
				LeftSplotFinished();
			};
		}

		public void PlayRightSplotOut()
		{
			m_rightLogo.gameObject.SetActive(true);
			Spine.TrackEntry SplotOutTrackEntry = m_rightSplot.AnimationState.SetAnimation(0, "Splat_End", false);
			SplotOutTrackEntry.Complete += delegate (TrackEntry trackEntry)
			{
				RightSplotFinished();
			};
			// Both logos are tinted here, on the right side's end stage only, so the left logo
			// changes colour together with the right one.
			m_leftLogo.DOColor(Color.white, 0.5f).SetDelay(m_logoColourDelay);
			m_rightLogo.DOColor(Color.white, 0.5f).SetDelay(m_logoColourDelay);

			// start vacuum audio
			m_audioVacuum.SetActive(true);
		}

		public void LeftSplotFinished()
		{
			m_leftSplotFinished = true;
		}

		public void RightSplotFinished()
		{
			m_rightSplotFinished = true;
		}

		private bool AllScenesLoaded()
		{
			// Every listed scene must be loaded. If any one of them is still missing, the check
			// fails and the fade is put off to a later frame.
			if (IsSceneLoaded("Title") == false || IsSceneLoaded("Audio") == false || IsSceneLoaded("Cutscenes") == false || IsSceneLoaded("Options") == false || IsSceneLoaded("ChallengeTicker") == false)
			{
				return false;
			}

			return true;
		}

		private bool IsSceneLoaded(string sceneName)
		{
			// GetSceneByName gives an invalid Scene for a name that is not loaded, so validity is
			// checked before isLoaded.
			Scene scene = SceneManager.GetSceneByName(sceneName);
			if (scene.IsValid() == true)
			{
				if (scene.isLoaded == true)
				{
					return true;
				}
			}
			return false;
		}

		private void Cleaup()
		{
			Destroy(gameObject);
		}
	}
}
