/*
 * Fills one daily bonus tile from a DailyBonusItem and reports clicks through a supplied callback.
 * Initialize stores the item and the callback, then SetData applies the item's state to the tile's
 * images, texts and button. The textures come from three inspector arrays that are searched by
 * enum key. OnBonusClicked relies on Initialize having run first, since it passes back the stored
 * item.
 */
using System;
using CricketManager.Game;
using PrineFen.Foundation;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    /// <summary>
    /// One day's tile. A collected day is grayed out and drawn with the Regular background and
    /// frame whatever its real type.
    /// </summary>
    public class DailyBonusItemPanel : MonoBehaviour
    {
        /// <summary>
        /// Set by Initialize and handed back to the callback when the tile is clicked.
        /// </summary>
        private DailyBonusItem _bonusItem;

        private Action<DailyBonusItem> _onBonusClicked;

        /// <summary>
        /// For example, a BonusAmount of 3 is shown as "x3".
        /// </summary>
        private const string cBonusAmountFormat = "x{0}";

        [SerializeField]
        private RawImage _backgroundFrame;
        [SerializeField]
        private RawImage _bonusIcon;
        [SerializeField]
        private RawImage _dayIndexBackground;
        [SerializeField]
        private GameObject _isCollectedCheckmark;
        [SerializeField]
        private Text _bonusAmountText;
        [SerializeField]
        private Text _dayIndexText;
        [SerializeField]
        private Material _greyscaleMaterial;
        [SerializeField]
        private Button _dailyBonusButton;

        /// <summary>
        /// Lookup tables are scanned in order and the first matching key wins, so a repeated key
        /// after the first is never used.
        /// </summary>
        [SerializeField]
        private DailyQuestRewardIcon[] _rewardIcons;
        [SerializeField]
        private DailyBonusIndexBackground[] _indexBackground;
        [SerializeField]
        private DailyBonusFrame[] _frameTextures;

        /// <summary>
        /// Inspector pair that links a day type to the texture drawn behind the day number.
        /// </summary>
        [Serializable]
        public struct DailyBonusIndexBackground
        {
            public EDailyBonusDayType BackgroundColor;
            public Texture BackgroundTexture;
        }

        [Serializable]
        public struct DailyBonusFrame
        {
            public EDailyBonusType BonusType;
            public Texture FrameTexture;
        }

        /// <summary>
        /// The tile can be reused for another item, because SetData reassigns every image, text,
        /// checkmark and the button state.
        /// </summary>
        public void Initialize(DailyBonusItem bonusItem, Action<DailyBonusItem> onBonusClicked)
        {
            _bonusItem = bonusItem;
            _onBonusClicked = onBonusClicked;

            SetData();
        }

        public void OnBonusClicked()
        {
            // Sends the item as it was at Initialize; the tile does not redraw itself after a
            // click.
            Helper.Callback.Invoke(_onBonusClicked, _bonusItem);
        }

        private void SetData()
        {
            _bonusIcon.texture = GetBonusIcon(_bonusItem.BonusRewardType);

            // Setting the material to null puts back the image's default material, so a reused
            // tile loses the grey once its item is uncollected.
            _bonusIcon.material = _bonusItem.IsCollected ? _greyscaleMaterial : null;

            _isCollectedCheckmark.SetActive(_bonusItem.IsCollected);
            _dayIndexText.text = Convert.ToString(_bonusItem.DayIndex);
            _bonusAmountText.text = string.Format(cBonusAmountFormat, _bonusItem.BonusAmount);
            // The number background of a collected day uses the Collected day type, while the
            // frame uses Regular.
            _dayIndexBackground.texture = GetBonusBackground(_bonusItem.IsCollected ? EDailyBonusDayType.Collected : _bonusItem.DayType);
            _backgroundFrame.texture = GetBonusFrame(_bonusItem.IsCollected ? EDailyBonusType.Regular : _bonusItem.BonusType);
            // Only an uncollected Epic bonus can be clicked; & evaluates both sides,
            // which for bools gives the same result.
            _dailyBonusButton.interactable = (_bonusItem.BonusType == EDailyBonusType.Epic) & !_bonusItem.IsCollected;
        }

        /// <summary>
        /// Lookups return the first matching entry, or null when the inspector list has none, which
        /// leaves the image without a texture.
        /// </summary>
        private Texture GetBonusIcon(EDailyQuestRewardType type)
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

        private Texture GetBonusBackground(EDailyBonusDayType type)
        {
            foreach (var element in _indexBackground)
            {
                if (element.BackgroundColor == type)
                {
                    return element.BackgroundTexture;
                }
            }

            return null;
        }

        private Texture GetBonusFrame(EDailyBonusType type)
        {
            foreach (var element in _frameTextures)
            {
                if (element.BonusType == type)
                {
                    return element.FrameTexture;
                }
            }

            return null;
        }
    }
}
