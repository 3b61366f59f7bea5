// Stand-in for the Unity engine (UnityEngine.dll): audio sources and clips. Nothing is heard;
// a source keeps what it was told to play, as the device would have played it. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
    }

    public sealed class AudioSource : Behaviour
    {
        /// <summary>Every clip any source has played, in order.</summary>
        internal static readonly List<string> played = new List<string>();

        public AudioClip clip { get; set; }

        public bool loop { get; set; }

        public bool mute { get; set; }

        public void Play()
        {
            if (!mute && clip != null)
            {
                played.Add(clip.name);
            }
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (!mute && clip != null)
            {
                played.Add(clip.name);
            }
        }
    }
}
