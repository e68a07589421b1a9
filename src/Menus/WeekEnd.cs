using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Rewired;
using UnityEngine.EventSystems;
using DG.Tweening;
using I2.Loc;
using Manager;

namespace Menus
{
	/// <summary>
	/// Month-end results. A win or loss is registered, then either a month cutscene plays and leads
	/// on to the next month, or the results panel fades in.
	/// </summary>
	public class WeekEnd : GameSceneBase
	{
		[Header("Handles")]
		public TextMeshProUGUI m_header;
		public TextMeshProUGUI m_detail;
		public TextMeshProUGUI m_daysValue;
		public TextMeshProUGUI m_moneyValue;
		public CanvasGroup m_fader;
		public ControlContextButtonBar m_buttonBar;

		bool				m_success;

		private void Start()
		{
			// Background fade must be black at the start
			m_fader.alpha = 1.0f;
			m_buttonBar.SetInteractive(false, true);

			// Dirty show the mouse icon, otherwise it runs into WEEDS with the eventsystem since it uses rectTransform
			// and we basically can't move over the menu during the transition since all our UI is under the camera, as it requires being hooked up to the
			// 0,0 of the world space camera plane 
			GameManager.EnableMenuCamera(true);
			MousePointer.Instance.Hide(false);

			if (SharedState.GameSetup.jobParams.PotentialWinJob)
			{
				if (SharedState.LastResults.OverallResult == GameOverResults.Overall.COMPLETE)
				{
					// Only a potential win job that ended COMPLETE counts as a passed month. Every
					// other outcome registers a failure.
					StatManager.Instance.RegisterMonthPassed(SaveManager.Save.SharedState.Day);

					m_success = true;

					if (CutsceneManager.Instance.Play(Cutscenes.Month_Succeeded_1, LoadNewWeek, true))
						return;
				}
				else
				{
					StatManager.Instance.RegisterMonthFailed();
					
					m_success = false;

					if (CutsceneManager.Instance.Play(Cutscenes.Month_Failed_1, LoadNewWeek, true))
						return;
				}
			}
			else
			{
				// Outwith a lack of a better thing to say.
				StatManager.Instance.RegisterMonthFailed();

				m_success = false;

				if (CutsceneManager.Instance.Play(Cutscenes.Month_Failed_Without_Reaching_End, LoadNewWeek, true))
					return;
			}

			// Default task. only do the standard result setup when not using the monthly cuts.
			SetUpResults();
		}

		void Update()
		{}
		
		/// <summary>
		/// buttons
		/// </summary>
		public void OnClickNewWeek()
		{
			m_fader.DOFade(1.0f, 0.5f).OnComplete(LoadNewWeek);
		}

		public void SetUpResults()
		{
			if (AudioManager.Instance)
				AudioManager.Instance.StartPlaying(AudioManager.Playlists.PL_Results);

			if (m_success)
			{
				m_header.text = LocalizationManager.GetTranslation("UI_MONTHEND_SUCCESS");
				m_detail.text = LocalizationManager.GetTranslation("UI_MONTHEND_SUCCESS_DETAIL");
			}
			else
			{
				m_header.text = LocalizationManager.GetTranslation("UI_MONTHEND_FAILURE");
				m_detail.text = LocalizationManager.GetTranslation("UI_MONTHEND_FAILURE_DETAIL");
			}

			// Day is taken to point one past the last day played, so Day 31 shows 30 days.
			m_daysValue.text = (SaveManager.Save.SharedState.Day - 1).ToString();
			m_moneyValue.text = AWUtils.FormatMoney(SaveManager.Save.SharedState.PlayerEmployee.Earnings);

			// The buttons become interactive only after the fade from black finishes, so the
			// player cannot skip during the transition.
			m_fader.DOFade(0.0f, 0.5f).OnComplete(ActivateSkip);
		}

		void ActivateSkip()
		{
			m_buttonBar.SetInteractive(true);
		}

		void LoadNewWeek()
		{
			GameManager.ChangeScene(Scenes.WeekBegin);
		}
	}
}
