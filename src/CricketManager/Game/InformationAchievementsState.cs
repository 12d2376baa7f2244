/*
 * Sub-state for the rival achievements screen. Its only data is the rival team id, taken from the
 * last int among the push arguments and left at 0 when there is none.
 */
namespace CricketManager.Game
{
    public class InformationAchievementsState : CricketSubstate<InformationAchievementsBehaviour>
    {
        protected override void OnPush(object[] args)
        {
            base.OnPush(args);

            foreach (object arg in args)
            {
                if (arg is int)
                {
                    RivalTeamId = (int)arg;
                }
            }
        }

        public int RivalTeamId { get; private set; }
    }
}
