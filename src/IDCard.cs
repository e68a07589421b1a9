/*
 * Reads and writes the player's ID card in the save. Rank, skill and warning come back as
 * translated strings keyed by a two-digit number, and an unset value first rerolls all three at
 * random. The first word of the name is cached as a short name until SetName clears it.
 */
using UnityEngine;
using I2.Loc;

public class IDCard
{
    public static int MAX_RANKS = 6;
    public static int MAX_SKILLS = 7;
    public static int MAX_WARNINGS = 11;

    static string _shortName = string.Empty;

    public static string GetRankString()
    {
        // A value of zero or below counts as unset; the reroll replaces all three fields, not just
        // this one.
        if (SaveManager.Save.IDCard.m_rank <= 0)
        {
            RandomiseCardValues();
        }

        // Example: rank 3 formats as "03", giving the key UI_CARD_RANK_03.
        return LocalizationManager.GetTranslation("UI_CARD_RANK_" + SaveManager.Save.IDCard.m_rank.ToString("00"));
    }

    public static string GetSkillString()
    {
        if (SaveManager.Save.IDCard.m_skill <= 0)
        {
            RandomiseCardValues();
        }

        return LocalizationManager.GetTranslation("UI_CARD_SKILL_LEVEL_" + SaveManager.Save.IDCard.m_skill.ToString("00"));
    }

    public static string GetWarningString()
    {
        if (SaveManager.Save.IDCard.m_warning <= 0)
        {
            RandomiseCardValues();
        }

        return LocalizationManager.GetTranslation("UI_CARD_WARNING_" + SaveManager.Save.IDCard.m_warning.ToString("00"));
    }
    public static string GetName()
    {
        return SaveManager.Save.IDCard.m_name;
    }

    public static string GetShortName()
    {
        if (SaveManager.Save == null)
        {
            // With no save loaded a fixed name is returned and nothing is cached.
            return "Hector";
        }

        if (_shortName == string.Empty)
        {
            // Example: the name "First Last" gives the short name "First".
            string[] names = SaveManager.Save.IDCard.m_name.Split(' ');
            if (names.Length < 1)
            {
                _shortName = SaveManager.Save.IDCard.m_name;
            }
            else
            {
                _shortName = names[0];
            }
        }

        return _shortName;
    }


    public static void SetName(string newName)
    {
        SaveManager.Save.IDCard.m_name = newName;

        _shortName = string.Empty;
    }


    public static void RandomiseCardValues()
    {
        // Integer Random.Range excludes its upper bound, so the +1 makes each maximum reachable:
        // rank runs 1 to 6.
        SaveManager.Save.IDCard.m_rank = Random.Range(1, MAX_RANKS + 1);
        SaveManager.Save.IDCard.m_skill = Random.Range(1, MAX_SKILLS + 1);
        SaveManager.Save.IDCard.m_warning = Random.Range(1, MAX_WARNINGS + 1);
    }
}
