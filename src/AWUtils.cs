using System;
using System.Text;
using I2.Loc;
using Rewired;
using UnityEngine;

public static class AWUtils
{
	/// <summary>
	/// Turns on the debug keys and inspector shortcuts; off in a normal game.
	/// </summary>
	public static bool Cheats = false;

	private static readonly int[] ROMAN_VALUES = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
	private static readonly string[] ROMAN_NUMERALS = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };

	public static string FormatMoney(int amount)
	{
		return string.Format("£{0:n0}", amount);
	}

	/// <summary>
	/// Minutes as hours and minutes, e.g. 125 gives "2:05".
	/// </summary>
	public static string FormatToHoursMinutes(int minutes)
	{
		return (minutes / 60) + ":" + (minutes % 60).ToString("D2");
	}

	/// <summary>
	/// Seconds as minutes and seconds, e.g. 125 gives "2:05".
	/// </summary>
	public static string FormatToMinutesSeconds(int seconds)
	{
		return (seconds / 60) + ":" + (seconds % 60).ToString("D2");
	}

	/// <summary>
	/// Roman numerals for 1 upwards, e.g. 4 gives "IV"; 0 or less gives an empty string.
	/// </summary>
	public static string ToRoman(int number)
	{
		StringBuilder roman = new StringBuilder();
		for (int i = 0; i < ROMAN_VALUES.Length; i++)
		{
			while (number >= ROMAN_VALUES[i])
			{
				roman.Append(ROMAN_NUMERALS[i]);
				number -= ROMAN_VALUES[i];
			}
		}
		return roman.ToString();
	}

	public static bool IsDeadzone(float value, float deadzone)
	{
		return Mathf.Abs(value) <= deadzone;
	}

	/// <summary>
	/// Zero inside the deadzone, the value unchanged outside it.
	/// </summary>
	public static float CutDeadzone(float value, float deadzone)
	{
		if (IsDeadzone(value, deadzone))
		{
			return 0f;
		}
		return value;
	}

	public static Color SetAlpha(this Color colour, float alpha)
	{
		colour.a = alpha;
		return colour;
	}

	public static bool IsACloserToBThanItIsToC(Vector2 a, Vector2 b, Vector2 c)
	{
		return (a - b).sqrMagnitude < (a - c).sqrMagnitude;
	}

	/// <summary>
	/// Hands the second player's device to Rewired player 1: the mouse, the first gamepad or the
	/// second gamepad. Every other gamepad, and the mouse unless it was handed over, stays with
	/// player 0.
	/// </summary>
	public static void SetUpControllerAssignment(P2Controls controls)
	{
		if (ReInput.players == null || ReInput.controllers == null)
		{
			return;
		}
		Player playerOne = ReInput.players.GetPlayer(0);
		Player playerTwo = ReInput.players.GetPlayer(1);
		if (playerOne == null || playerTwo == null)
		{
			return;
		}

		int playerTwoJoystick = -1;
		if (controls == P2Controls.Controller1)
		{
			playerTwoJoystick = 0;
		}
		else if (controls == P2Controls.Controller2)
		{
			playerTwoJoystick = 1;
		}

		for (int i = 0; i < ReInput.controllers.Joysticks.Count; i++)
		{
			Player owner = (i == playerTwoJoystick) ? playerTwo : playerOne;
			owner.controllers.AddController(ReInput.controllers.Joysticks[i], true);
		}

		playerTwo.controllers.hasMouse = controls == P2Controls.Mouse;
		playerOne.controllers.hasMouse = controls != P2Controls.Mouse;

		Debug.Log("Player two controls: " + controls);
	}

	public static string GetTextForControllerAssignment(P2Controls controls)
	{
		string translation = LocalizationManager.GetTranslation("UI_OPTIONS_P2_" + controls.ToString().ToUpper());
		if (string.IsNullOrEmpty(translation))
		{
			translation = controls.ToString();
		}
		return translation;
	}

	/// <summary>
	/// Southpaw swaps the sticks of player 0 by switching between the default and the southpaw
	/// gamepad map layouts.
	/// </summary>
	public static void SetSouthPaw(bool southPaw)
	{
		if (ReInput.players == null)
		{
			return;
		}
		Player player = ReInput.players.GetPlayer(0);
		if (player == null)
		{
			return;
		}
		player.controllers.maps.SetMapsEnabled(!southPaw, ControllerType.Joystick, "Default", "Default");
		player.controllers.maps.SetMapsEnabled(southPaw, ControllerType.Joystick, "Default", "Southpaw");
	}

	/// <summary>
	/// Saves a dated picture of the screen under the save folder, at superSize times the screen
	/// size.
	/// </summary>
	public static void TakeScreenshot(int superSize)
	{
		string path = System.IO.Path.Combine(Application.persistentDataPath, "Screenshot_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".png");
		ScreenCapture.CaptureScreenshot(path, superSize);
		Debug.Log("Screenshot saved to " + path);
	}

	/// <summary>
	/// For menus without a player: takes a screenshot when player 0 presses the Screenshot button.
	/// </summary>
	public static void CheckScreenshot()
	{
		if (ReInput.players == null)
		{
			return;
		}
		Player player = ReInput.players.GetPlayer(0);
		if (player != null && player.GetButtonDown("Screenshot"))
		{
			TakeScreenshot(1);
		}
	}
}
