/*
 * Lists named identifiers for operations such as fetching players, reports and mail or saving
 * tactics, logos and avatars.
 */
using System.Collections.Concurrent;
using UnityEngine;
using CricketManager.Game;

namespace CricketManager.Game
{
	/// <summary>
	/// Members get implicit integer values from 0 in declaration order, so GetUserPlayers is 0 and
	/// FindTeams is 1; reordering shifts later values.
	/// </summary>
	public enum WwwServerApiMethodId
	{
		GetUserPlayers,
		FindTeams,
		GetDailyReport,
		GetSeasonReport,
		GetPlayersByTeam,
		SaveLogoConstructorInfo,
		UploadTeamLogo,
		BuyLogoElements,
		GetMailMessages,
		SaveDefaultTactics,
		SaveDefaultBowlers,
		SaveDefaultBatsmenOrder,
		GetHospitalPlayers,
		GetMatchStatistics,
		SaveAvatarInfo,
		GetAuctionPlayers,
		GetAuctions,
		GetFreeAgentsBuyingPlayers,
		SaveMatchBowlers,
		SaveMatchBattingOrder,
		SaveMatchStrategy,
		SaveFormConstructorInfo,
		/// <summary>
		/// New members appended after this one leave existing values unchanged.
		/// </summary>
		GetPlayersByUser,
	}
}
