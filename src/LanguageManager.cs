/*
 * Chooses the active localisation language and applies it to I2 Localization, taking it from the
 * save's chosen language or, when none is stored, from the operating system language.
 * CurrentLanguage changes only in SwitchLanguage, which ignores languages I2 does not have, so it
 * holds the last language actually applied. CycleLanguage lets option menus step through the enum,
 * and CheckLanguageCheat switches language from keypad keys when cheats are on.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

public class LanguageManager
{
    public static Languages CurrentLanguage
    {
        get;
        private set;
    }

    /// <summary>
    /// Keypad 1–7 map to seven languages; if several are pressed in one frame each is applied in
    /// turn, so the last accepted one, up to Keypad7, ends up active.
    /// </summary>
    public static void CheckLanguageCheat()
    {
        if (!AWUtils.Cheats)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Keypad1))
        {
            SwitchLanguage(Languages.English);
        }
        if (Input.GetKeyDown(KeyCode.Keypad2))
        {
            SwitchLanguage(Languages.German);
        }
        if (Input.GetKeyDown(KeyCode.Keypad3))
        {
            SwitchLanguage(Languages.Russian);
        }
        if (Input.GetKeyDown(KeyCode.Keypad4))
        {
            SwitchLanguage(Languages.French);
        }
        if (Input.GetKeyDown(KeyCode.Keypad5))
        {
            SwitchLanguage(Languages.Spanish);
        }
        if (Input.GetKeyDown(KeyCode.Keypad6))
        {
            SwitchLanguage(Languages.Chinese);
        }
        if (Input.GetKeyDown(KeyCode.Keypad7))
        {
            SwitchLanguage(Languages.Japanese);
        }
    }

    /// <summary>
    /// Writes the detected system language into the save options when none is chosen, so later
    /// calls reuse it; with no save loaded the system language is applied without being stored.
    /// </summary>
    public static void SetLanguageFromSave()
    {
        // Saved language / grab system language.
        if (SaveManager.Save != null)
        {
            if (SaveManager.Save.Options.m_chosenLanguage == Languages.NONE)
            {
                SaveManager.Save.Options.m_chosenLanguage = GetCurrentLanguage();
            }
            SwitchLanguage(SaveManager.Save.Options.m_chosenLanguage);
        }
        else
        {
            SwitchLanguage(GetCurrentLanguage());
        }
    }

    /// <summary>
    /// Steps one place up or down the enum: landing on NONE wraps to BrazilianPortugese and any
    /// value of 18 or more wraps to English. The selection is returned even when SwitchLanguage
    /// rejects it, in which case CurrentLanguage stays unchanged.
    /// </summary>
    public static Languages CycleLanguage(Languages input, bool up)
    {
        int dir = up ? 1 : -1;

        input += dir;
        Languages selection = input;
        if (selection == Languages.NONE)
        {
            selection = Languages.BrazilianPortugese;
        }
        if ((int)selection >= 18)
        {
            selection = Languages.English;
        }
        // Things get a little weird, as we allow forwards OR backwards.
        // Just reset when we expect it to be at the end or start.

        SwitchLanguage(selection);
        return selection;
    }

    /// <summary>
    /// Looks up a term such as UI_OPTIONS_LANGUAGE_GERMAN and falls back to the enum name when
    /// there is no translation.
    /// </summary>
    public static string GetLocalisedLanguageName(Languages language)
    {
        string translation = I2.Loc.LocalizationManager.GetTranslation("UI_OPTIONS_LANGUAGE_" + language.ToString().ToUpper());
        if (string.IsNullOrEmpty(translation) || translation == string.Empty)
        {
            translation = language.ToString();
        }
        return translation;
    }
    /// <summary>
    /// Languages are matched to I2 by enum name, so an enum name must equal a language name in I2
    /// to take effect.
    /// </summary>
    static void SwitchLanguage(Languages lang)
    {
        Debug.Log("Trying to switch to " + lang.ToString());
        if (I2.Loc.LocalizationManager.HasLanguage(lang.ToString()))
        {
            Debug.Log("Switching to " + lang.ToString());
            I2.Loc.LocalizationManager.CurrentLanguage = lang.ToString();
            CurrentLanguage = lang;
        }
    }

    /// <summary>
    /// Checks substrings of Unity's SystemLanguage name in order and returns English when none
    /// matches; ChineseSimplified and ChineseTraditional are matched as separate names.
    /// </summary>
    static Languages GetCurrentLanguage()
    {
        // Only return languages that exist in the game.
        Languages result = Languages.English;

        string systemLanguage = string.Empty;
        systemLanguage = Application.systemLanguage.ToString();

        if (systemLanguage.Contains("German"))
        {
            result = Languages.German;
        }
        else if (systemLanguage.Contains("Russian"))
        {
            result = Languages.Russian;
        }
        else if (systemLanguage.Contains("French"))
        {
            result = Languages.French;
        }
        else if (systemLanguage.Contains("Spanish"))
        {
            result = Languages.Spanish;
        }
        else if (systemLanguage.Contains("ChineseSimplified"))
        {
            result = Languages.Chinese;
        }
        else if (systemLanguage.Contains("Japanese"))
        {
            result = Languages.Japanese;
        }
        else if (systemLanguage.Contains("Arabic"))
        {
            result = Languages.Arabic;
        }
        else if (systemLanguage.Contains("Portuguese"))
        {
            result = Languages.BrazilianPortugese;
        }
        else if (systemLanguage.Contains("ChineseTraditional"))
        {
            result = Languages.ChineseTraditional;
        }
        else if (systemLanguage.Contains("Italian"))
        {
            result = Languages.Italian;
        }
        else if (systemLanguage.Contains("Korean"))
        {
            result = Languages.Korean;
        }
        else if (systemLanguage.Contains("Turkish"))
        {
            result = Languages.Turkish;
        }

        Debug.Log("System returning language: " + systemLanguage);
        Debug.Log("Desired language: " + result.ToString());

        return result;
    }
}
