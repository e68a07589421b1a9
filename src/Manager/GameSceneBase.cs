/*
 * Base for scene behaviours that need the GameManager. Awake looks one up and, when none exists,
 * loads the PlayGameOnly scenes additively so a gameplay scene can run on its own. SharedState
 * links to a GameManagerDev on first access if no manager was found, logging an error when that
 * lookup fails.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Manager
{
    public class GameSceneBase : MonoBehaviour
    {
        GameManager _gameManager;

        public GameManager GameManager
        {
            get
            {
                return _gameManager;
            }
        }

        public SharedState SharedState
        {
            get
            {
                // Game-only mode?
                if (_gameManager == null)
                {
                    LinkStandAlonePatch();
                }
                return _gameManager.SharedState;
            }
        }

        public virtual void Awake()
        {
            _gameManager = FindObjectOfType<GameManager>();

            // No game manager - run patch routine.
            if (_gameManager == null)
            {
                Debug.Log("Patching for game-only mode.");

                // Load additional scenes absent in the boot route.
                for (int i = 0; i < Scenes.PlayGameOnly.Length; i++)
                {
                    // LoadScene in Additive mode adds each scene alongside the current one instead
                    // of replacing it.
                    SceneManager.LoadScene(Scenes.PlayGameOnly[i], LoadSceneMode.Additive);
                }
            }
            else
            {
                Debug.Log(gameObject.name + " has found the game manager - " + _gameManager.gameObject.name);
            }
        }

        protected void LinkStandAlonePatch()
        {
            _gameManager = FindObjectOfType<GameManagerDev>();
            if (_gameManager == null)
            {
                Debug.LogError("Stand-alone patch failed.");
            }
            else
            {
                Debug.Log("Applied Stand-alone Patch.");
            }
        }
    }
}
