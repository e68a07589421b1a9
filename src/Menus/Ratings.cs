/*
 * Shows the results screen between time slots. It starts the menu playlist and shows either the
 * next-day or the week-over button, depending on whether this is the last slot. It fills a text
 * list with each employee's position, name and earnings, then selects the visible button for
 * controller navigation. The click handlers play the select sound and change scene to job
 * selection or the week end.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using Rewired;
using Manager;

namespace Menus
{
	public class Ratings : GameSceneBase
	{
		public Ratings() : base() { }

		private void Start()
		{
			// bgm
			if (AudioManager.Instance)
				AudioManager.Instance.StartPlaying(AudioManager.Playlists.PL_Menu);

			// buttons
			bool lastTimeSlot = SharedState.IsLastTimeSlot();
			GameObject nextDayButton = GameObject.Find("BtnNextDay");
			// Exactly one of the two buttons is active, so the selection made at the end of Start
			// always lands on a visible button.
			nextDayButton.SetActive(!lastTimeSlot);
			GameObject weekEndButton = GameObject.Find("BtnWeekOver");
			weekEndButton.SetActive(lastTimeSlot);

			// debug list.
			GameObject list = GameObject.Find("DebugList");
			List<Employee> employees = SaveManager.Save.SharedState.Company.Employees;
			TextMeshProUGUI listText = list.GetComponent<TextMeshProUGUI>();
			if (listText != null)
			{
				string text = string.Empty;
				for (int i = 0; i < employees.Count; i++)
				{
					Employee emp = employees[i];
					// Positions are 1-based in list order. For example, the fourth employee gives
					// "4th : " followed by the name and the formatted earnings.
					string part = (i + 1) + OrdinalSuffixLC(i + 1) + " : " + emp.FullName + " : " + AWUtils.FormatMoney(emp.Earnings) + "\n";
					if (emp.ControlMode == Employee.ControlModes.Human)
					{
						// Human-controlled rows are tinted, and the trailing white tag resets the
						// colour for the rows after them.
						text += "<color=#aaffaa>" + part + "<color=white>";
					}
					else
					{
						text += part;
					}
				}
				listText.SetText(text);
			}

			if (lastTimeSlot)
			{
				EventSystem.current.SetSelectedGameObject(weekEndButton);
			}
			else
			{
				EventSystem.current.SetSelectedGameObject(nextDayButton);
			}
		}

		void Update()
		{
		}

		/// <summary>
		/// buttons
		/// </summary>
		public void OnClickNextDay()
		{
			AudioManager.Instance.PlayUISelect();
			GameManager.ChangeScene(Scenes.JobSelect);
		}

		public void OnClickWeekEnd()
		{
			AudioManager.Instance.PlayUISelect();
			GameManager.ChangeScene(Scenes.WeekEnd);
		}

		private string OrdinalSuffixLC(int i)
		{
			// Only 1, 2 and 3 get "st", "nd" and "rd"; every other value gets "th".
			if (i == 1)
				return "st";
			else if (i == 2)
				return "nd";
			else if (i == 3)
				return "rd";
			else
				return "th";
		}
	}
}
