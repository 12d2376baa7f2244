/*
 * Fills the daily quest panel from a DailyQuestInfo: the main reward amount and icon, the overall
 * progress text and filler, and the take button's state and sprite. It then hands each quest item
 * to its own DailyQuestItemPanel. Initialize must run before the take button is used, because
 * OnTakeMainRewardClicked passes the stored info to the callback that Initialize saves.
 */
using System;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class DailyQuestInfoPanel : UnityMonoBehaviour
    {
        private DailyQuestInfo _questInfo;
        
        [SerializeField]
        private Text _mainRewardAmountText;
        [SerializeField]
        private RawImage _mainRewardIcon;
        [SerializeField]
        private Image _progressFillerMask;
        [SerializeField]
        private Text _progressText;
        [SerializeField]
        private Button _takeButton;
        [SerializeField]
        private GameObject _canCollectMark;

        [SerializeField]
        private DailyQuestItemPanel[] _questPanels;
        [SerializeField]
        private DailyQuestRewardIcon[] _rewardIcons;
        [SerializeField]
        private ButtonsData _buttonsData;

        private Action<DailyQuestInfo> _onTakeMainRewardClicked;

        public void OnTakeMainRewardClicked()
        {
            Helper.Callback.Invoke(_onTakeMainRewardClicked, _questInfo);
        }

        public void Initialize(DailyQuestInfo questInfo, Action<DailyQuestInfo> onMainRewardClicked,
            Action<DailyQuestItem> onTakeRewardClicked, Action<DailyQuestItem> onShowClicked)
        {
            _questInfo = questInfo;
            _onTakeMainRewardClicked = onMainRewardClicked;
            SetQuestsData(onTakeRewardClicked, onShowClicked);
        }

        private void SetQuestsData(Action<DailyQuestItem> onTakeRewardClicked, Action<DailyQuestItem> onShowClicked)
        {
            _mainRewardAmountText.text = Convert.ToString(_questInfo.MainRewardAmount);
            _mainRewardIcon.texture = GetQuestRewardIcon(_questInfo.MainRewardType);
            // The non-breaking spaces keep a value such as "3 / 5" together on one line.
            _progressText.text = string.Format("{0}\u00A0/\u00A0{1}",_questInfo.CurrentQuestProgress, _questInfo.TotalQuestsProgress);
            // The float casts avoid integer division: with 3 of 5 the fill is 0.6, where int
            // division would give 0.
            _progressFillerMask.fillAmount = (float)_questInfo.CurrentQuestProgress/(float)_questInfo.TotalQuestsProgress;
            // The main reward can be taken only when it is collectable and not yet collected. The
            // button sprite follows the same flag.
            _takeButton.interactable = _questInfo.CanBeCollected && !_questInfo.IsCollected;
            _takeButton.image.sprite =
                _buttonsData.GetButtonSprite(_takeButton.interactable
                    ? EButtonType.PrimaryButtonEnabled
                    : EButtonType.PrimaryButtonDisabled);

            // As in the item list, panels are matched to quests by index, and spare panels are
            // hidden.
            for (var i = 0; i < _questPanels.Length; ++i)
            {
                _questPanels[i].gameObject.SetActive(i < _questInfo.DailyQuests.Length);

                if (i < _questInfo.DailyQuests.Length)
                {
                    _questPanels[i].Initialize(_questInfo.DailyQuests[i], onTakeRewardClicked, onShowClicked);
                }
            }

            // The mark lights if any single quest has an uncollected reward ready, whatever the
            // state of the main reward.
            var rewardAvailable = false;
            foreach (var item in _questInfo.DailyQuests)
            {
                if (item.CanCollectReward && !item.IsCollected)
                {
                    rewardAvailable = true;
                }
            }

            _canCollectMark.SetActive(rewardAvailable);
        }

        /// <summary>
        /// Returns the texture of the first entry whose type matches, or null if the type has no
        /// entry.
        /// </summary>
        private Texture GetQuestRewardIcon(EDailyQuestRewardType type)
        {
            foreach (var element in _rewardIcons)
            {
                if (element.RewardType == type)
                {
                    return element.Texture;
                }
            }

            return null;
        }
    }
}
