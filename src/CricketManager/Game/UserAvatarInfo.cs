/*
 * Describes a selectable avatar: its id, image URL, cost and whether it is the default.
 */
namespace CricketManager.Game
{
   
    public class UserAvatarInfo : DataControllerItem
    {
        public int AvatarId { get; set; }

        public string AvatarUrl { get; set; }

        public int Cost { get; set; }

        public bool IsDefault { get; set; }
    }
}
