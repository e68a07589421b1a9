/*
 * Tracks which configured achievements the player has earned and awards them when stats cross
 * their thresholds. StatChange is the entry point: it drops stats that no unearned achievement
 * cares about, then checks each unearned achievement's thresholds, reading its other stats from
 * StatManager. Awarding records the achievement in the save, requests a save, and tells Steam and
 * the on-screen ticker. It then rebuilds the interested-stat cache, which Awake also builds once
 * for the surviving instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; any later copy destroys its own game object.
    /// </summary>
    public static AchievementManager Instance;

    [ArrayElementTitle( "name")]
    public AchievementData[] m_achievements;

    [Header( "Debug")]
    [SerializeField]
    private List<string> m_interestedStats = new List<string>();

    [SerializeField]
    private AchievementNames m_awardNow = AchievementNames.END;

    private void Awake() {
        if (Instance && Instance != this) {
            DestroyImmediate( gameObject);
        } else {
            Instance = this;
            DontDestroyOnLoad( gameObject);
            RebuildInterestedStatList();
        }
    }

    public Sprite GetImageFor( AchievementNames achievement) {
        for ( int i=0; i < m_achievements.Length; i++) {
            if ( m_achievements[i].name == achievement) {
                return m_achievements[i].icon;
            }
        }
        return null;
    }

    public bool HasGotAchievement( AchievementNames achievement) {
        // With no save loaded, every achievement reads as not earned.
        if ( SaveManager.Save == null) {
            return false;
        }
        if ( SaveManager.Save.Achievements.m_achievements.Contains( achievement)) {
            return true;
        }
        return false;
    }

    public void AwardAchievement( AchievementNames achievement) {
        Debug.Log( "******* Awarding Achievement " + achievement);
        SaveManager.Save.Achievements.m_achievements.Add( achievement);
        SaveManager.RequestSave( true);

        SteamStatsAndAchievements.Instance.UnlockAchievement( achievement);

        // Only the first entry with this name drives the ticker. Item unlocks share one message
        // key; others use the uppercased name, so a name Boss gives ACHIEVEMENT_BOSS.
        foreach (AchievementData i in m_achievements) {
            if ( i.name == achievement) {
                if (i.unlocksItem) {
                    AchievementTicker.Instance.AchievementTriggered( "UI_ITEMS_UNLOCKED", i.icon);
                } else {
                    AchievementTicker.Instance.AchievementTriggered( "ACHIEVEMENT_" + i.name.ToString().ToUpper(), i.icon);
                }
                break;
            }
        }
        
        // Rebuilt so that stats needed only by the achievement just earned stop passing the
        // StatChange filter.
        RebuildInterestedStatList();
    }

    private void RebuildInterestedStatList() {
        m_interestedStats = new List<string>();
        foreach (AchievementData ad in m_achievements) {
            if ( HasGotAchievement( ad.name)) {
                continue;
            }
            foreach ( AchievementStatData asd in ad.stats) {
                if ( !m_interestedStats.Contains( asd.id)) {
                    m_interestedStats.Add( asd.id);
                }
            }
        }
    }

    /// <summary>
    /// Example: an achievement needing kills 10 and floors 3 becomes promising on a kills change of
    /// 12. It is awarded only if StatManager reports floors at 3 or more.
    /// </summary>
    public void StatChange( PlayStat stat) {
        if ( !m_interestedStats.Contains( stat.id)) {
            return; // no point, no longer interested
        }

        foreach ( AchievementData ad in m_achievements) {

            if ( HasGotAchievement( ad.name)) {
                continue; // skip released achievements
            }

            bool promising = false;

            foreach ( AchievementStatData asd in ad.stats) {
                // One satisfied entry for the incoming stat is enough, and the second pass skips
                // every entry with this id.
                if ( asd.id == stat.id && asd.value <= stat.value) {   // check this stat is interesting, check this value might be a candidate
                    Debug.Log( "Achievement " + ad.name + " is interested in stat " + stat.id + " & value (" + stat.value + ") is good");
                    promising = true;
                    break;
                }
            }

            if (promising) {
                foreach ( AchievementStatData asd2 in ad.stats) {   // lets check all other compoents in the candidate
                    if ( asd2.id != stat.id) {   // skip our original
                        float v = StatManager.Instance.GetStatById( asd2.id);
                        if ( v < asd2.value) { // check left hand values, if any fail we cannot release it
                            promising = false;
                            break;
                        }
                    }
                }
                if ( promising) { // every cmpenent checks out, release it!!!
                    // HasGotAchievement now skips this one, so a single stat change may award
                    // several achievements but never the same one twice.
                    AwardAchievement( ad.name);
                }
            }
        }
    }
}
