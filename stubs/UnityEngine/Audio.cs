// Stand-in for the Unity engine (UnityEngine): only the members the project uses.
// Nothing is played: sources keep their values.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        private bool _playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool ignoreListenerVolume { get; set; }
        public float spatialBlend { get; set; }
        public float time { get; set; }

        // Placeholder clips have no length, so only a looping clip keeps "playing".
        public bool isPlaying { get { return _playing && loop && clip != null; } }

        public void Play() { _playing = true; }
        public void Stop() { _playing = false; time = 0f; }
        public void Pause() { _playing = false; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public sealed class AudioListener : Behaviour
    {
        private static float _volume = 1f;

        public static float volume { get { return _volume; } set { _volume = value; } }
        public static bool pause { get; set; }
    }
}
