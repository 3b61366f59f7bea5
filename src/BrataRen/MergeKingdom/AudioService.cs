using BrataRen.Framework.Services;
using UnityEngine;

namespace BrataRen.MergeKingdom
{
    /// <summary>
    /// Plays the game's sounds: effects by clip id from Resources/audio, and the music. Effects and
    /// music are muted apart.
    /// </summary>
    public class AudioService : IService
    {
        private AudioSource effects;
        private AudioSource music;

        public void Awake()
        {
            GameObject root = new GameObject("AudioService");
            effects = root.AddComponent<AudioSource>();
            music = root.AddComponent<AudioSource>();
            music.loop = true;
        }

        public void Start()
        {
        }

        /// <summary>
        /// A looping effect plays on a source of its own; volume and pitch are not used by the
        /// sound stand-in.
        /// </summary>
        public void PlayEffect(string clipId, float volume = 1, float pitch = 1, bool loop = false)
        {
            AudioClip clip = Resources.Load<AudioClip>("audio/" + clipId);
            if (loop)
            {
                AudioSource source = effects.gameObject.AddComponent<AudioSource>();
                source.mute = effects.mute;
                source.clip = clip;
                source.loop = true;
                source.Play();
            }
            else
            {
                effects.PlayOneShot(clip, volume);
            }
        }

        public bool IsMuted()
        {
            return effects.mute;
        }

        public bool IsMusicMuted()
        {
            return music.mute;
        }

        public void ToggleAudio()
        {
            bool mute = !IsMuted();
            foreach (AudioSource source in effects.gameObject.GetComponentsInChildren<AudioSource>(true))
            {
                if (source != music)
                {
                    source.mute = mute;
                }
            }
        }

        public void ToggleMusic()
        {
            music.mute = !music.mute;
        }
    }
}
