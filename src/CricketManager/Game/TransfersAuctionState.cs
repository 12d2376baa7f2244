/*
 * Auction sub-screen state: its back action switches the sub-scene to "TrainingSlots", and the
 * server URL is read from the resolved IServerApi once dependencies are initialised.
 */
using PrineFen.Foundation.Unity;
namespace CricketManager.Game
{
    public class TransfersAuctionState : CricketSubstate<TransfersAuctionBehaviour>
    {
        public void ProcessBackClick()
        {
            this.SubSceneSwitcher.SwitchToScene("TrainingSlots");
        }

        protected override void OnInitDependencies()
        {
            base.OnInitDependencies();
            this.ServerUrl = this.ResolveDependency<IServerApi>().ServerUrl;
        }

        public string ServerUrl { get; private set; }
    }
}
