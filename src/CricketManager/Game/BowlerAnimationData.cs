/*
 * Value type holding three integer animation indices, each zero by default.
 */
namespace CricketManager.Game
{
    public struct BowlerAnimationData
    {
        public int IdleIndex { get; set; }

        public int ThrowIndex { get; set; }

        public int RunIndex { get; set; }
    }
}
