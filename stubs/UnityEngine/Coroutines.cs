// Stand-in for the Unity engine (UnityEngine): only the members the project uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    // What a coroutine may wait on besides the engine's own yield types (e.g. a WWW).
    internal interface IYieldDone
    {
        bool isDone { get; }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting { get { return !_predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting { get { return _predicate(); } }
    }

    public class AsyncOperation : YieldInstruction, IYieldDone
    {
        internal bool _isDone;
        public bool isDone { get { return _isDone; } }
        /// <summary>
        /// Progress is only ever 0 or 1 here, unlike Unity, which reports fractional progress while
        /// loading. The priority and allowSceneActivation values are stored but never read in the
        /// code shown, whereas Unity holds a scene load at 0.9 progress while allowSceneActivation
        /// is false.
        /// </summary>
        public float progress { get { return _isDone ? 1f : 0f; } }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;

        internal static AsyncOperation Done() { return new AsyncOperation { _isDone = true }; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { NextFrame, Seconds, EndOfFrame, Routine, Custom, Done }

        internal readonly MonoBehaviour _owner;
        internal readonly IEnumerator _routine;
        internal readonly string _methodName;
        internal Coroutine _nestedParent;
        internal bool _finished;
        internal Wait _wait;
        internal object _waitOn;
        internal float _resumeAt;
        internal int _stepFrame;
        internal bool _steppedAtEndOfFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            _owner = owner;
            _routine = routine;
            _methodName = methodName;
        }
    }

    // Runs coroutines: each resumes in the frame phase that its yielded value asks for.
    internal static class CoroutineScheduler
    {
        private static readonly List<Coroutine> Running = new List<Coroutine>();
        private static readonly Dictionary<Type, PropertyInfo> IsDoneProperties = new Dictionary<Type, PropertyInfo>();
        private static bool _inEndOfFrame;

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (owner._gameObject == null || !owner._gameObject.activeInHierarchy || owner._destroyed)
            {
                Debug.LogError(string.Format("Coroutine couldn't be started because the the game object '{0}' is inactive!", owner.name));
                return null;
            }
            return StartInternal(owner, routine, methodName, null);
        }

        private static Coroutine StartInternal(MonoBehaviour owner, IEnumerator routine, string methodName, Coroutine nestedParent)
        {
            Coroutine c = new Coroutine(owner, routine, methodName) { _nestedParent = nestedParent };
            Running.Add(c);
            Step(c);
            return c;
        }

        // Runs the coroutine to its next yield.
        private static void Step(Coroutine c)
        {
            while (!c._finished)
            {
                c._stepFrame = Time.frameCount;
                c._steppedAtEndOfFrame = _inEndOfFrame;
                bool more;
                try
                {
                    more = c._routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, c._owner);
                    more = false;
                }
                if (c._finished) return; // stopped from inside its own step
                if (!more) { Finish(c); return; }
                if (!SetWait(c, c._routine.Current)) return;
            }
        }

        // Returns true when the coroutine can go on at once (a nested routine that already ended).
        private static bool SetWait(Coroutine c, object y)
        {
            c._waitOn = y;
            if (y == null) c._wait = Coroutine.Wait.NextFrame;
            else if (y is WaitForSeconds) { c._wait = Coroutine.Wait.Seconds; c._resumeAt = Time.time + ((WaitForSeconds)y)._seconds; }
            else if (y is WaitForEndOfFrame) c._wait = Coroutine.Wait.EndOfFrame;
            else if (y is Coroutine) c._wait = Coroutine.Wait.Routine;
            else if (y is CustomYieldInstruction) c._wait = Coroutine.Wait.Custom;
            else if (y is IYieldDone || IsDoneProperty(y.GetType()) != null) c._wait = Coroutine.Wait.Done;
            else if (y is IEnumerator)
            {
                Coroutine child = StartInternal(c._owner, (IEnumerator)y, null, c);
                if (child._finished) return true;
                c._wait = Coroutine.Wait.Routine;
                c._waitOn = child;
            }
            else c._wait = Coroutine.Wait.NextFrame;
            return false;
        }

        /// <summary>
        /// A yielded object of any type with a public readable bool isDone is waited on until that
        /// property is true. Unity does not do this for an arbitrary type: it resumes such a yield
        /// on the next frame.
        /// </summary>
        private static PropertyInfo IsDoneProperty(Type type)
        {
            PropertyInfo p;
            if (!IsDoneProperties.TryGetValue(type, out p))
            {
                p = type.GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
                if (p != null && (p.PropertyType != typeof(bool) || !p.CanRead)) p = null;
                IsDoneProperties[type] = p;
            }
            return p;
        }

        private static bool IsDone(object o)
        {
            IYieldDone d = o as IYieldDone;
            return d != null ? d.isDone : (bool)IsDoneProperty(o.GetType()).GetValue(o, null);
        }

        private static bool Ready(Coroutine c, bool endOfFrame)
        {
            if (c._wait == Coroutine.Wait.EndOfFrame)
                return endOfFrame && !(c._stepFrame == Time.frameCount && c._steppedAtEndOfFrame);
            if (endOfFrame || c._stepFrame >= Time.frameCount) return false;
            switch (c._wait)
            {
                case Coroutine.Wait.Seconds: return Time.time >= c._resumeAt;
                case Coroutine.Wait.Routine: return ((Coroutine)c._waitOn)._finished;
                case Coroutine.Wait.Custom: return !((CustomYieldInstruction)c._waitOn).keepWaiting;
                case Coroutine.Wait.Done: return IsDone(c._waitOn);
                default: return true;
            }
        }

        // One pass over the coroutines: after Update (endOfFrame false) or at the end of the frame.
        public static void RunPhase(bool endOfFrame)
        {
            _inEndOfFrame = endOfFrame;
            try
            {
                foreach (Coroutine c in Running.ToArray())
                {
                    if (c._finished) continue;
                    bool ready;
                    try
                    {
                        ready = Ready(c, endOfFrame);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e, c._owner);
                        Finish(c);
                        continue;
                    }
                    if (ready) Step(c);
                }
            }
            finally
            {
                _inEndOfFrame = false;
            }
        }

        // A finished level load resumes at once the coroutines waiting on it, as the engine's does:
        // they see the loaded scene before its objects' first Start and Update.
        public static void ResumeWaitingOn(AsyncOperation operation)
        {
            foreach (Coroutine w in Running.ToArray())
                if (!w._finished && w._wait == Coroutine.Wait.Done && w._waitOn == operation)
                    Step(w);
        }

        // A routine that ends by itself resumes at once the coroutines waiting on it.
        private static void Finish(Coroutine c)
        {
            Stop(c);
            foreach (Coroutine w in Running.ToArray())
                if (!w._finished && w._wait == Coroutine.Wait.Routine && w._waitOn == c
                    && w._owner._gameObject != null && w._owner._gameObject.activeInHierarchy)
                    Step(w);
        }

        private static void Stop(Coroutine c)
        {
            if (c._finished) return;
            c._finished = true;
            Running.Remove(c);
            foreach (Coroutine child in Running.ToArray())
                if (child._nestedParent == c) Stop(child);
        }

        public static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && routine._owner == owner) Stop(routine);
        }

        public static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in Running.ToArray())
                if (c._owner == owner && c._routine == routine) Stop(c);
        }

        public static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine c in Running.ToArray())
                if (c._owner == owner && c._methodName == methodName) Stop(c);
        }

        public static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in Running.ToArray())
                if (c._owner == owner) Stop(c);
        }

        public static void Clear()
        {
            foreach (Coroutine c in Running) c._finished = true;
            Running.Clear();
        }
    }
}
