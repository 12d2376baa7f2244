namespace CricketManager.Game {
	public enum ETransferStatus {
		Accepted,
		Refused,
		Waiting,
		Canceled
	}
}
