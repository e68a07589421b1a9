// Stand-in for the Unity engine (UnityEngine): not the real engine; just what the game code calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        F = 102,
        M = 109,
        Keypad1 = 257,
        Keypad2 = 258,
        Keypad3 = 259,
        Keypad4 = 260,
        Keypad5 = 261,
        Keypad6 = 262,
        Keypad7 = 263
    }

    // Reads the state the host sets between frames (SetKey, SetMousePosition); nothing else
    // presses keys. A key set down counts as pressed in the next frame that runs.
    public static class Input
    {
        static readonly Dictionary<KeyCode, int> s_heldSince = new Dictionary<KeyCode, int>();
        static Vector3 s_mousePosition;

        public static Vector3 mousePosition
        {
            get { return s_mousePosition; }
        }

        public static bool anyKeyDown
        {
            get
            {
                foreach (int frame in s_heldSince.Values)
                {
                    if (frame == Time.frameCount)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public static bool GetKeyDown(KeyCode key)
        {
            int frame;
            return s_heldSince.TryGetValue(key, out frame) && frame == Time.frameCount;
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (!down)
            {
                s_heldSince.Remove(key);
            }
            else if (!s_heldSince.ContainsKey(key))
            {
                s_heldSince[key] = Time.frameCount + 1;
            }
        }

        // Lets go of every key (the host calls it when it starts afresh).
        public static void ResetInputAxes()
        {
            s_heldSince.Clear();
        }

        public static void SetMousePosition(Vector3 position)
        {
            s_mousePosition = position;
        }
    }
}
