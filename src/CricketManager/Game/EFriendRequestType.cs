/*
 * Marks a friend request as waiting, refused, accepted or canceled.
 */
namespace CricketManager.Game {
	public enum EFriendRequestType {
		Waiting,
		Refused,
		Accepted,
		Canceled
	}
}
