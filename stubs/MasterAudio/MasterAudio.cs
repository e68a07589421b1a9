// Stand-in for Master Audio (DarkTonic.MasterAudio): not the real plug-in; just what the game code calls.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    // Plays nothing. Sound groups and buses are set up in the mixer's scene asset, which is not here, so
    // no group exists and every play answers "not played". Volumes and the playlist started are kept.
    public static class MasterAudio
    {
        static readonly List<AudioSource> s_sources = new List<AudioSource>();

        public static float MasterVolumeLevel { get; set; } = 1f;
        public static float PlaylistMasterVolume { get; set; } = 1f;
        public static bool AppIsShuttingDown { get; private set; }
        public static List<AudioSource> MasterAudioSources { get { return s_sources; } }

        public static bool SoundGroupExists(string sType)
        {
            return false;
        }

        public static PlaySoundResult PlaySound(string sType)
        {
            return null;
        }

        public static bool PlaySoundAndForget(string sType, float volumePercentage = 1f)
        {
            return false;
        }

        public static bool PlaySound3DAtVector3AndForget(string sType, Vector3 sourcePosition)
        {
            return false;
        }

        public static bool PlaySound3DFollowTransformAndForget(string sType, Transform sourceTrans)
        {
            return false;
        }

        public static void StopAllOfSound(string sType)
        {
        }

        public static void StopAllSoundsOfTransform(Transform sourceTrans)
        {
        }

        public static void StopMixer()
        {
        }

        public static void StopBus(string busName)
        {
        }

        public static void MuteBus(string busName)
        {
        }

        public static void UnmuteBus(string busName)
        {
        }

        public static void PauseBus(string busName)
        {
        }

        public static void UnpauseBus(string busName)
        {
        }

        public static void FadeBusToVolume(string busName, float newVolume, float fadeTime, System.Action completionCallback = null, bool willStopAfterFade = false, bool willResetVolumeAfterFade = false)
        {
        }

        // Playlist calls act on the first playlist controller in the scene, as with a single controller.
        public static void StartPlaylist(string playlistName)
        {
            PlaylistController controller = First();
            if (controller != null)
            {
                controller.StartPlaylist(playlistName);
            }
        }

        public static void StopPlaylist()
        {
        }

        public static void PausePlaylist()
        {
        }

        public static void UnpausePlaylist()
        {
        }

        static PlaylistController First()
        {
            List<PlaylistController> instances = PlaylistController.Instances;
            if (instances.Count == 0)
            {
                Debug.LogError("There is no Playlist Controller in the scene.");
                return null;
            }
            return instances[0];
        }
    }
}
