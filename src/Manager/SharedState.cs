/*
 * Holds run-wide game state, most of it read and written straight through
 * SaveManager.Save.SharedState rather than kept in fields. In game-only mode the constructor loads
 * the save, applies audio and controller settings and marks a slot selected, which lets
 * ChallengeManager start its challenges. Other methods run the week and day cycle, XP level
 * targets, character choice and job titles, and reset tutorials or options.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Manager
{
    public class SharedState
    {
        /// <summary>
        /// Last day of the week cycle; AdvanceDay clamps to it and IsLastTimeSlot tests against it.
        /// </summary>
        public const int MAX_DAYS = 30;

        public SharedState(bool LoadSave)
        {
            Debug.Log("MADE A NEW SHARED STATE");

            // Only in game only mode.
            if (LoadSave)
            {
                Debug.Log("Pretty sure we're running in game only mode");
                SaveManager.Load();

                // The audio system normally handles these, but we're only setting them so
                //  they're ready for other systems that access them at start (i.e. JobSelect)
                //  before AudioManager has time to initialise.
                if (AudioManager.Instance)
                {
                    AudioManager.Instance.SetVolumeFromSave();
                }
                // Reads the save loaded above, so it must follow SaveManager.Load.
                AWUtils.SetUpControllerAssignment(SaveManager.Save.Options.m_P2Controls);
                SaveManager.Instance.SlotHasBeenSelected = true;
            }
        }

        // Settings for the next game.
        public GameSetup GameSetup;

        // Results from the most recent game.
        public GameOverResults LastResults { get; private set; }

        /// <summary>
        /// Resets the run for a new week. ResetLevelUpTargets is called with the verbal warning
        /// disallowed, so XP and level are reset here. ResetAllChallenges only rebuilds challenges
        /// if the intro cutscene has played.
        /// </summary>
        public void StartWeek()
        {
            SaveManager.Save.SharedState.Day = 1;
            ResetLevelUpTargets(false);
            SaveManager.Save.SharedState.NewMoney = 0;
            SaveManager.Save.SharedState.Company.OnWeekStart();
            SaveManager.Save.SharedState.EnemyIntroSeen = new List<string>();
            StatManager.Instance.ResetEnvironmentsUnlocked();
            SaveManager.Save.SharedState.MapZoneWantsToUnlock = new List<string>();
            SaveManager.Save.SharedState.MapZoneUnlocked = new List<string>();

            ChallengeManager.Instance.ResetAllChallenges();

            SaveManager.Save.Inventory = new SaveInventory();
        }

        /// <summary>
        /// Keeps the whole results object but copies only its score into NewMoney, replacing the
        /// previous value rather than adding to it.
        /// </summary>
        public void SubmitResults(GameOverResults results)
        {
            LastResults = results;
            SaveManager.Save.SharedState.NewMoney = results.Score;
            Debug.Log("NewMoney: " + SaveManager.Save.SharedState.NewMoney);
        }

        /// <summary>
        /// Clamped to 1..30, so once the day reaches 30 it stays 30.
        /// </summary>
        public void AdvanceDay()
        {
            SaveManager.Save.SharedState.Day++;
            SaveManager.Save.SharedState.Day = Mathf.Clamp(SaveManager.Save.SharedState.Day, 1, MAX_DAYS);
        }

        /// <summary>
        /// Characters other than Man and Woman leave the names and GameSetup unchanged.
        /// </summary>
        public void SelectChar(GameSetup.Character ch)
        {
            Debug.Log("Selected character: " + ch.ToString());
            switch (ch)
            {
                case GameSetup.Character.Man:
                    SaveManager.Save.SharedState.PlayerEmployee.ShortName = "Hector";
                    SaveManager.Save.SharedState.PlayerEmployee.FullName = "Hector Plasm";
                    GameSetup.character = GameSetup.Character.Man;
                break;
                case GameSetup.Character.Woman:
                    SaveManager.Save.SharedState.PlayerEmployee.ShortName = "Susan";
                    SaveManager.Save.SharedState.PlayerEmployee.FullName = "Susan Pernachural";
                    GameSetup.character = GameSetup.Character.Woman;
                break;
            }
        }

        /// <summary>
        /// The curve is multiplied by the bonus LevelUpCurve each level, up to 10, and the next
        /// target is ceil(base × curve) capped at 1000. Base 100, curve 1.0 and LevelUpCurve 1.5
        /// give curve 1.5 and a target of 150. XP restarts at 0 each level.
        /// </summary>
        public void AdvanceALevel()
        {
            // More rapid, but caps.
            SaveManager.Save.SharedState.LevelUpTargetCurve = Mathf.Min(SaveManager.Save.SharedState.LevelUpTargetCurve *
                BonusState.Instance.m_Data.LevelUpCurve, 10.0f);

            SaveManager.Save.SharedState.PreviousXPTarget = 0;
            
            // 1000 limit.
            SaveManager.Save.SharedState.NextXPTarget = SaveManager.Save.SharedState.PreviousXPTarget +
                Mathf.Min(Mathf.CeilToInt(SaveManager.Save.SharedState.LevelUpTargetBase *
                SaveManager.Save.SharedState.LevelUpTargetCurve), 1000);

            SaveManager.Save.SharedState.CurrentXP = 0;
            SaveManager.Save.SharedState.CurrentXPLevel++;

            Debug.Log("NextXPTarget: " + SaveManager.Save.SharedState.NextXPTarget +
                " new CurrentXPLevel: " + SaveManager.Save.SharedState.CurrentXPLevel +
                " LevelUpTargetBase: " + SaveManager.Save.SharedState.LevelUpTargetBase +
                " LevelUpTargetCurve: " + SaveManager.Save.SharedState.LevelUpTargetCurve);
        }

        public void AdvanceAFloor()
        {
            SaveManager.Save.SharedState.FloorAccumulator++;

            Debug.Log("new FloorAccumulator: " + SaveManager.Save.SharedState.FloorAccumulator);
        }

        /// <summary>
        /// Builds a two-digit term such as JOB_TITLE_04 for level 3 with offset 1, and returns
        /// JOB_TITLE_00 instead when that term's translation is null or empty.
        /// </summary>
        public string GetJobTitleTerm(int offset = 0)
        {
            // If no translation, just return the base job term.
            string term = "JOB_TITLE_" + (SaveManager.Save.SharedState.CurrentXPLevel + offset).ToString("00");
            string translation = I2.Loc.LocalizationManager.GetTranslation(term);
            if (translation == null)
            {
                return "JOB_TITLE_00";
            }
            if (translation == string.Empty)
            {
                return "JOB_TITLE_00";
            }
            return term;
        }

        /// <summary>
        /// Translates whichever term GetJobTitleTerm returns, including its JOB_TITLE_00 fallback.
        /// </summary>
        public string GetJobTitle(int offset = 0)
        {
            return I2.Loc.LocalizationManager.GetTranslation(GetJobTitleTerm(offset));
        }

        /// <summary>
        /// When the warning is allowed and the bonus VerbalWarning flag is set, XP and level are
        /// kept and BonusState.Reset gets false. Otherwise the level returns to 1, the curve to 1.0
        /// and the next target equals the bonus LevelUpBase. FloorAccumulator restarts at 1 either
        /// way.
        /// </summary>
        public void ResetLevelUpTargets(bool AllowVerbalWarning = false)
        {
            Debug.Log("---------- RESETTING ALL LEVEL-UP");
            bool allowReset = true;
            if (AllowVerbalWarning)
            {
                Debug.Log("Verbal warning allowed");
                if (BonusState.Instance.m_Data.VerbalWarning)
                {
                    Debug.Log("Verbal warning is set");
                    allowReset = false;
                }
                else
                {
                    Debug.Log("Verbal warning is NOT set");
                }
            }

            BonusState.Instance.Reset(allowReset);

            if (allowReset)
            {
                Debug.Log("Resetting XP");
                // Re-calculate progress.
                SaveManager.Save.SharedState.CurrentXP = 0;
                // No job or level.
                SaveManager.Save.SharedState.CurrentXPLevel = 1;
                // Reset the values for level up.
                SaveManager.Save.SharedState.LevelUpTargetBase = BonusState.Instance.m_Data.LevelUpBase;
                SaveManager.Save.SharedState.LevelUpTargetCurve = 1.0f;
                SaveManager.Save.SharedState.PreviousXPTarget = 0;
                SaveManager.Save.SharedState.NextXPTarget = SaveManager.Save.SharedState.LevelUpTargetBase;
            }
            else
            {
                Debug.Log("VerbalWarning blocked resetting XP");
            }

            // Also restart the floor accumulator from 1.
            SaveManager.Save.SharedState.FloorAccumulator = 1;
        }

        /// <summary>
        /// Clears each tutorial flag in place, keeping the existing array and its length.
        /// </summary>
        public void ResetAllTutorials()
        {
            for (int i = 0; i < SaveManager.Save.SharedState.TutorialSeen.Length; i++)
            {
                SaveManager.Save.SharedState.TutorialSeen[i] = false;
            }
        }

        public void ResetAllGameOptions()
        {
            // Wipes every option.
            SaveManager.Save.Options = new SaveOptions();
        }

        public bool IsLastTimeSlot()
        {
            return SaveManager.Save.SharedState.Day >= MAX_DAYS;
        }
    }
}
