// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// Sign-in, registration and logout. Every sign-in issues a new random token to the user;
    /// the reply is the auth data that DeserializeAuthData reads.
    /// </summary>
    internal sealed partial class RpcHandlers
    {
        /// <summary>
        /// auth-by-device {apiAccessToken, deviceId, deviceType, timezoneOffset}: the device's user,
        /// or, for an unknown device, a new user who has yet to register a team (NonCompletedTeam).
        /// </summary>
        private JsonObject AuthByDevice(RpcContext context)
        {
            string deviceId = context.Param("deviceId");
            if (string.IsNullOrWhiteSpace(deviceId))
                throw new RpcException("No device id");

            UserRecord user = context.State.FindUserByDevice(deviceId) ?? context.State.CreateUser(deviceId);
            return SignIn(context, user);
        }

        /// <summary>
        /// auth-by-email-data {email, password, apiAccessToken, deviceId, deviceType,
        /// pushRegistrationId, userToken}: e-mail and password must match a user.
        /// </summary>
        private JsonObject AuthByEmailData(RpcContext context)
        {
            UserRecord user = context.State.FindUserByEmail(context.Param("email"));
            string password = context.Param("password");
            if (user == null || string.IsNullOrEmpty(password) || user.Password != password)
                throw new RpcException("Wrong email or password");

            context.State.BindDevice(user, context.Param("deviceId"));
            user.LoginMethod = LoginMethods.Email;
            return SignIn(context, user);
        }

        /// <summary>
        /// register-by-email {username, email, password, confirmPassword, apiAccessToken, deviceId,
        /// deviceType, pushRegistrationId, userToken}: sets e-mail, password and name on the user
        /// of userToken (else of the device, else a new one); the team comes next.
        /// </summary>
        private JsonObject RegisterByEmail(RpcContext context)
        {
            string email = (context.Param("email") ?? string.Empty).Trim();
            string password = context.Param("password");
            string confirm = context.Param("confirmPassword");
            string userName = (context.Param("username") ?? string.Empty).Trim();
            string deviceId = context.Param("deviceId");

            if (email.Length == 0 || email.IndexOf('@') <= 0)
                throw new RpcException("Invalid email");
            if (string.IsNullOrEmpty(password))
                throw new RpcException("Empty password");
            if (confirm != null && confirm != password)
                throw new RpcException("Passwords do not match");

            UserRecord user = context.State.FindUserByToken(context.Param("userToken"))
                ?? context.State.FindUserByDevice(deviceId)
                ?? context.State.CreateUser(deviceId);

            UserRecord owner = context.State.FindUserByEmail(email);
            if (owner != null && owner != user)
                throw new RpcException("Email already registered");

            user.Email = email;
            user.Password = password;
            if (userName.Length > 0)
                user.DisplayName = userName;
            user.LoginMethod = LoginMethods.Email;
            user.IsConfirmed = true;
            user.RegistrationStatus = context.State.FindTeamOfUser(user.UserId) != null
                ? RegistrationStatuses.Completed
                : RegistrationStatuses.NonCompletedTeam;
            context.State.BindDevice(user, deviceId);
            return SignIn(context, user);
        }

        /// <summary>
        /// resend-registration-email {token}: the token is the one the registration returned. No
        /// mail is sent; the stand-in counts the request.
        /// </summary>
        private JsonObject ResendRegistrationEmail(RpcContext context)
        {
            UserRecord user = context.State.FindUserByToken(context.Param("token"));
            if (user == null || string.IsNullOrEmpty(user.Email))
                throw new RpcException("Unknown registration token");

            user.ConfirmationEmailsSent++;
            return new JsonObject();
        }

        /// <summary>
        /// register-team {teamName, tournamentCountryId (ECountryName number), token}: creates the
        /// team of the token's user, completes the registration and signs in again (new token).
        /// </summary>
        private JsonObject RegisterTeam(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            string teamName = (context.Param("teamName") ?? string.Empty).Trim();
            string country = Countries.FromId(context.ParamInt("tournamentCountryId", 0));

            if (teamName.Length == 0)
                throw new RpcException("Empty team name");
            if (country == null)
                throw new RpcException("Unknown country");
            if (context.State.FindTeamOfUser(user.UserId) != null)
                throw new RpcException("The user already has a team");
            if (context.State.FindTeamByName(teamName) != null)
                throw new RpcException("Team name already taken");

            context.State.CreateTeam(user, teamName, country);
            user.RegistrationStatus = RegistrationStatuses.Completed;
            return SignIn(context, user);
        }

        /// <summary>logout {token}: the token stops working; the reply is empty.</summary>
        private JsonObject Logout(RpcContext context)
        {
            UserRecord user = context.FindUser();
            if (user != null)
                user.Token = null;
            context.SignedOut = true;
            return new JsonObject();
        }

        private static JsonObject SignIn(RpcContext context, UserRecord user)
        {
            context.State.IssueToken(user);
            context.SignedInUserId = user.UserId;
            return ReplyShapes.AuthData(context, user);
        }
    }
}
