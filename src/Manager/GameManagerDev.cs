/*
 * Game-only variant that skips queuing the Boot scenes and makes SharedState load the save itself.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Manager
{
    public class GameManagerDev : GameManager
    {
        public override void Awake()
        {
            CoreInitialise();
        }
        public override bool IsGameOnlyMode()
        {
            return true;
        }
    }
}
