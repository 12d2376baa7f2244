// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// Sign-in through Facebook and Google. The stand-in cannot ask Facebook or Google whose token
    /// it is handed, so the token string stands for the account: it is kept as the user's
    /// facebookId / googleId, and the same token signs in to the same user again.
    /// </summary>
    internal sealed partial class RpcHandlers
    {
        /// <summary>
        /// auth-by-facebook {facebookAccessToken, apiAccessToken, deviceId, deviceType,
        /// pushRegistrationId, userToken}: the user of that Facebook account; else the account is
        /// joined to the user of userToken (else of the device, else a new one).
        /// </summary>
        private JsonObject AuthByFacebook(RpcContext context)
        {
            return SocialSignIn(context, context.Param("facebookAccessToken"), LoginMethods.Facebook);
        }

        /// <summary>
        /// auth-by-google {googleId (the Play Games id token), apiAccessToken, deviceId, deviceType,
        /// pushRegistrationId, userToken}: as auth-by-facebook, for a Google account.
        /// </summary>
        private JsonObject AuthByGoogle(RpcContext context)
        {
            return SocialSignIn(context, context.Param("googleId"), LoginMethods.Google);
        }

        private static JsonObject SocialSignIn(RpcContext context, string account, string loginMethod)
        {
            if (string.IsNullOrEmpty(account))
                throw new RpcException("No account token");

            bool facebook = loginMethod == LoginMethods.Facebook;
            string deviceId = context.Param("deviceId");
            UserRecord user = context.State.FindUserWhere(u => (facebook ? u.FacebookId : u.GoogleId) == account)
                ?? context.State.FindUserByToken(context.Param("userToken"))
                ?? context.State.FindUserByDevice(deviceId)
                ?? context.State.CreateUser(deviceId);
            if (facebook)
                user.FacebookId = account;
            else
                user.GoogleId = account;
            user.LoginMethod = loginMethod;
            context.State.BindDevice(user, deviceId);
            return SignIn(context, user);
        }
    }
}
