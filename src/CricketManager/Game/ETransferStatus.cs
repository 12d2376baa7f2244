namespace CricketManager.Game {
	public enum ETransferStatus {
		Accepted,
		Refused,
		Waiting,
		Canceled,

		// The statuses under the names the mail screen shows them by
		Processed = Accepted,
		Rejected = Refused,
		WaitingForResponse = Waiting
	}
}
