/*
 * Pool of Unity AudioSource objects, kept as a list; PopAudioSource takes one for a given clip.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CricketManager.Game
{
    public interface IAudioSourcePool
    {
        IApplicationSettings AppSettings { get; set; }

        List<AudioSource> AudioSources { get; }

        void ClearPoolAudioClips();

        AudioSource PopAudioSource(AudioClip clip);
    }
}
