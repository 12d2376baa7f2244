namespace Cricket.Messaging
{
	/// <summary>
	/// These values are mapped to full event names by the IWebSocket indexer.
	/// </summary>
	public enum EWebSocketEventType
	{
		Application,
		Auction,
		Match,
		Notifications
	}

	/// <summary>
	/// Each value names one socket RPC used by IWebSocketRequests.
	/// </summary>
	public enum EWebSocketRequestType
	{
        MatchSendInvite,
        MatchProcessMatchInvite, 
        GameSetupCheckCoinSideChooser,
        GameSetupSetReadyToMatch, 
        GameSetupChooseBatField, 
        GameSetupCoinToss, 
        UserFriendSendInvite, 
        UserFriendProcessInvite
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

	/// <summary>
	/// Empty is a separate value that marks a response with no payload.
	/// </summary>
	public enum EWebSocketResponseType
	{
		Subscribe,
		Publish,
		RpcResult,
		Event,
		Empty,
		Register
	}
}
