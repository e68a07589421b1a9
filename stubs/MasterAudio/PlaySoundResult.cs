// Stand-in for Master Audio (DarkTonic.MasterAudio): not the real plug-in; just what the game code calls.
using System;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class PlaySoundResult
    {
        public SoundGroupVariation ActingVariation { get; set; }
    }

    public class SoundGroupVariation : MonoBehaviour
    {
        public event Action SoundFinished;
    }
}
