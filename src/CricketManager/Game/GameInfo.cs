/*
 * Wraps the user's info; the parameterless constructor chains to the other one with a new
 * UserInfo.
 */
namespace CricketManager.Game
{
    public class GameInfo
    {
		public GameInfo() : this(new UserInfo()) {}

		public GameInfo(UserInfo userInfo)
        {
            UserInfo = userInfo;
        }

        public UserInfo UserInfo { get; set; }


        /// <summary>
        /// Doubled braces in the format string print literal braces, so user id 42 gives
        /// {UserId=42}.
        /// </summary>
        public override string ToString() 
        {
            return string.Format("{{UserId={0}}}", UserInfo.BaseInfo.UserId);
        }
    }
}
