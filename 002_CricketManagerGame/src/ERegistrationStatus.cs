namespace CricketManager.Game {
	public enum ERegistrationStatus {
		NotRegistered,
		Completed,
		NonCompletedUser,
		NonCompletedTeam,
		NonConfirmedUser,
	}
}
