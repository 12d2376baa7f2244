/*
 * Holds a user's account data: id, display name, email, online and confirmation flags,
 * registration status and login method.
 */
namespace CricketManager.Game
{
    public class BaseUserInfo : DataControllerItem
    {
        #region Properties

        public int UserId { get; set; }
        public string DisplayName { get; set; }
        public string Email { get; set; }
        public bool IsOnline { get; set; }
        public ERegistrationStatus RegistrationStatus { get; set; }
        public ELoginMethod LoginMethod { get; set; }
        public bool IsConfirmed { get; set; }
        #endregion Properties


        public BaseUserInfo()
        {
            // ELoginMethod's zero value is Email, so without this line a new instance would read
            // as an Email login instead of Empty (-1).
            LoginMethod = ELoginMethod.Empty;
        }
    }
}
