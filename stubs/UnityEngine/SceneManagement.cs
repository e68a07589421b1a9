// Stand-in for the Unity engine (UnityEngine.SceneManagement): not the real engine; just what the game code calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Done on the frame after it was asked for.
    public class AsyncOperation : YieldInstruction
    {
        internal Action m_onComplete;

        public bool isDone { get; private set; }

        internal AsyncOperation()
        {
            EngineLoop.QueueOperation(this);
        }

        internal void Complete()
        {
            isDone = true;
            if (m_onComplete != null)
            {
                m_onComplete();
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        readonly int m_Handle;

        internal Scene(int handle)
        {
            m_Handle = handle;
        }

        public string name
        {
            get
            {
                SceneManager.SceneData data = SceneManager.Get(m_Handle);
                return data == null ? null : data.Name;
            }
        }

        public string path
        {
            get
            {
                SceneManager.SceneData data = SceneManager.Get(m_Handle);
                return data == null ? null : data.Path;
            }
        }

        public bool isLoaded
        {
            get
            {
                SceneManager.SceneData data = SceneManager.Get(m_Handle);
                return data != null && data.Loaded;
            }
        }

        public bool IsValid()
        {
            return SceneManager.Get(m_Handle) != null;
        }

        internal int handle
        {
            get { return m_Handle; }
        }
    }

    // Scenes are not written, so a loaded scene is blank; unloading destroys what was made in it.
    public static class SceneManager
    {
        internal sealed class SceneData
        {
            public int Handle;
            public string Path;
            public bool Loaded;

            public string Name
            {
                get
                {
                    int slash = Path.LastIndexOf('/');
                    return slash < 0 ? Path : Path.Substring(slash + 1);
                }
            }
        }

        internal const int DontDestroyOnLoadHandle = 1;
        const string FirstScenePath = "Scenes/Main";

        static readonly List<SceneData> s_scenes = new List<SceneData>();
        static SceneData s_dontDestroyOnLoad;
        static int s_nextHandle;
        static int s_active;

        static SceneManager()
        {
            Reset();
        }

        internal static int ActiveHandle
        {
            get { return s_active; }
        }

        internal static void Reset()
        {
            s_scenes.Clear();
            s_dontDestroyOnLoad = new SceneData { Handle = DontDestroyOnLoadHandle, Path = "DontDestroyOnLoad", Loaded = true };
            s_nextHandle = DontDestroyOnLoadHandle + 1;
            SceneData first = new SceneData { Handle = s_nextHandle++, Path = FirstScenePath, Loaded = true };
            s_scenes.Add(first);
            s_active = first.Handle;
        }

        internal static SceneData Get(int handle)
        {
            if (handle == DontDestroyOnLoadHandle)
            {
                return s_dontDestroyOnLoad;
            }
            foreach (SceneData data in s_scenes)
            {
                if (data.Handle == handle)
                {
                    return data;
                }
            }
            return null;
        }

        // A loaded scene of that path or last part comes first, then one still loading.
        static SceneData Find(string name)
        {
            SceneData found = null;
            foreach (SceneData data in s_scenes)
            {
                if (data.Path == name || data.Name == name)
                {
                    if (data.Loaded)
                    {
                        return data;
                    }
                    found = found ?? data;
                }
            }
            return found;
        }

        public static bool SetActiveScene(Scene scene)
        {
            SceneData data = Get(scene.handle);
            if (data == null || !data.Loaded || data == s_dontDestroyOnLoad)
            {
                return false;
            }
            s_active = data.Handle;
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            SceneData data = Find(name);
            return new Scene(data == null ? 0 : data.Handle);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            LoadSceneAsync(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            // Any name starts a load here and gives a blank scene, whereas Unity logs an error and
            // returns null for a scene that is not in the build.
            SceneData data = new SceneData { Handle = s_nextHandle++, Path = sceneName };
            s_scenes.Add(data);
            AsyncOperation op = new AsyncOperation();
            op.m_onComplete = () =>
            {
                if (!s_scenes.Contains(data))
                {
                    return;
                }
                data.Loaded = true;
                if (mode == LoadSceneMode.Single)
                {
                    foreach (SceneData other in s_scenes.ToArray())
                    {
                        if (other != data)
                        {
                            Unload(other);
                        }
                    }
                    s_active = data.Handle;
                }
            };
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            // Unity refuses to unload the last loaded scene and gives null for it, but this stub
            // unloads it anyway, and Unload then leaves no active scene (handle 0).
            SceneData data = Find(sceneName);
            if (data == null || !data.Loaded)
            {
                return null;
            }
            data.Loaded = false;
            AsyncOperation op = new AsyncOperation();
            op.m_onComplete = () => Unload(data);
            return op;
        }

        static void Unload(SceneData data)
        {
            s_scenes.Remove(data);
            data.Loaded = false;
            foreach (GameObject go in EngineLoop.AllGameObjects())
            {
                if (go.m_scene == data.Handle && go.transform.parent == null)
                {
                    EngineLoop.DestroyNow(go);
                }
            }
            if (s_active == data.Handle)
            {
                s_active = 0;
                foreach (SceneData other in s_scenes)
                {
                    if (other.Loaded)
                    {
                        s_active = other.Handle;
                        break;
                    }
                }
            }
        }
    }
}
