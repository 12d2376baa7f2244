/*
 * Holds a user's account details: id, email, online state, registration status, user info and the
 * array of the user's players.
 */
namespace CricketManager.Game
{
    public class UserDetails
    {
        public int Id { get; set; }
        public string Email { get; set; }
        public bool IsOnline { get; set; }
        public UserInfo UserInfo { get; set; }
        public PlayerInfo[] Players { get; set; }
        public ERegistrationStatus RegistrationStatus { get; set; }
    }
}
