/*
 * Bundles a user's base, profile and team info with an in-game flag.
 */
namespace CricketManager.Game
{
    public class UserInfo : DataControllerItem
    {
        #region Properties
        public BaseUserInfo BaseInfo { get; set; }
        public ProfileUserInfo ProfileUserInfo { get; set; }
        public TeamInfo TeamInfo { get; set; }
        public bool IsInGame { get; set; }
        #endregion Properties

        /// <summary>
        /// Cuts the name to at most characterCount characters. For a nine-letter name, 4 gives the
        /// first four letters and 20 gives the whole name. A negative count makes Substring throw,
        /// and a null BaseInfo or DisplayName throws a null reference error.
        /// </summary>
        public string GetShortenedName(int characterCount)
        {
            return BaseInfo.DisplayName.Substring(0, characterCount < BaseInfo.DisplayName.Length ? characterCount : BaseInfo.DisplayName.Length);
        }
    }
}
