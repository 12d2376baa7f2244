/*
 * Holds four orderings of player ids: one each for fielders, bowlers, batsmen and keepers.
 */
namespace CricketManager.Game
{
    public class TeamPlayerOrderInfo
    {
        public int[] FieldersOrder { get; set; }

        public int[] BowlersOrder { get; set; }

        public int[] BatsmenOrder { get; set; }

        public int[] KeepersOrder { get; set; }
    }
}
