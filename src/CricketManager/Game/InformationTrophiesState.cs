/*
 * Substate for the trophies screen. It keeps the last int among its push arguments as RivalTeamId,
 * which InformationTrophiesBehaviour reads for its request.
 */
namespace CricketManager.Game
{
    //----------------------------------
    public class InformationTrophiesState : CricketSubstate<InformationTrophiesBehaviour>
    {
        //-----------------------------
        protected override void OnPush(object[] args)
        {
            base.OnPush(args);

            foreach (var item in args)
            {
                if (item is int)
                {
                    RivalTeamId = (int)item;
                }
            }
        }

        //----------------------------------
        public int RivalTeamId { get; private set; }
    }
}
