/*
 * Extends the socket contract with eight request methods whose names match the eight
 * EWebSocketRequestType members, each taking a match, team or user id and an optional callback
 * that defaults to null.
 */
using System;

namespace Cricket.Messaging
{
	public interface IWebSocketRequests : IWebSocket
	{
		void SendReadyToMatch(int matchId, Action<object[]> callback = null);
		void SendGameType(int matchId, string teamRole, Action<object[]> callback = null);
		void SendCoinToss(int matchId, string coinSide, Action<object[]> callback = null);
		/// <summary>
		/// The status argument is one of Accepted, Refused or Canceled from EInviteStatus.
		/// </summary>
		void ProcessMatchInvite(int rivalTeamId, EInviteStatus status, Action<object[]> callback = null);
		void SendMatchInvite(int rivalTeamId, Action<object[]> callback = null);
		void GetCoinSideChooser(int matchId, Action<object[]> callback = null);
		void SendFriendInvite(int userId, Action<object[]> callback = null);
        void ProcessFriendInvite(int userId, EInviteStatus status, Action<object[]> callback = null);
	}
}
