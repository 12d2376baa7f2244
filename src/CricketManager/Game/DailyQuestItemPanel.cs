/*
 * Shows one daily quest: its icon, description, reward, progress and a single action button. The
 * button's label, sprite and click route all depend on the quest's flags. If the reward can be
 * collected, the button reads "Take" and sends the item to the take callback. Otherwise it reads
 * "Show" and sends the item to the show callback. Initialize stores the item and both callbacks
 * before SetItemData reads them.
 */
using System;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class DailyQuestItemPanel : UnityMonoBehaviour
    {
        private DailyQuestItem _questItem;
        private Action<DailyQuestItem> _onTakeRewardClicked;

        private const string cShowText = "Show";
        private const string cTakeText = "Take";

        [SerializeField]
        private Text _questDescriptionText;
        [SerializeField]
        private Text _questRewardAmountText;
        [SerializeField]
        private Text _questProgressText;
        [SerializeField]
        private Text _takeButtonText;
        [SerializeField]
        private RawImage _questIcon;
        [SerializeField]
        private RawImage _questRewardIcon;
        [SerializeField]
        private Button _takeButton;

        private Action<DailyQuestItem> _onShowClicked;
        [SerializeField]
        private DailyQuestRewardIcon[] _rewardIcons;
        [SerializeField]
        private DailyQuestIcon[] _questIcons;
        [SerializeField]
        private ButtonsData _buttonsData;

        /// <summary>
        /// The click is routed by CanCollectReward alone. A collected quest reaches this only if
        /// the button stays interactable, which SetItemData prevents.
        /// </summary>
        public void OnButtonClicked()
        {
            if (_questItem.CanCollectReward)
            {
                Helper.Callback.Invoke(_onTakeRewardClicked, _questItem);
            }
            else
            {
                Helper.Callback.Invoke(_onShowClicked, _questItem);

            }
        }

        public void Initialize (DailyQuestItem item, Action<DailyQuestItem> onTakeRewardClicked, Action<DailyQuestItem> onShowClicked)
        {
            _questItem = item;
            _onTakeRewardClicked = onTakeRewardClicked;
            _onShowClicked = onShowClicked;
            SetItemData();
        }

        private void SetItemData ()
        {
            GetQuestIcon(_questIcon, _questItem.SectionType);
            _questRewardIcon.texture = GetQuestRewardIcon(_questItem.RewardType);
            
            _questDescriptionText.text = _questItem.Description;
            _questRewardAmountText.text = Convert.ToString(_questItem.RewardAmount);
            _questProgressText.text = string.Format("{0}\u00A0/\u00A0{1}", _questItem.CurrentProgressPoints,
                _questItem.TotalProgressPoints);
            _takeButtonText.text = _questItem.CanCollectReward ? cTakeText : cShowText;
            // Only an uncollected quest keeps the button clickable.
            var activateButton = _questItem.IsCollected == false;
            _takeButton.interactable = activateButton;

            // The sprite is chosen in two steps, and collected overrides both. A collectable
            // reward gives the enabled sprite, a non-collectable one gives the blue sprite, and a
            // collected quest always gives the disabled sprite.
            var buttonType = (_questItem.CanCollectReward ? EButtonType.PrimaryButtonEnabled : EButtonType.PrimaryButtonBlueEnabled);
            buttonType = _questItem.IsCollected ? EButtonType.PrimaryButtonDisabled : buttonType;

            _takeButton.image.sprite = _buttonsData.GetButtonSprite(buttonType);

        }

        /// <summary>
        /// Every entry that matches the section type requests its asset, so duplicate entries each
        /// trigger a load. The texture is assigned in the callback that GetAsset is given, not when
        /// this method returns.
        /// </summary>
        private void GetQuestIcon (RawImage image, EDailyquestSectionType type)
        {
            foreach (var element in _questIcons)
            {
                if (element.SectionType == type)
                {
                    if (type == EDailyquestSectionType.Invites)
                    {
                        // Invites icons are turned upside down by a 180° rotation on the z axis.
                        image.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 180));
                    }
                    ResolveDependency<IResourcesManager>().GetAsset<Texture2D>("texture/mail",
                        element.Texture, (texture) => { image.texture = texture; });
                }
            }
        }

        /// <summary>
        /// Returns the first matching entry's texture, or null if the type has none.
        /// </summary>
        private Texture GetQuestRewardIcon (EDailyQuestRewardType type)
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
