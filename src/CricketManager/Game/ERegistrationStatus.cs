namespace CricketManager.Game {
	public enum ERegistrationStatus {
		NotRegistered,
		Completed,
		NonCompletedUser,
		NonCompletedTeam,
		NonConfirmedUser,
		// A locked account, and no status yet
		Lock,
		None,

		// The statuses under the names the login screens test them by
		NoFlag = NotRegistered,
		Unregistered = NotRegistered,
		Full = Completed,
		Registered = Completed,
		Logged = Completed,
		ConfirmedEmail = Completed,
		AccountMigration = NonCompletedUser,
		Partial = NonCompletedUser,
		LoggedInPreviousPatch = NonCompletedUser,
		HadPartialAccount = NonCompletedUser,
		TeamRegistrationRequired = NonCompletedTeam,
		EmailConfirmationRequired = NonConfirmedUser,
		ConfirmationEmailRequired = NonConfirmedUser,
		NotLogged = NonConfirmedUser,
	}
}
