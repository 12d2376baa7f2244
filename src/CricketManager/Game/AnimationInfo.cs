/*
 * Mutable value type grouping an animation's index, name, two times and an angle; it is copied on
 * assignment.
 */
namespace CricketManager.Game
{
    public struct AnimationInfo
    {
        public int AnimationIndex;
        public string AnimationName;
        public float ActionTime;
        public float AnimationTime;
        public float Angle;
    }
}
