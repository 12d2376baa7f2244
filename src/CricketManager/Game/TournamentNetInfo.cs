/*
 * Holds a tournament bracket: its play-off type and the list of play-off match entries.
 */
using System.Collections.Generic;

namespace CricketManager.Game
{
	public class TournamentNetInfo
	{
		public EFractionTypes PlayOffType { get; set; }

		public List<CareerPlayOffItem> CareerNet { get; set; }
	}
}
