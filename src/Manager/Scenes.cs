/*
 * Groups of scene paths that GameManager loads and unloads together, one group per game screen.
 * ChangeScene compares groups by array reference, so these shared arrays are what callers pass in.
 * A scene may appear in several groups, such as Options in Title, JobSelect and PlayGameOnly.
 * PlayGameOnly is loaded by GameSceneBase when a scene runs without a GameManager.
 */
using UnityEngine;

namespace Manager
{
    public static class Scenes
    {
        public static string[] Boot = new string[] {
            "Scenes/Menus/Boot",
        };
        public static string[] Title = new string[] { 
            "Scenes/GameExtra/Audio",
            "Scenes/Menus/Title", 
            "Scenes/Menus/CharSelect",
            "Scenes/GameExtra/Options",
        };
        public static string[] CharSelect = new string[] { 
            "Scenes/Menus/CharSelect",
        };
        public static string[] WeekBegin = new string[] { 
            "Scenes/Menus/WeekBegin",
        };
        /// <summary>
        /// Changing to this group goes through the loading-screen fade in ChangeScene when a
        /// loading screen exists.
        /// </summary>
        public static string[] JobSelect = new string[] { 
            "Scenes/Menus/JobSelect",
            "Scenes/GameExtra/Options",
        };
        public static string[] LoadGame = new string[] { 
            "Scenes/GameExtra/Loading",
        };
        public static string[] PlayGame = new string[] { 
            "Scenes/Gameplay",
            "Scenes/GameExtra/Pause",
        };
        public static string[] PlayGameOnly = new string[] { 
            "Scenes/Dev/GameOnlyPatch",
            "Scenes/GameExtra/Audio",
            "Scenes/GameExtra/Pause",
            "Scenes/GameExtra/Options",
        };
        public static string[] FakeGame = new string[] { 
            "Scenes/Dev/DebugFakeGame",
        };
        public static string[] JobResults = new string[] { 
            "Scenes/Menus/JobResults",
        };
        public static string[] Ratings = new string[] { 
            "Scenes/Menus/Ratings",
        };
        public static string[] WeekEnd = new string[] { 
            "Scenes/Menus/WeekEnd",
        };
        public static string[] Credits = new string[] { 
            "Scenes/Menus/Credits",
        };
    }
}
