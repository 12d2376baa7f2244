/*
 * Renders one healing slot card from a HealingSlotItem. SetSlotState stores the item and shows or
 * hides child objects for the slot's state. It then fills the price text, picks the panel sprites
 * and avatar, and sets the button color and label for that state. SetButtonProcessors (which also
 * sets the healing type), SetUserDataController and PlayerSetter must be in place before a slot
 * with a player is rendered, because the sprite step calls PlayerSetter and _userGameData. The
 * active flag of _windowPlayerInfo is set first and read by the later steps to decide whether cost
 * and avatar apply.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class HealingSlot : MonoBehaviour
    {
        /// <summary>
        /// Values index _windowSprites (all three) and _slotMaterials (Free and Busy only), so the
        /// inspector arrays must follow this order.
        /// </summary>
        private enum EPanelSpriteType
        {
            Free,
            Busy,
            Premium
        }

        /// <summary>
        /// Values index _buttonSprites, which needs at least four entries in this order.
        /// </summary>
        private enum EButtonSpriteColor
        {
            Grey,
            Blue,
            Green,
            Purple
        }

        /// <summary>
        /// Used as the bottom button label in both the Locked and Opened states.
        /// </summary>
        private const string cButtonLocked = "ADD PLAYER";
        private const string cUnlockRequirement = "Hospital level {0} is required to open this slot";
        private const string cFullhealthFormat = "Full {0}";

        /// <summary>
        /// X position given to the slot number label when the index has two or more digits: index
        /// 12 gets 6.1, while index 7 gets 0.
        /// </summary>
        private const float cTwoIndexShiftValue = 6.1f;

        [Header("Healing slot button")]
        [SerializeField] private ExtendedButton _button;

        [SerializeField] private Text _buttonNameBig;
        [SerializeField] private Text _buttonPrice;
        [SerializeField] private Image _buttonCurrency;

        [Header("Healing slot window")]
        [SerializeField] private Image _windowImage;

        [SerializeField] private GameObject _windowLevelImage;
        [SerializeField] private GameObject _windowLockImage;
        [SerializeField] private GameObject _windowRequirementImage;
        [SerializeField] private Text _windowRequirementText;
        [SerializeField] private ExtendedButton _windowUnlockButton;
        [SerializeField] private Image _windowUnlockButtonCurrency;
        [SerializeField] private Text _windowUnlockButtonPrice;
        [SerializeField] private GameObject _windowPlayerInfo;
        [SerializeField] private Image _windowPlayerSpec;
        [SerializeField] private Text _windowPlayerName;
        [SerializeField] private GameObject _windowCompletedImage;
        [SerializeField] private GameObject _windowProgressBar;
        [SerializeField] private Image _windowProgressFiller;
        [SerializeField] private Text _windowProgressTime;
        [SerializeField] private Image _windowAvatarImage;

        [SerializeField] private ExtendedButton _crossButton;
        [SerializeField] private GameObject _addTrainingImage;
        [SerializeField] private Image _levelImage;
        [SerializeField] private GameObject _holder;

        /// <summary>
        /// _currencySprites is indexed both by the numeric value of slot.CurrencyType and by the
        /// fixed entries 0 and 1 used for ready and healing slots.
        /// </summary>
        [SerializeField] private Sprite[] _buttonSprites;
        [SerializeField] private Sprite[] _currencySprites;
        [SerializeField] private Sprite[] _specSprites;
        [SerializeField] private Sprite[] _windowSprites;
        [SerializeField] private Material[] _slotMaterials;

        [SerializeField] private Text _slotNumberText;

        [SerializeField] private Text _readyText;

        private EHealingType _type;
        private IUserGameData _userGameData;

        public HealingSlotItem SlotData { get; private set; }

        public Text HealingTimeText
        {
            get { return _windowProgressTime; }
        }

        public Image HealingProgressBar
        {
            get { return _windowProgressFiller; }
        }

        /// <summary>
        /// Maps a player id to its PlayerInfo; called during SetSlotState whenever the player panel
        /// is active, so it must be assigned first.
        /// </summary>
        public Func<int, PlayerInfo> PlayerSetter { get; set; }

        public Text ButtonPrice
        {
            get { return _buttonPrice; }
        }

        public GameObject Holder
        {
            get { return _holder; }
        }

        public Button BottomButton
        {
            get { return _button; }
        }

        public Button CancelButton
        {
            get { return _crossButton; }
        }

        /// <summary>
        /// All three click lists are cleared before adding, so calling this again replaces the
        /// handlers instead of stacking them. The add-training image and the bottom button both
        /// raise onSlotButtonClicked with this slot; _addTrainingImage must carry a Button
        /// component.
        /// </summary>
        public void SetButtonProcessors(Action<HealingSlot> onCancelClicked, Action<HealingSlot> onSlotButtonClicked,
            EHealingType type)
        {
            _type = type;
            var addTrainingButton = _addTrainingImage.GetComponent<Button>();
            _crossButton.onClick.RemoveAllListeners();
            _button.onClick.RemoveAllListeners();
            addTrainingButton.onClick.RemoveAllListeners();

            addTrainingButton.onClick.AddListener(() => { onSlotButtonClicked.Invoke(this); });
            _crossButton.onClick.AddListener(() => { onCancelClicked.Invoke(this); });
            _button.onClick.AddListener(() => { onSlotButtonClicked.Invoke(this); });
        }

        public void SetUserDataController(IUserGameData userGameData)
        {
            _userGameData = userGameData;
        }

        public void SetSlotState(HealingSlotItem slot)
        {
            SlotData = slot;
            var buttonImage = _button.GetComponent<Image>();

            // Object visibility must come first: the price and sprite steps read
            // _windowPlayerInfo.activeSelf, which this call sets for the new state.
            SetSlotObjectsState(slot);
            SetTrainingSectionData(slot);
            SetSlotSprites(slot);

            // If SetButtonProcessors was never called, _type holds the enum's default value.
            _readyText.text = string.Format(cFullhealthFormat, _type.ToString().ToLower());

            // Each state method only overwrites button sprite and label fields; an unlisted enum
            // value leaves those from the previous call in place.
            switch (slot.State)
            {
                case EHealingSlotState.Opened:
                    SetFreeState(slot, buttonImage);
                    break;
                case EHealingSlotState.Locked:
                    SetLockedState(slot, buttonImage);
                    break;
                case EHealingSlotState.Ready:
                    SetReadyToHealState(slot, buttonImage);
                    break;
                case EHealingSlotState.Healing:
                    SetHealingState(slot, buttonImage);
                    break;
                case EHealingSlotState.Completed:
                    SetCompletedState(slot, buttonImage);
                    break;
            }
        }

        public void UnloadPlayerSprites()
        {
            _windowAvatarImage.sprite = null;
        }

        /// <summary>
        /// The currency icon and price are hidden in this state, so the big ACCEPT label is what
        /// shows.
        /// </summary>
        private void SetCompletedState(HealingSlotItem slot, Image buttonImage)
        {
            _windowPlayerName.text = slot.PlayerName;
            buttonImage.sprite = _buttonSprites[(int) EButtonSpriteColor.Green];
            _buttonNameBig.text = "ACCEPT";
        }

        private void SetHealingState(HealingSlotItem slot, Image buttonImage)
        {
            _windowPlayerName.text = slot.PlayerName;
            // Pads the hour, minute and second components to two digits: 1, 5 and 9 become
            // 01:05:09.
            _windowProgressTime.text = string.Format("{0:00}:{1:00}:{2:00}", slot.HealingDuration.Hours,
                slot.HealingDuration.Minutes, slot.HealingDuration.Seconds);
            // Healing uses currency entry 1 with a purple button; the price beside it is
            // BoostCost, filled earlier by SetTrainingSectionData.
            _buttonCurrency.sprite = _currencySprites[1];
            buttonImage.sprite = _buttonSprites[(int) EButtonSpriteColor.Purple];
        }

        private void SetReadyToHealState(HealingSlotItem slot, Image buttonImage)
        {
            _windowPlayerName.text = slot.PlayerName;
            _windowProgressTime.text = string.Format("{0:00}:{1:00}:{2:00}", slot.HealingDuration.Hours,
                slot.HealingDuration.Minutes, slot.HealingDuration.Seconds);
            // Ready uses currency entry 0 with a blue button; the price shown is RestorationCost.
            _buttonCurrency.sprite = _currencySprites[0];
            buttonImage.sprite = _buttonSprites[(int) EButtonSpriteColor.Blue];
        }

        private void SetLockedState(HealingSlotItem slot, Image buttonImage)
        {
            // Premium locked slots show the hospital level requirement; other locked slots show an
            // unlock price with a currency icon, matching which window objects SetSlotObjectsState
            // enabled.
            if (slot.Type == EHealingSlotType.Premium)
            {
                _windowRequirementText.text = string.Format(cUnlockRequirement, slot.UnlockLevel);
            }
            else
            {
                _windowUnlockButtonCurrency.sprite = _currencySprites[(int) slot.CurrencyType];
                // Groups thousands and keeps at least one digit: 1234567 becomes 1,234,567 and 0
                // becomes 0, with the separator taken from the current culture.
                _windowUnlockButtonPrice.text = string.Format("{0:###,###,##0}", slot.PurchaseCost);
            }

            buttonImage.sprite = _buttonSprites[(int) EButtonSpriteColor.Grey];
            _buttonNameBig.text = cButtonLocked;

            SetSlotNumberText(slot.Index);
        }

        private void SetFreeState(HealingSlotItem slot, Image buttonImage)
        {
            buttonImage.sprite = _buttonSprites[(int) EButtonSpriteColor.Green];
            _buttonNameBig.text = cButtonLocked;
            SetSlotNumberText(slot.Index);
        }

        private void SetSlotNumberText(int index)
        {
            _slotNumberText.text = Convert.ToString(index);
            //Little Hack with left shift for two-character names
            var position = _slotNumberText.rectTransform.anchoredPosition;
            position.x = index.ToString().Length > 1 ? cTwoIndexShiftValue : 0;
            _slotNumberText.rectTransform.anchoredPosition = position;
        }

        private void SetSlotSprites(HealingSlotItem slot)
        {
            // An opened slot gets the Free sprite and material; any other state uses the Busy
            // material, with premium slots taking the Busy-index sprite and the rest the
            // Premium-index sprite.
            if (slot.State == EHealingSlotState.Opened)
            {
                _windowImage.sprite = _windowSprites[(int) EPanelSpriteType.Free];
                _windowImage.material = _slotMaterials[(int) EPanelSpriteType.Free];
            }
            else
            {
                var isPremium = slot.Type == EHealingSlotType.Premium;
                _windowImage.sprite = isPremium
                    ? _windowSprites[(int) EPanelSpriteType.Busy]
                    : _windowSprites[(int) EPanelSpriteType.Premium];

                _windowImage.material = _slotMaterials[(int) EPanelSpriteType.Busy];
            }

            // Reached only for Ready, Healing and Completed slots. The avatar is assigned in the
            // GetSprite callback, while the specialization icon uses the player's first
            // specialization, so PlayerInfo must list at least one.
            if (_windowPlayerInfo.gameObject.activeSelf)
            {
                var player = PlayerSetter(slot.PlayerId);
                _userGameData.GetSprite(player.AvatarPath, (s, sprite) => { _windowAvatarImage.sprite = sprite; }, null, false);
                _windowPlayerSpec.sprite = _specSprites[(int) player.Specializations[0]];
            }
        }

        /// <summary>
        /// Visibility rules: add-training image only for Opened; requirement image for locked
        /// premium slots, unlock button for other locked slots; player info for Ready, Healing and
        /// Completed; progress bar for Ready and Healing; the level image whenever player info is
        /// hidden.
        /// </summary>
        private void SetSlotObjectsState(HealingSlotItem slot)
        {
            var isReady = slot.State == EHealingSlotState.Ready;
            var isHealing = slot.State == EHealingSlotState.Healing;
            var isCompleted = slot.State == EHealingSlotState.Completed;
            var isLocked = slot.State == EHealingSlotState.Locked;

            _addTrainingImage.SetActive(slot.State == EHealingSlotState.Opened);

            _windowRequirementImage.SetActive(isLocked && slot.Type == EHealingSlotType.Premium);
            _windowUnlockButton.gameObject.SetActive(isLocked && slot.Type != EHealingSlotType.Premium);
            _windowLockImage.SetActive(isLocked);

            _windowPlayerInfo.gameObject.SetActive(isReady || isHealing || isCompleted);
            _windowProgressBar.SetActive(isReady || isHealing);
            _windowCompletedImage.gameObject.SetActive(isCompleted);

            _windowLevelImage.SetActive(!_windowPlayerInfo.gameObject.activeSelf);

            // Price and big label are mutually exclusive: the price shows only with the currency
            // icon, in Ready and Healing.
            _button.interactable = !isLocked;
            _buttonCurrency.gameObject.SetActive(isReady || isHealing);

            ButtonPrice.gameObject.SetActive(_buttonCurrency.gameObject.activeSelf);
            _buttonNameBig.gameObject.SetActive(!_buttonCurrency.gameObject.activeSelf);
        }

        private void SetTrainingSectionData(HealingSlotItem slot)
        {
            if (_windowPlayerInfo.gameObject.activeSelf)
            {
                // Ready slots charge RestorationCost and all other player states BoostCost; for
                // Completed the text is written although the price stays hidden.
                var cost = slot.State == EHealingSlotState.Ready ? slot.RestorationCost : slot.BoostCost;
                ButtonPrice.text = string.Format("{0:###,###,##0}", cost);
            }
        }
    }
}
