namespace CricketManager.Game {
	/// <summary>
	/// These values match HTTP status numbers: 500 for a server error and 503 for maintenance. 101
	/// is a custom code for an unconfirmed email.
	/// </summary>
	public enum EServerErrorType {
		UnknownError = -1,
		NoError = 0,
		DefaultError = 1,
		// An error of the application itself, whose description is shown to the player.
		Application = DefaultError,
		ErrorToShow = DefaultError,
		EmailNotConfirmedError = 101,
		ServerError = 500,
		ServerInMaintenance = 503
	}
}
