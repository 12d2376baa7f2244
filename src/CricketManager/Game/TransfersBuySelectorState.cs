/*
 * Sub-state behind the buy selector: it reads its push arguments by position and, on either
 * button, sets the buy checkmark sprite before switching to the auction or agents sub-scene.
 */
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace CricketManager.Game
{
    public class TransfersBuySelectorState : CricketSubstate<TransfersBuySelectorBehaviour>
    {
        private System.Action<int> _spriteSetter;

        public void ProcessAuctionButtonClick()
        {
            SetBuyButtonSprite();
            SubSceneSwitcher.SwitchToScene("TransfersAuction");
        }

        public void ProcessAgentsButtonClick()
        {
            SetBuyButtonSprite();
            SubSceneSwitcher.SwitchToScene("TransfersAgents");
        }

        protected override void OnPush(object[] args)
        {
            base.OnPush(args);
            // Indexes 0 and 1 use as, so a wrong type gives null; index 2 is a direct bool cast,
            // which throws if that argument is not a bool.
            _spriteSetter = this.StateArguments[0] as System.Action<int>;
            SellButton = this.StateArguments[1] as GameObject;
            IsOnTutorial = (bool) this.StateArguments[2];
        }

        private void SetBuyButtonSprite()
        {
            _spriteSetter?.Invoke(1);
        }

        public GameObject SellButton { get; private set; }
        public bool IsOnTutorial { get; private set; }
    }
}
