/*
 * Substate for the user information screen. It needs at least three push arguments and takes the
 * friend's UserInfo from the third; that value is null if the argument is not a UserInfo.
 */
namespace CricketManager.Game
{
    public class InformationUserState : CricketSubstate<InformationUserBehaviour>
    {
        protected override void OnPush(object[] args)
        {
            base.OnPush(args);

            FriendUserInfo = args[2] as UserInfo;
        }

        public UserInfo FriendUserInfo { get; private set; }
    }
}
