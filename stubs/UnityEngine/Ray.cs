// Stand-in for the Unity engine (UnityEngine): only the members the project uses.
namespace UnityEngine
{
    public struct Ray
    {
        private Vector3 _direction;

        public Ray(Vector3 origin, Vector3 direction) : this()
        {
            this.origin = origin;
            _direction = direction.normalized;
        }

        public Vector3 origin { get; set; }

        public Vector3 direction
        {
            get { return _direction; }
            set { _direction = value.normalized; }
        }

        public Vector3 GetPoint(float distance) { return origin + _direction * distance; }

        public override string ToString() { return string.Format("Origin: {0}, Dir: {1}", origin, _direction); }
    }
}
