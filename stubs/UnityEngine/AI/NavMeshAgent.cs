// Stand-in for the Unity engine (UnityEngine.AI): only the members the project uses.
// There is no NavMesh: the whole world is walkable in straight lines. Each frame (before Update)
// an agent with a destination moves toward it at `speed`, turning to face its way when
// updateRotation, until it is within stoppingDistance (or on the point); it then has arrived:
// remainingDistance <= stoppingDistance and velocity zero. Paths are never pending.
// Stop() halts it until Resume() or a new destination (SetDestination resumes, since there is no
// root motion here to move a stopped agent).
using System;
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public enum ObstacleAvoidanceType
    {
        NoObstacleAvoidance = 0, LowQualityObstacleAvoidance = 1, MedQualityObstacleAvoidance = 2,
        GoodQualityObstacleAvoidance = 3, HighQualityObstacleAvoidance = 4
    }

    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }

    public class NavMeshAgent : Behaviour
    {
        private static readonly List<NavMeshAgent> Live = new List<NavMeshAgent>();

        [NonSerialized] private bool _hasPath;
        [NonSerialized] private Vector3 _destination;
        [NonSerialized] private Vector3 _velocity;
        [NonSerialized] private bool _isStopped;
        [NonSerialized] private Vector3? _simulatedPosition;

        public NavMeshAgent() { Live.Add(this); }

        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float acceleration { get; set; } = 8f;
        public float stoppingDistance { get; set; }
        public bool autoBraking { get; set; } = true;
        public bool autoRepath { get; set; } = true;
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public float baseOffset { get; set; }
        public int avoidancePriority { get; set; } = 50;
        public ObstacleAvoidanceType obstacleAvoidanceType { get; set; } = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
        public int areaMask { get; set; } = -1;

        public bool isOnNavMesh { get { return isActiveAndEnabled; } }
        public bool pathPending { get { return false; } }
        public bool hasPath { get { return _hasPath; } }
        public NavMeshPathStatus pathStatus { get { return NavMeshPathStatus.PathComplete; } }
        public bool isPathStale { get { return false; } }

        public bool isStopped
        {
            get { return _isStopped; }
            set { _isStopped = value; if (value) _velocity = Vector3.zero; }
        }

        // Where the agent is (its transform's position unless updatePosition is off).
        public Vector3 nextPosition
        {
            get { return _simulatedPosition ?? transform.position; }
            set { _simulatedPosition = value; }
        }

        public Vector3 destination
        {
            get { return _hasPath ? _destination : nextPosition; }
            set { SetDestination(value); }
        }

        public Vector3 steeringTarget { get { return destination; } }

        // Set by the project (from an animator's root motion): kept until the next step.
        public Vector3 velocity
        {
            get { return _velocity; }
            set { _velocity = value; }
        }

        public Vector3 desiredVelocity
        {
            get
            {
                if (!_hasPath || _isStopped) return Vector3.zero;
                Vector3 to = _destination - nextPosition;
                return to.magnitude <= Mathf.Max(stoppingDistance, 1e-4f) ? Vector3.zero : to.normalized * speed;
            }
        }

        // Straight-line distance; an agent that stopped at its stopping point reads exactly stoppingDistance.
        public float remainingDistance
        {
            get
            {
                if (!_hasPath) return 0f;
                float d = Vector3.Distance(nextPosition, _destination);
                return d <= stoppingDistance + 1e-4f ? Mathf.Min(d, stoppingDistance) : d;
            }
        }

        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            _destination = target;
            _hasPath = true;
            _isStopped = false;
            return true;
        }

        public void Stop()
        {
            if (!isOnNavMesh)
            {
                Debug.LogError("\"Stop\" can only be called on an active agent that has been placed on a NavMesh.");
                return;
            }
            isStopped = true;
        }

        public void Resume() { _isStopped = false; }

        public void ResetPath()
        {
            _hasPath = false;
            _velocity = Vector3.zero;
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            _simulatedPosition = null;
            _velocity = Vector3.zero;
            return true;
        }

        public void Move(Vector3 offset)
        {
            if (updatePosition) transform.position += offset;
            else _simulatedPosition = nextPosition + offset;
        }

        private void Step(float deltaTime)
        {
            if (updatePosition) _simulatedPosition = null;
            if (!_hasPath || _isStopped || deltaTime <= 0f) return;
            Vector3 from = nextPosition;
            Vector3 to = _destination - from;
            float distance = to.magnitude;
            float stopAt = Mathf.Max(stoppingDistance, 0f);
            if (distance <= stopAt)
            {
                _velocity = Vector3.zero;
                return;
            }
            Vector3 dir = to / distance;
            float travel = speed * deltaTime;
            // The last step lands exactly on the stopping point.
            Vector3 next = travel >= distance - stopAt - 1e-4f ? _destination - dir * stopAt : from + dir * travel;
            _velocity = dir * speed;
            if (updatePosition) transform.position = next;
            else _simulatedPosition = next;
            if (updateRotation)
            {
                Vector3 flat = new Vector3(dir.x, 0f, dir.z);
                if (flat.sqrMagnitude > 1e-8f) transform.rotation = Quaternion.LookRotation(flat);
            }
        }

        // Called by the frame loop before Update.
        internal static void StepAll(float deltaTime)
        {
            Live.RemoveAll(a => a._destroyed);
            foreach (NavMeshAgent a in Live.ToArray())
                if (!a._destroyed && a._gameObject != null && a.isActiveAndEnabled) a.Step(deltaTime);
        }

        internal static void ResetAll() { Live.Clear(); }
    }
}
