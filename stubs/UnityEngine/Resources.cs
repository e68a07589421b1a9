// Stand-in for the Unity engine (UnityEngine): not the real engine; just what the game code calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    // Only the few prefabs a job needs ship, as data under Resources/ (component name -> field
    // values); any other asset is not written, so its load finds nothing, as for a missing asset.
    public static class Resources
    {
        // Assets handed in by the host and prefabs already built from their files.
        static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();

        // Host side: a test hands in an asset built in code, as the project's file would hold it.
        public static void AddAsset(string path, Object asset)
        {
            s_assets[path] = asset;
        }

        public static Object Load(string path)
        {
            path = path.Replace('\\', '/');
            Object loaded;
            if (s_assets.TryGetValue(path, out loaded) && loaded != null)
            {
                return loaded;
            }
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file))
            {
                return null;
            }
            GameObject asset = new GameObject(Path.GetFileName(path), false);
            asset.m_isAsset = true;
            Object.DontDestroyOnLoad(asset);
            foreach (KeyValuePair<string, JToken> component in JObject.Parse(File.ReadAllText(file)))
            {
                Type type = FindType(component.Key);
                JsonConvert.PopulateObject(component.Value.ToString(), asset.AddComponent(type));
            }
            s_assets[path] = asset;
            return asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return new ResourceRequest(Load(path));
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return new ResourceRequest(Load<T>(path));
        }

        static Type FindType(string name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(name);
                if (type != null)
                {
                    return type;
                }
            }
            throw new ArgumentException("No component type " + name);
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        readonly Object m_asset;

        internal ResourceRequest(Object asset)
        {
            m_asset = asset;
        }

        public Object asset
        {
            get { return m_asset; }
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
