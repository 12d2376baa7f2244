// Stand-in for the Unity engine (UnityEngine): the frame loop. This class is the stand-in's own
// (Unity has no such public class): the program's start and the tests drive frames through it.
using System;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        private static readonly Stopwatch FrameClock = Stopwatch.StartNew();
        private static bool _inFrame;

        public static bool IsQuitting { get; internal set; }

        // One frame with the real time since the previous frame (at most 0.1 s).
        public static void RunFrame()
        {
            float dt = (float)FrameClock.Elapsed.TotalSeconds;
            RunFrame(Math.Min(dt, Time.maximumDeltaTime));
        }

        // One frame of the given length (for tests).
        public static void RunFrame(float deltaTime)
        {
            if (_inFrame) throw new InvalidOperationException("PlayerLoop.RunFrame is not reentrant.");
            _inFrame = true;
            FrameClock.Restart();
            try
            {
                Time.Advance(deltaTime);
                LevelLoader.CompletePending();
                RunStarts();
                LevelLoader.ResumeCompleted();
                AI.NavMeshAgent.StepAll(Time.deltaTime);   // agents move before Update
                RunMessage("Update");
                CoroutineScheduler.RunPhase(false);
                Animator.StepAll(Time.deltaTime);          // animation runs between Update and LateUpdate
                RunMessage("LateUpdate");
                CoroutineScheduler.RunPhase(true);
                Lifecycle.ProcessPendingDestroys();
            }
            finally
            {
                _inFrame = false;
            }
        }

        // Runs frames until the condition holds (checked before each frame) or the timeout passes.
        // fixedStep 0: real-time frames and a wall-clock timeout; otherwise game-time steps and timeout.
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds, float fixedStep = 0f)
        {
            Stopwatch wall = Stopwatch.StartNew();
            float gameTime = 0f;
            while (true)
            {
                if (condition()) return true;
                if (fixedStep > 0f)
                {
                    if (gameTime >= timeoutSeconds) return condition();
                    RunFrame(fixedStep);
                    gameTime += fixedStep;
                }
                else
                {
                    if (wall.Elapsed.TotalSeconds >= timeoutSeconds) return condition();
                    Thread.Sleep(1);
                    RunFrame();
                }
            }
        }

        // Real-time frames at about 60 per second (or Application.targetFrameRate) until Application.Quit().
        public static void Run()
        {
            while (!IsQuitting)
            {
                Stopwatch frame = Stopwatch.StartNew();
                RunFrame();
                int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
                double left = 1.0 / fps - frame.Elapsed.TotalSeconds;
                if (left > 0) Thread.Sleep(TimeSpan.FromSeconds(left));
            }
        }

        // For tests: a fresh engine, as after a restart (objects destroyed now, clock, quit flag,
        // PlayerPrefs cache and settings dropped so that they are read again).
        public static void Reset()
        {
            Lifecycle.DestroyAll();
            CoroutineScheduler.Clear();
            Animator.ResetAll();
            AI.NavMeshAgent.ResetAll();
            LevelLoader.Reset();
            Time.Reset();
            FrameClock.Restart();
            IsQuitting = false;
            PlayerPrefs.DropCache();
            StandInSettings.Reload();
        }

        private static void RunStarts()
        {
            MonoBehaviour[] pending = Lifecycle.PendingStart.ToArray();
            Lifecycle.PendingStart.Clear();
            foreach (MonoBehaviour mb in pending)
            {
                mb._startQueued = false;
                if (mb._destroyed || mb._started) continue;
                if (!mb.isActiveAndEnabled) continue;
                mb._started = true;
                Messages.Send(mb, "Start");
            }
        }

        private static void RunMessage(string message)
        {
            foreach (MonoBehaviour mb in Lifecycle.Behaviours.ToArray())
            {
                if (mb._destroyed || !mb._started || !mb.enabled || !mb._gameObject.activeInHierarchy) continue;
                if (Messages.Has(mb, message)) Messages.Send(mb, message);
            }
        }
    }
}
