/*
 * Shows one bonus panel for each item of a DailyBonusesInfo, passes the click callback on to each
 * shown panel, and keeps the info it was given. PlayerImage hands the player image out to the
 * caller.
 */
using System;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class DailyBonusInfoPanel : MonoBehaviour
    {

        [SerializeField]
        private DailyBonusItemPanel[] _dailyBonusPanels;

        [SerializeField]
        private RawImage _playerImage;

        private DailyBonusesInfo _bonusesInfo;
        
        public void Initialize(DailyBonusesInfo bonusesInfo, Action<DailyBonusItem> onDailyBonusClicked)
        {
            _bonusesInfo = bonusesInfo;
            // Panels and items are matched by index. Panels beyond the item count are hidden, and
            // items beyond the panel count are not shown.
            for (var i = 0; i < _dailyBonusPanels.Length; ++i)
            {
                _dailyBonusPanels[i].gameObject.SetActive(i < _bonusesInfo.DailyBonusItems.Length);
                if (i < _bonusesInfo.DailyBonusItems.Length)
                {
                    _dailyBonusPanels[i].Initialize(_bonusesInfo.DailyBonusItems[i], onDailyBonusClicked);
                }
            }
        }

        public RawImage PlayerImage
        {
            get
            {
                return _playerImage;
            }
        }
    }
}
