/*
 * Plain data holder pairing a player with previous and pending salary values and two status flags.
 */
namespace CricketManager.Game
{
	public class FinanceSalaryItem
	{
		public PlayerInfo Player
		{
			get;
			set;
		}

		public int PreviousSalary
		{
			get;
			set;
		}

		public int PendingSalary
		{
			get;
			set;
		}

		public bool IsPending
		{
			get;
			set;
		}

		public bool IsSuccess
		{
			get;
			set;
		}

		public FinanceSalaryItem()
		{
		}
	}
}
