/*
 * Runs the top-level scene flow as a three-state machine over groups of additively loaded scenes.
 * ChangeScene only records a pending group. While Running, Update unloads the active group (or
 * loads straight away on first use), waits in Unloading until every unload operation is done, then
 * loads the pending group and waits in Loading before returning to Running. Awake sets up global
 * services through CoreInitialise and queues the Boot group; the menu camera and SharedState
 * created there are exposed to scenes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using I2.Loc;
using DG.Tweening;



namespace Manager
{
    public class GameManager : MonoBehaviour
    {
        private enum ManagerState
        {
            Running,
            Unloading,
            Loading,
        };
        private ManagerState _state;
        private string[] _pendingSceneNames;
        private string[] _activeSceneNames;
        private Camera _menuCamera;
        private SharedState _sharedState;
        /// <summary>
        /// Operations started by the last StartUnload or StartLoad; Update polls all of them for
        /// isDone before moving on.
        /// </summary>
        private List<AsyncOperation> _sceneAsync;

        public virtual void Awake()
        {
            CoreInitialise();
            ChangeScene(Scenes.Boot);
        }

        void Start()
        {
            _state = ManagerState.Running;
        }

        void Update()
        {
            switch (_state)
            {
                case ManagerState.Running:
                    if (_pendingSceneNames != null)
                    {
                        // If we are starting, go to loading next.
                        if (_activeSceneNames == null)
                        {
                            StartLoad();
                        }
                        // Scenes are active, so unload them before loading the new ones.
                        else
                        {
                            StartUnload();
                        }
                    }
                    break;
                case ManagerState.Unloading:
                    // Are the async loaders all done?
                    bool unloaded = true;
                    for (int i = 0; i < _sceneAsync.Count; i++)
                    {
                        if (!_sceneAsync[i].isDone)
                        {
                            unloaded = false;
                            break;
                        }
                    }
                    // Start loading new scenes.
                    if (unloaded)
                    {
                        StartLoad();
                    }
                    break;
                case ManagerState.Loading:
                    // Are the async loaders all done?
                    bool loaded = true;
                    for (int i = 0; i < _sceneAsync.Count; i++)
                    {
                        if (!_sceneAsync[i].isDone)
                        {
                            loaded = false;
                            break;
                        }
                    }
                    // Start running the new scenes.
                    if (loaded)
                    {
                        StartRunning();
                    }
                    break;
            }
        }

        public virtual bool IsGameOnlyMode()
        {
            return false;
        }

        /// <summary>
        /// Groups are compared by array reference, so callers must pass the arrays from Scenes; a
        /// new array with the same paths counts as a change. A request made while loading or
        /// unloading replaces any earlier pending one and is picked up once the state is Running
        /// again.
        /// </summary>
        public void ChangeScene(string[] names)
        {
            // Skip a scene if already active.
            if (_activeSceneNames == names)
            {
                return;
            }

            // JobSelect is not queued here when a loading screen exists; LoadJobSelect is handed
            // to its StartFade and queues the group when called.
            if (names == Scenes.JobSelect)
            {
                if (SimpleLoadingScreen.Instance)
                {
                    SimpleLoadingScreen.Instance.StartFade(LoadJobSelect, true);
                    return;
                }
            }

            _pendingSceneNames = names;
        }

        public SharedState SharedState
        {
            get
            {
                return _sharedState;
            }
        }

        /// <summary>
        /// Relies on CoreInitialise having found the MenuCamera object.
        /// </summary>
        public void EnableMenuCamera(bool enabled)
        {
            _menuCamera.enabled = enabled;
        }

        /// <summary>
        /// Sets the pending group directly, bypassing the same-group and loading-screen checks in
        /// ChangeScene.
        /// </summary>
        public void LoadJobSelect()
        {
            _pendingSceneNames = Scenes.JobSelect;
        }

        private void StartUnload()
        {
            _sceneAsync = new List<AsyncOperation>();
            for (int i = 0; i < _activeSceneNames.Length; i++)
            {
                var op = SceneManager.UnloadSceneAsync(_activeSceneNames[i]);
                _sceneAsync.Add(op);
            }
            // Cleared here, so ChangeScene does not skip a request for the outgoing group while it
            // is unloading.
            _activeSceneNames = null;
            _state = ManagerState.Unloading;
        }

        private void StartLoad()
        {
            _sceneAsync = new List<AsyncOperation>();
            for (int i = 0; i < _pendingSceneNames.Length; i++)
            {
                var op = SceneManager.LoadSceneAsync(_pendingSceneNames[i], LoadSceneMode.Additive);
                _sceneAsync.Add(op);
            }
            // The new group counts as active as soon as loading starts, so ChangeScene skips
            // repeat requests for it from then on.
            _activeSceneNames = _pendingSceneNames;
            _pendingSceneNames = null;
            _state = ManagerState.Loading;
        }

        private void StartRunning()
        {
            _state = ManagerState.Running;
        }

        /// <summary>
        /// Save, bonus and stat managers are created before SharedState, whose constructor may load
        /// the save, and the language is set last so it can read the save options. The Cutscenes
        /// scene is loaded additively only when no CutsceneManager exists yet.
        /// </summary>
        public void CoreInitialise()
        {
            LiveStreamManager.Init();

            // Initialize DOTween (needs to be done before everything else)
            DOTween.Init();

            // Create global game objects.
            SaveManager.CreateSaveManager();
            BonusState.CreateBonusState();
            StatManager.CreateStatManager();

            _sharedState = new SharedState(IsGameOnlyMode());

            // Cameras that always exist.
            GameObject menuCameraObject = GameObject.Find("MenuCamera");
            if (menuCameraObject == null)
            {
                Debug.LogError("Cannot find scene object \"MenuCamera\"");
            }
            else
            {
                _menuCamera = menuCameraObject.GetComponent<Camera>();
            }

            if (CutsceneManager.Instance == null)
            {
                SceneManager.LoadSceneAsync("Scenes/GameExtra/Cutscenes", LoadSceneMode.Additive);
            }
            
            LanguageManager.SetLanguageFromSave();
        }
    }
}
