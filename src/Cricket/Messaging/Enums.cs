/*
 * Enumerations naming the socket event channels, request kinds, invite outcomes, client actions
 * and response kinds that the messaging interfaces take as indexer keys, arguments and response
 * fields.
 */
namespace Cricket.Messaging
{
	public enum EWebSocketEventType
	{
		/// <summary>
		/// Only these four members have distinct values, 0 to 3; every later name repeats one of
		/// them, so a switch cannot list an alias beside its target.
		/// </summary>
		Application,
		Auction,
		Match,
		Notifications,

		// The channels under the names their subscribers use: application-wide news, the user's
		// own notifications, auctions and matches
		BroadCast = Application,
		Subscriptions = Application,
		Private = Notifications,
		Notification = Notifications,
		OnMessage = Notifications,
		OnConnectionOpen = Notifications,
		SubscribedData = Notifications,
		OnError = Auction,
		Game = Match,
		Pub = Match
	}

	public enum EWebSocketRequestType
	{
        SendMatchInvite,
        ProcessMatchInvite, 
        CoinSideChooser,
        ReadyToMatch, 
        GameType, 
        CoinToss, 
        SendFriendInvite, 
        ProcessFriendInvite
	}

    public enum EInviteStatus
    {
        Accepted, 
        Refused,
        Canceled
    }

	public enum EWebSocketActionType
	{
		Subscribe,
		Unsubscribe,
		UnsubscribeAll,
		Publish,
		Register,
		Unregister,
		Rpc
	}

	public enum EWebSocketResponseType
	{
		Subscribe,
		Publish,
		Rpc,
		Event,
		Empty,
		Register
	}
}
