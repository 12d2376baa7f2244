/*
 * Substate for the team information screen: it resolves the server API and takes the rival team id
 * from its push arguments.
 */
using PrineFen.Foundation;

namespace CricketManager.Game
{
    //----------------------------------
    public class InformationTeamState : CricketSubstate<InformationTeamBehaviour>
    {
        //---------------------------------------------------------------
        protected override void OnInitDependencies()
        {
            base.OnInitDependencies();

            ServerApi = ResolveDependency<IServerApi>();
        }

        //-----------------------------
        protected override void OnPush(object[] args)
        {
            base.OnPush(args);

            // Every int argument is assigned in turn, so the last one wins; with none, RivalTeamId
            // keeps its current value, 0 at first.
            foreach (var item in args)
            {
                if (item is int)
                {
                    RivalTeamId = (int)item;
                }
            }
        }

        //----------------------------------
        public IServerApi ServerApi { get; private set; }
        public int RivalTeamId { get; private set; }
    }
}
