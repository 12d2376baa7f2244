// Stand-in for the Unity engine (UnityEngine): only the members the project uses.
using System.Diagnostics;

namespace UnityEngine
{
    // The frame loop's clock; PlayerLoop advances it once per frame.
    public static class Time
    {
        private static readonly Stopwatch Clock = Stopwatch.StartNew();
        private static float _timeScale = 1f;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get { return (float)Clock.Elapsed.TotalSeconds; } }
        /// <summary>
        /// Both are fixed here and cannot be set, unlike Unity, where they are writable time
        /// settings.
        /// </summary>
        public static float fixedDeltaTime { get { return 0.02f; } }
        public static float maximumDeltaTime { get { return 0.1f; } }

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = value < 0f ? 0f : value; }
        }

        internal static void Advance(float unscaledStep)
        {
            frameCount++;
            unscaledDeltaTime = unscaledStep;
            unscaledTime += unscaledStep;
            deltaTime = unscaledStep * _timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
            frameCount = 0;
            _timeScale = 1f;
            Clock.Restart();
        }
    }
}
