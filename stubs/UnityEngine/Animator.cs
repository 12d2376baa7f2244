// Stand-in for the Unity engine (UnityEngine): only the members the project uses.
// There are no animator controllers or clips to play. An Animator keeps its parameters (the ones
// set so far) and runs a small state machine of its own, advanced by the frame loop after Update:
// - it starts in the resting state (standInIdleStateName, "Idle Tree" unless changed);
// - Play(name[, layer, normalizedTime]) makes the current state that name at once;
// - a trigger set with SetTrigger is taken at the next step: the current state becomes the state
//   named after the trigger, from normalizedTime 0;
// - normalizedTime advances by deltaTime * speed each frame (every clip is 1 second long);
// - a state entered by a trigger, or played other than the resting one, holds at its end for one
//   step once normalizedTime reaches 1, then the animator goes back to the resting state;
// - a float parameter whose name contains "curve" is driven by the animation, as clip curves do:
//   it reads the current state's normalizedTime (clamped to 0..1) in such a played state, else 0.
// State hashes: fullPathHash = StringToHash("Base Layer." + name), shortNameHash = StringToHash(name).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public int nameHash { get { return Animator.StringToHash(name); } }
        public AnimatorControllerParameterType type { get; set; }
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
        public bool defaultBool { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal string _name;

        public int fullPathHash { get; internal set; }
        public int shortNameHash { get; internal set; }
        public int nameHash { get { return fullPathHash; } }
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public float speed { get; internal set; }
        /// <summary>
        /// speedMultiplier is fixed at 1 in this stub, while Unity returns the state's speed
        /// multiplier value; tagHash below is fixed at 0, while Unity hashes the state's tag.
        /// </summary>
        public float speedMultiplier { get { return 1f; } }
        public int tagHash { get { return 0; } }
        public bool loop { get; internal set; }

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == fullPathHash || hash == shortNameHash;
        }

        /// <summary>
        /// Always false in this stub, because no state has a tag; Unity compares the given name
        /// with the current state's tag.
        /// </summary>
        public bool IsTag(string tag) { return false; }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
        public float weight { get; internal set; }
    }

    public class Motion : Object
    {
        internal Motion() { }
    }

    public sealed class AnimationClip : Motion
    {
        public AnimationClip() { length = 1f; frameRate = 60f; }
        public float length { get; set; }
        public float frameRate { get; set; }
        public bool isLooping { get; set; }
        public bool legacy { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        private AnimationClip[] _clips = new AnimationClip[0];

        public AnimationClip[] animationClips
        {
            get { return _clips; }
            set { _clips = value ?? new AnimationClip[0]; }
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        private const string BaseLayer = "Base Layer.";

        // Every Animator made (by AddComponent or Instantiate), for the frame loop's step.
        private static readonly List<Animator> Live = new List<Animator>();

        // Stand-in only: the state an animator starts in and goes back to after a played state
        // (PlayerLoop.Reset sets it back to "Idle Tree").
        public static string standInIdleStateName = "Idle Tree";

        private sealed class Parameter
        {
            public AnimatorControllerParameterType Type;
            public float Float;
            public int Int;
            public bool Bool;
        }

        [NonSerialized] private readonly Dictionary<string, Parameter> _parameters = new Dictionary<string, Parameter>();
        [NonSerialized] private readonly List<string> _order = new List<string>();
        [NonSerialized] private readonly List<string> _pendingTriggers = new List<string>();
        [NonSerialized] private readonly Dictionary<string, AnimationClip> _clips = new Dictionary<string, AnimationClip>();
        [NonSerialized] private string _state;
        [NonSerialized] private float _normalizedTime;
        [NonSerialized] private bool _played;
        [NonSerialized] private bool _heldAtEnd;

        public Animator()
        {
            _state = standInIdleStateName;
            Live.Add(this);
        }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool applyRootMotion { get; set; }
        public float speed { get; set; } = 1f;
        public AnimatorUpdateMode updateMode { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        /// <summary>
        /// Root-motion deltas are fixed at zero and identity in this stub, while Unity reports how
        /// far the last evaluated frame moved and turned the object.
        /// </summary>
        public Vector3 deltaPosition { get { return Vector3.zero; } }
        public Quaternion deltaRotation { get { return Quaternion.identity; } }
        /// <summary>
        /// layerCount is fixed at 1 here, while Unity counts the controller's layers; isInitialized
        /// is always true here, while Unity gives false before the animator has bound to a
        /// controller.
        /// </summary>
        public int layerCount { get { return 1; } }
        public bool isInitialized { get { return true; } }
        public bool hasBoundPlayables { get { return true; } }

        // Unity's hash of a state or parameter name (a CRC-32 of its text).
        public static int StringToHash(string name)
        {
            if (name == null) return 0;
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return unchecked((int)~crc);
        }

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                List<AnimatorControllerParameter> list = new List<AnimatorControllerParameter>();
                foreach (string name in _order)
                {
                    Parameter p = _parameters[name];
                    list.Add(new AnimatorControllerParameter
                    {
                        name = name,
                        type = p.Type,
                        defaultFloat = p.Float,
                        defaultInt = p.Int,
                        defaultBool = p.Bool
                    });
                }
                return list.ToArray();
            }
        }

        public int parameterCount { get { return _order.Count; } }

        private Parameter Param(string name, AnimatorControllerParameterType type)
        {
            Parameter p;
            if (!_parameters.TryGetValue(name ?? string.Empty, out p))
            {
                p = new Parameter { Type = type };
                _parameters[name ?? string.Empty] = p;
                _order.Add(name ?? string.Empty);
            }
            else
            {
                p.Type = type;
            }
            return p;
        }

        private static bool IsCurve(string name)
        {
            return name != null && name.IndexOf("curve", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public void SetFloat(string name, float value) { Param(name, AnimatorControllerParameterType.Float).Float = value; }

        // Damped: moves toward the value by deltaTime / dampTime of the way.
        public void SetFloat(string name, float value, float dampTime, float deltaTime)
        {
            Parameter p = Param(name, AnimatorControllerParameterType.Float);
            if (dampTime <= 0f) { p.Float = value; return; }
            p.Float = Mathf.Lerp(p.Float, value, deltaTime / dampTime);
        }

        public float GetFloat(string name)
        {
            if (IsCurve(name))
            {
                Param(name, AnimatorControllerParameterType.Float);
                return _played ? Mathf.Clamp01(_normalizedTime) : 0f;
            }
            Parameter p;
            return _parameters.TryGetValue(name ?? string.Empty, out p) ? p.Float : 0f;
        }

        public void SetInteger(string name, int value) { Param(name, AnimatorControllerParameterType.Int).Int = value; }

        public int GetInteger(string name)
        {
            Parameter p;
            return _parameters.TryGetValue(name ?? string.Empty, out p) ? p.Int : 0;
        }

        public void SetBool(string name, bool value) { Param(name, AnimatorControllerParameterType.Bool).Bool = value; }

        public bool GetBool(string name)
        {
            Parameter p;
            return _parameters.TryGetValue(name ?? string.Empty, out p) && p.Bool;
        }

        public void SetTrigger(string name)
        {
            Param(name, AnimatorControllerParameterType.Trigger).Bool = true;
            if (!_pendingTriggers.Contains(name)) _pendingTriggers.Add(name);
        }

        public void ResetTrigger(string name)
        {
            Param(name, AnimatorControllerParameterType.Trigger).Bool = false;
            _pendingTriggers.Remove(name);
        }

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }

        public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }

        /// <summary>
        /// The layer argument is ignored in this stub, so every call changes the one state machine;
        /// Unity plays the state on the given layer.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            string shortName = ShortName(stateName);
            bool same = shortName == _state;
            _state = shortName;
            if (!float.IsNegativeInfinity(normalizedTime)) _normalizedTime = normalizedTime;
            else if (!same) _normalizedTime = 0f;
            _played = shortName != standInIdleStateName;
            _heldAtEnd = false;
        }

        /// <summary>
        /// The transition duration is ignored in this stub, so the state switches at once as with
        /// Play; Unity blends from the old state to the new one over that duration.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration) { Play(stateName, -1, float.NegativeInfinity); }

        public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime) { Play(stateName, layer, normalizedTime); }

        public void Rebind()
        {
            _state = standInIdleStateName;
            _normalizedTime = 0f;
            _played = _heldAtEnd = false;
            _pendingTriggers.Clear();
        }

        private static string ShortName(string stateName)
        {
            if (stateName == null) return string.Empty;
            if (stateName.StartsWith(BaseLayer)) return stateName.Substring(BaseLayer.Length);
            return stateName;
        }

        private AnimationClip ClipOf(string state)
        {
            AnimationClip clip;
            if (!_clips.TryGetValue(state, out clip))
            {
                clip = new AnimationClip { name = state };
                _clips[state] = clip;
            }
            return clip;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo
            {
                _name = _state,
                fullPathHash = StringToHash(BaseLayer + _state),
                shortNameHash = StringToHash(_state),
                normalizedTime = _normalizedTime,
                length = 1f,
                speed = speed,
                loop = !_played
            };
        }

        /// <summary>
        /// The result is always an empty state info in this stub, because it has no transitions;
        /// Unity describes the destination state while a transition runs.
        /// </summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }

        /// <summary>
        /// Always false in this stub, unlike Unity, where it is true while a transition is under
        /// way on that layer.
        /// </summary>
        public bool IsInTransition(int layerIndex) { return false; }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return new[] { new AnimatorClipInfo { clip = ClipOf(_state), weight = 1f } };
        }

        public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex) { return new AnimatorClipInfo[0]; }

        /// <summary>
        /// The layer index is ignored in this stub and "Base Layer" is always returned; Unity
        /// returns the name of the indexed layer.
        /// </summary>
        public string GetLayerName(int layerIndex) { return "Base Layer"; }

        // Evaluates the state machine by deltaTime seconds (also called once a frame by the loop).
        public void Update(float deltaTime)
        {
            if (_pendingTriggers.Count > 0)
            {
                string trigger = _pendingTriggers[0];
                _pendingTriggers.RemoveAt(0);
                Parameter p;
                if (_parameters.TryGetValue(trigger, out p)) p.Bool = false;
                _state = ShortName(trigger);
                _normalizedTime = 0f;
                _played = _state != standInIdleStateName;
                _heldAtEnd = false;
                return;
            }
            if (_played && _normalizedTime >= 1f)
            {
                if (!_heldAtEnd) { _heldAtEnd = true; return; }
                _state = standInIdleStateName;
                _normalizedTime = 0f;
                _played = _heldAtEnd = false;
                return;
            }
            _normalizedTime += deltaTime * speed;
            if (_played && _normalizedTime >= 1f) _heldAtEnd = true;
        }

        // Called by the frame loop after Update and the coroutines that follow it.
        internal static void StepAll(float deltaTime)
        {
            Live.RemoveAll(a => a._destroyed);
            foreach (Animator a in Live.ToArray())
            {
                if (a._destroyed || a._gameObject == null || !a.isActiveAndEnabled) continue;
                a.Update(a.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : deltaTime);
            }
        }

        internal static void ResetAll()
        {
            Live.Clear();
            standInIdleStateName = "Idle Tree";
        }
    }
}
