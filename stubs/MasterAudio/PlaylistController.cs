// Stand-in for Master Audio (DarkTonic.MasterAudio): not the real plug-in; just what the game code calls.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    // Holds which playlist was started; the songs are assets that are not here, so none sounds.
    public class PlaylistController : MonoBehaviour
    {
        static readonly List<PlaylistController> s_instances = new List<PlaylistController>();

        public static List<PlaylistController> Instances
        {
            get
            {
                s_instances.RemoveAll(c => c == null);
                return s_instances;
            }
        }

        public bool ControllerIsReady { get; private set; }
        public string PlaylistName { get; private set; }

        public static PlaylistController InstanceByName(string playlistControllerName)
        {
            return Instances.Find(c => c.name == playlistControllerName);
        }

        void OnEnable()
        {
            if (!s_instances.Contains(this))
            {
                s_instances.Add(this);
            }
        }

        void OnDisable()
        {
            s_instances.Remove(this);
        }

        void Start()
        {
            ControllerIsReady = true;
        }

        public void PlayRandomSong()
        {
        }

        internal void StartPlaylist(string playlistName)
        {
            PlaylistName = playlistName;
        }
    }
}
