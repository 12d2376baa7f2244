/*
 * Holds one entry of a training queue: the player, their names and avatar, the training, and
 * whether it is running.
 */
namespace CricketManager.Game
{
    public class TrainingQueueInfo
    {
        #region Properties
        public int QueueId { get; set; }
        public int PlayerId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string AvatarUrl { get; set; }
        public string Training { get; set; }
        public bool InProgress { get; set; }
        /// <summary>
        /// Together with InProgress, gives what a countdown needs.
        /// </summary>
        public int Remain { get; set; } //In seconds
        #endregion Properties
    }
}
