/*
 * Reads its pushed arguments: the first, if present, is the bought players array and the second
 * the skip flag; missing arguments leave BoughtPlayers null and IsSkipingTutorial false.
 */
namespace CricketManager.Game
{
	using UnityEngine.UI;

	public class TutorialScreenCardsState : CricketSubstate<TutorialScreenCardsBehaviour>
	{
		protected override void OnPush(object[] args)
		{
			base.OnPush(args);

			if (StateArguments.Length > 0)
			{
				BoughtPlayers = (PlayerInfo[])StateArguments[0];
			}

			if (StateArguments.Length > 1)
			{
				IsSkipingTutorial = (bool)StateArguments[1];
			}
		}

		public RawImage GetBackgroundImage
		{
			get
			{
				return GetLevelBehaviour<TransfersRootBehaviour>().TutorialBackground;
			}
		}

		public PlayerInfo[] BoughtPlayers { get; private set; }

		public bool IsSkipingTutorial { get; private set; }
	}
}
