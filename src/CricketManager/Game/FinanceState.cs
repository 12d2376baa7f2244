/*
 * Finance substate that stores the scene name given on push and switches to it when the popup's
 * close is handled.
 */
using static CricketManager.Game.ServerApiData;
using UnityEngine;
using UnityEngine.EventSystems;
using CricketManager.Game;
using UnityEngine.UI;

namespace CricketManager.Game {
    public class FinanceState
        : CricketSubstate<FinanceBehaviour> {

        string _closeClickStateName;

        #region Event responces

        protected override void OnPush(object[] args) {
            base.OnPush(args);

            // args[1] must be the scene name as a string, since it is cast directly.
            _closeClickStateName = (string)args[1];
        }

        #endregion

        public void ProcessCloseClick() {
            SubSceneSwitcher.SwitchToScene(_closeClickStateName);
        }
    }
}
