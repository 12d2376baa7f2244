/*
 * Game-side enumerations: player online filters, team search modes, server request states and
 * names for application, friendly-match, auction and hospital socket events.
 */
namespace CricketManager.Game
{
	public enum EPlayerStatus
	{
		/// <summary>
		/// Any is listed first, so it is the value 0 that an unset EPlayerStatus holds.
		/// </summary>
		Any,
		Online,
		Offline
	}
	
	public enum ETeamsSearchType
	{
		None,
		NearMyLevels,
		JustJoined,
		Friends,
		Global,
		Rankings
	}


	public enum EServerRequestStatus
	{
		Initialized,
		Pending,
		Success,
		Failure
	}


    public enum EWebsocketApplicationEventTypes
    {
        UserOnline,
        UserOffline
    }

    public enum EWebsocketFriendlyMatchTypes
    {
        NewInvite,
        InviteAccepted,
        InviteRefused,
        InviteCanceled
    }

    public enum EWebsocketAuctionEventTypes
    {
        LotWin,
        LotRaisedBid
    }

    public enum EWebsocketHospitalTypes
    {
        RestoreFitnessFinished,
        RestoreMoraleFinished
    }


}
