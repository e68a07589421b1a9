// Stand-in for the Unity engine (UnityEngine): not the real engine; just what the game code calls.
using System.Collections.Generic;

namespace UnityEngine
{
    // The game's assets are not written, so every load finds nothing, as for a missing asset.
    public static class Resources
    {
        public static Object Load(string path)
        {
            return null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return null;
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return new ResourceRequest();
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return new ResourceRequest();
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset
        {
            get { return null; }
        }
    }

    // Kept in memory for the run.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> s_values = new Dictionary<string, string>();

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return s_values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            s_values[key] = value;
        }

        public static void DeleteKey(string key)
        {
            s_values.Remove(key);
        }

        public static void DeleteAll()
        {
            s_values.Clear();
        }

        public static void Save()
        {
        }
    }
}
