/*
 * Drives one training-slot widget, a bottom button plus a window, from a TrainingSlotItem.
 * SetSlotState stores the item in SlotData, toggles which child objects are visible, fills in
 * prices and stat or skill texts, picks sprites, and then sets the button sprite and caption for
 * the current state. Before that, callers must provide the user data through SetUserDataController
 * and set the PlayerSetter and SkillSetter delegates, because the Empty, Completed and player-info
 * paths call them. Button clicks go back to the caller through SetButtonProcessors, and cancel
 * clicks pass through OnCancelClicked first. The cancelling and waiting-for-trainer flags live in
 * the static SlotsMetaInfo array, which every instance shares, with slot Index 1 using element 0.
 */
namespace CricketManager.Game {
    using System;
    using UnityEngine.UI;    
    using UnityEngine;

    public class TrainingSlot : MonoBehaviour {
        #region training slot state
        private const string cAddTraining = "ADD TRAINING";
        private const string cUnlockRequirement = "Training camp level {0} is required to open this slot";
        /// <summary>
        /// Horizontal offset for the level text when the slot index has two or more digits;
        /// one-digit indices use an offset of 0.
        /// </summary>
        private const float cTwoIndexShiftValue = 6.1f;
        /// <summary>
        /// Price shown on the skill button in the LastMinute state while the tutorial has not been
        /// played.
        /// </summary>
        private const int cTutorialBoostCost = 2;
        /// <summary>
        /// Per-slot flags kept outside the component so they survive repeated SetSlotState calls;
        /// element i belongs to the slot whose Index is i + 1.
        /// </summary>
        public struct TrainingSlotsMetaInfo
        {
            public bool IsCancelling;
            public bool IsWaitingForTrainer;
        }
        /// <summary>
        /// Shared by all instances and must hold at least as many elements as the highest slot
        /// Index, otherwise the flag accessors throw. While it is null, both flag properties read
        /// false and ignore writes.
        /// </summary>
        public static TrainingSlotsMetaInfo[] SlotsMetaInfo;
        #endregion
        #region SerializeFields

        /// <summary>
        /// Training slot button Header
        /// </summary>
        [Header("Training slot button")]
        [SerializeField]
        private ExtendedButton _button;
        [SerializeField]
        private Text _buttonNameBig;
        [SerializeField]
        private Text _buttonPrice;
        [SerializeField]
        private Image _buttonCurrency;
        /// <summary>
        /// Slot window header
        /// </summary>
        [Header("Training slot window")]
        [SerializeField]
        private Image _windowImage;
        [SerializeField]
        private ExtendedButton _windowAddPlayerButton;
        [SerializeField]
        private Image _windowLevelImage;
        [SerializeField]
        private Text _windowLevelText;
        [SerializeField]
        private GameObject _windowLockImage;
        [SerializeField]
        private GameObject _windowRequirementImage;
        [SerializeField]
        private Text _windowRequirementText;
        [SerializeField]
        private ExtendedButton _windowUnlockButton;
        [SerializeField]
        private Image _windowUnlockButtonCurrency;
        [SerializeField]
        private Text _windowUnlockButtonPrice;
        [SerializeField]
        private GameObject _windowPlayerInfo;
        [SerializeField]
        private Image _windowPlayerSpec;
        [SerializeField]
        private Text _windowPlayerName;
        [SerializeField]
        private Image _windowSkillImage;
        [SerializeField]
        private Text _windowSkillName;
        [SerializeField]
        private GameObject _windowStatImage;
        [SerializeField]
        private Text _windowStatName;
        [SerializeField]
        private Text _windowPreviousStatText;
        [SerializeField]
        private Text _windowNewStatText;
        [SerializeField]
        private GameObject _windowCompletedImage;
        [SerializeField]
        private GameObject _windowProgressBar;
        [SerializeField]
        private Image _windowProgressFiller;
        [SerializeField]
        private Text _windowProgressTime;
        [SerializeField]
        private Image _windowAvatarImage;
        [SerializeField]
        private ExtendedButton _windowAvatarButton;
        [SerializeField]
        private ExtendedButton _cancelButton;
        [SerializeField] private GameObject _holder;

        /// <summary>
        /// Indexed by position: 0 for locked, disabled, trainer-less or not-yet-acceptable slots, 1
        /// for training with an assigned trainer, 2 for add or accept, 3 for LastMinute; every
        /// index used below must exist.
        /// </summary>
        [SerializeField] private Sprite[] _buttonSprites;
        /// <summary>
        /// Indexed by (int)CurrencyType for the unlock price, with 0 used while InProgress and 1 in
        /// LastMinute.
        /// </summary>
        [SerializeField] private Sprite[] _currencySprites;
        [SerializeField] private Sprite[] _specSprites;
        /// <summary>
        /// Window sprite 0 is for RaiseVip slots, 1 for other types and 2 for empty slots whose
        /// type is not Default; material 0 goes with sprite 2, and material 1 is used otherwise.
        /// </summary>
        [SerializeField] private Sprite[] _windowSprites;
        [SerializeField] private Material[] _slotMaterials;
        [SerializeField]
        private SoftMask _softMask;

        #endregion

        #region Accessors
        /// <summary>
        /// Reads and writes this slot's flag in SlotsMetaInfo; with no array or no SlotData yet, it
        /// reads false and drops writes. SetTrainingSectionData sets it to TrainingId == -1.
        /// </summary>
        public bool IsWaitingForTrainer
        {
            get
            {
                if (SlotsMetaInfo == null || SlotData == null)
                {
                    return false;
                }

                return SlotsMetaInfo[SlotData.Index - 1].IsWaitingForTrainer;
            }
            set
            {
                if (SlotsMetaInfo == null || SlotData == null)
                {
                    return;
                }
                SlotsMetaInfo[SlotData.Index - 1].IsWaitingForTrainer = value;
            }
        }
        public bool FirstUpdateAfterCancelling { get; set; }
        #endregion

        #region Private - Methods
        /// <summary>
        /// Clears the old listeners before adding new ones, so calling this again does not fire
        /// handlers twice. The unlock listener is cleared only when a new unlock handler is
        /// given.
        /// </summary>
        public void SetButtonProcessors(Action<TrainingSlot> onAddButtonClicked,
            Action<TrainingSlot> onSlotButtonClicked,
            Action<TrainingSlot> onCancelButtonClicked,
            Action<TrainingSlot> onUnlockButtonClicked = null)
        {

            _windowAddPlayerButton.onClick.RemoveAllListeners();
            _windowAvatarButton.onClick.RemoveAllListeners();
            _button.onClick.RemoveAllListeners();
            _cancelButton.onClick.RemoveAllListeners();

            _windowAddPlayerButton.onClick.AddListener(() => onAddButtonClicked(this));
            _windowAvatarButton.onClick.AddListener(() => onAddButtonClicked(this));
            _button.onClick.AddListener(() => onSlotButtonClicked(this));
            // The cancel handler is kept in a field and called through OnCancelClicked, so the
            // TrainingId check and the IsCancelling flag run before the caller's handler.
            _onCancelButtonClicked = onCancelButtonClicked;
            _cancelButton.onClick.AddListener(OnCancelClicked);
            if (onUnlockButtonClicked != null)
            {
                _windowUnlockButton.onClick.RemoveAllListeners();
                _windowUnlockButton.onClick.AddListener(() => onUnlockButtonClicked(this));
            }
        }

        /// <summary>
        /// Ignores clicks while no trainer is assigned (TrainingId -1). Otherwise it sets
        /// IsCancelling first, so the next SetSlotState shows the slot as Empty even if fresh data
        /// still reports it as busy.
        /// </summary>
        void OnCancelClicked()
        {
            if (SlotData.TrainingId == -1)
            {
                return;
            }

            IsCancelling = true;
            _onCancelButtonClicked(this);
        }

        /// <summary>
        /// Must run before SetSlotState, because the Empty and Completed branches query
        /// Training.CanAcceptSlot and SetSlotSprites loads the avatar through this object.
        /// </summary>
        public void SetUserDataController(IUserGameData userGameData)
        {
            _userGameData = userGameData;
        }

        public void SetSlotState(TrainingSlotItem slot, bool isTutorialPlayed)
        {
            if (slot.Index == 1 && SlotData != null)
            {
                Debug.LogError($"{IsCancelling} {SlotData.State} {slot.State}");
            }
            // While a cancel is pending, any non-Empty incoming state is shown as Empty, applied
            // to the item GetCopy returns; once the data reports Empty, the flag is cleared. These
            // flag accesses use the previous SlotData's Index, because SlotData is replaced only
            // below, and on the first call (no SlotData) the flag reads false.
            if (IsCancelling && slot.State != ETrainingSlotState.Empty)
            {
                slot = slot.GetCopy();
                slot.State = ETrainingSlotState.Empty;
            }
            else
            {
                IsCancelling = false;
            }

            // Once a slot has been shown as Completed, a later InProgress update does not move it
            // back; the incoming item's State is set to Completed.
            if (SlotData != null && SlotData.State == ETrainingSlotState.Completed && slot.State == ETrainingSlotState.InProgress)
            {
                slot.State = ETrainingSlotState.Completed;
            }

            // Assigned before the helpers run, so the IsWaitingForTrainer write inside
            // SetTrainingSectionData lands in the new slot's entry.
            SlotData = slot;

            var source = _button.GetComponent<Image>();

            // SetSlotObjectsState must come first, since the other two helpers branch on whether
            // _windowPlayerInfo is active, which it decides.
            SetSlotObjectsState(slot);
            SetTrainingSectionData(slot, isTutorialPlayed);
            SetSlotSprites(slot);
            
            switch (slot.State)
            {
                case ETrainingSlotState.Empty:
                    source.sprite = _buttonSprites[2];
                    _buttonNameBig.text = cAddTraining;
                    // Re-enables the button after SetSlotObjectsState disabled it for Empty, so an
                    // empty slot's button stays clickable.
                    _button.interactable = true;
                    SetWindowLevelText(slot.Index);
                    // Picks the add caption with sprite 2 when the training data accepts this slot
                    // index, otherwise "Cleanup..." with sprite 0.
                    var canAcceptPlayer = _userGameData.Training.CanAcceptSlot(SlotData.Index);
                    _windowPlayerName.text = slot.PlayerName;
                    source.sprite = _buttonSprites[canAcceptPlayer ? 2 : 0];
                    _buttonNameBig.text = canAcceptPlayer ? cAddTraining : "Cleanup...";
                    break;
                case ETrainingSlotState.Locked:
                    // RaiseVip slots show the required camp level, e.g. UnlockLevel 5 fills the
                    // {0} with 5; other locked slots show the unlock price with their currency
                    // icon, grouped as in 12500 → "12,500" and 0 → "0".
                    if (slot.Type == ETrainingSlotType.RaiseVip)
                    {
                        _windowRequirementText.text = string.Format(cUnlockRequirement, slot.UnlockLevel);
                    }
                    else
                    {
                        _windowUnlockButtonCurrency.sprite = _currencySprites[(int)slot.CurrencyType];
                        _windowUnlockButtonPrice.text = $"{slot.SoftCurrencyCost:###,###,##0}";
                    }
                    source.sprite = _buttonSprites[0];
                    SetWindowLevelText(slot.Index);
                    break;
                case ETrainingSlotState.InProgress:
                    _windowPlayerName.text = slot.PlayerName;
                    // Two-digit hours, minutes and seconds, e.g. 1 h 5 min 9 s becomes "01:05:09".
                    _windowProgressTime.text = $"{slot.TrainingDuration.Hours:00}:{slot.TrainingDuration.Minutes:00}:{slot.TrainingDuration.Seconds:00}";
                    var isTutorial = slot.TrainingCost == 0 && isTutorialPlayed;
                    _buttonCurrency.sprite = _currencySprites[0];
                    // A slot without a trainer (TrainingId -1) uses the same sprite as a locked
                    // slot.
                    source.sprite = slot.TrainingId == -1 ? _buttonSprites[0] : _buttonSprites[1];
                    break;
                case ETrainingSlotState.LastMinute:
                    _windowPlayerName.text = slot.PlayerName;
                    _windowProgressTime.text = string.Format("{0:00}:{1:00}:{2:00}", slot.TrainingDuration.Hours, slot.TrainingDuration.Minutes, slot.TrainingDuration.Seconds);
                    _buttonCurrency.sprite = _currencySprites[1];
                    source.sprite = _buttonSprites[3];
                    break;

                case ETrainingSlotState.Completed:
                    // Completed slots show "ACCEPT" with sprite 2 only once the training data
                    // accepts the slot; until then the button reads "Checking skill" with sprite
                    // 0.
                    var canAccept = _userGameData.Training.CanAcceptSlot(SlotData.Index);
                    _windowPlayerName.text = slot.PlayerName;
                    source.sprite = _buttonSprites[canAccept ? 2 : 0];
                    _buttonNameBig.text = canAccept ? "ACCEPT" : "Checking skill";
                    break;
            }
        }
        
        public void UnloadPlayerSprites()
        {
            _windowAvatarImage.sprite = null;
        }
        /// <summary>
        /// Makes the bottom button unclickable with the locked sprite; the next SetSlotState resets
        /// both interactability and sprite.
        /// </summary>
        public void SetButtonAsDisabled()
        {
            _button.interactable = false;
            _button.image.sprite = _buttonSprites[0];
        }
        /// <summary>
        /// Writes the index and shifts only the x of the anchored position, e.g. 12 → "12" at x
        /// 6.1, and 3 → "3" at x 0.
        /// </summary>
        void SetWindowLevelText(int index)
        {
            _windowLevelText.text = Convert.ToString(index);
            var pos = _windowLevelText.rectTransform.anchoredPosition;
            pos.x = index.ToString().Length > 1 ? cTwoIndexShiftValue : 0;
            _windowLevelText.rectTransform.anchoredPosition = pos;
        }
        /// <summary>
        /// Sets the window sprite and material from the slot type and state, then passes the image
        /// to the SoftMask. When player info is visible, it looks the player up through
        /// PlayerSetter, assigns the avatar in GetSprite's callback and sets the spec icon from the
        /// player's first specialization.
        /// </summary>
        void SetSlotSprites(TrainingSlotItem slot)
        {
            _windowImage.sprite = slot.Type == ETrainingSlotType.RaiseVip ? _windowSprites[0] : _windowSprites[1];
            _windowImage.material = _slotMaterials[1];
            if (slot.State == ETrainingSlotState.Empty && slot.Type != ETrainingSlotType.Default)
            {
                _windowImage.sprite = _windowSprites[2];
                _windowImage.material = _slotMaterials[0];
            }
            _softMask.SetMaskComponentForObject(_windowImage.gameObject, false);
            if (_windowPlayerInfo.gameObject.activeSelf)
            {
                var playerInfo = PlayerSetter(slot.PlayerId);
                _userGameData.GetSprite(playerInfo.AvatarPath, (s, sprite) =>
                {
                    _windowAvatarImage.sprite = sprite;
                }, null, false);
                _windowPlayerSpec.sprite = _specSprites[(int)playerInfo.Specializations[0]];
            }
        }
        /// <summary>
        /// Visibility by state: the add button only when Empty, the requirement for locked RaiseVip
        /// slots, the unlock button for locked Premium slots, the lock icon for any locked slot,
        /// player info for InProgress, LastMinute and Completed, and the progress bar for the two
        /// running states. The skill and stat images follow TrainingType whatever the state.
        /// </summary>
        void SetSlotObjectsState(TrainingSlotItem slot)
        {
            _windowAddPlayerButton.gameObject.SetActive(slot.State == ETrainingSlotState.Empty);
            _windowRequirementImage.SetActive(slot.State == ETrainingSlotState.Locked && slot.Type == ETrainingSlotType.RaiseVip);
            _windowUnlockButton.gameObject.SetActive(slot.State == ETrainingSlotState.Locked && slot.Type == ETrainingSlotType.Premium);
            WindowLockImage.SetActive(slot.State == ETrainingSlotState.Locked);
            _windowPlayerInfo.gameObject.SetActive(slot.State == ETrainingSlotState.InProgress ||
                                                      slot.State == ETrainingSlotState.LastMinute ||
                                                      slot.State == ETrainingSlotState.Completed);
            _windowSkillImage.gameObject.SetActive(slot.TrainingType == ETrainingType.Skill);
            _windowStatImage.gameObject.SetActive(slot.TrainingType == ETrainingType.Stat);
            _windowProgressBar.SetActive(slot.State == ETrainingSlotState.InProgress || slot.State == ETrainingSlotState.LastMinute);
            _windowCompletedImage.gameObject.SetActive(slot.State == ETrainingSlotState.Completed);
            // The level badge's parent is shown exactly when player info is hidden, that is for
            // Empty and Locked slots.
            _windowLevelImage.transform.parent.gameObject.SetActive(!_windowPlayerInfo.gameObject.activeSelf);
            // Only InProgress, LastMinute and Completed leave the button clickable here.
            _button.interactable = slot.State != ETrainingSlotState.Locked &&
                                  !(slot.State == ETrainingSlotState.Empty);
            // Price and currency icon appear together only while training runs; otherwise the big
            // caption takes their place.
            _buttonCurrency.gameObject.SetActive(slot.State == ETrainingSlotState.InProgress || slot.State == ETrainingSlotState.LastMinute);
            _buttonPrice.gameObject.SetActive(_buttonCurrency.gameObject.activeSelf);
            _buttonNameBig.gameObject.SetActive(!_buttonCurrency.gameObject.activeSelf);
        }
       
        /// <summary>
        /// Does nothing unless player info is visible, which SetSlotObjectsState must already have
        /// decided.
        /// </summary>
        void SetTrainingSectionData(TrainingSlotItem slot, bool isTutorialPlayed)
        {
            if (_windowPlayerInfo.gameObject.activeSelf)
            {
                if (slot.TrainingType == ETrainingType.Stat)
                {
                    // Stat price: TrainingCost while InProgress, HardCurrencyCost otherwise, and
                    // BoostHardCost in LastMinute or whenever the tutorial has not been played.
                    var price = slot.State == ETrainingSlotState.InProgress ? slot.TrainingCost : slot.HardCurrencyCost;
                    if (slot.State == ETrainingSlotState.LastMinute || !isTutorialPlayed)
                    {
                        price = slot.BoostHardCost;
                    }

                    // With no trainer assigned, the price text becomes "Wait for trainer" and the
                    // cancel button is disabled; the skill branch does the same.
                    IsWaitingForTrainer = slot.TrainingId == -1;
                    _buttonPrice.text = IsWaitingForTrainer ? "Wait for trainer" : $"{price:###,###,##0}";
                    CancelButton.interactable = !IsWaitingForTrainer;
                    // Capitalises only the first letter, e.g. "speed" becomes "Speed"; an empty
                    // CharacteristicName throws on index 0.
                    _windowStatName.text = char.ToUpper(slot.CharacteristicName[0]) + slot.CharacteristicName.Substring(1);
                    _windowPreviousStatText.text = Convert.ToString(slot.PrevCharacteristicValue);
                    _windowNewStatText.text = Convert.ToString(slot.NewCharacteristicValue);
                }
                else if (slot.TrainingType == ETrainingType.Skill)
                {
                    // SkillSetter gets the skill id and the skill image; the skill it returns
                    // supplies the name and a tooltip of name, blank line, description.
                    var skill = SkillSetter(slot.SkillId, _windowSkillImage);
                    _windowSkillName.text = skill.Name;
                    var tooltip = _windowSkillImage.GetComponent<TooltipButton>();
                    tooltip.TooltipText = skill.Name + Environment.NewLine + Environment.NewLine + skill.Description;

                    // Skill price: the skill's soft cost while InProgress, else BoostHardCost; in
                    // LastMinute before the tutorial is played it is fixed at cTutorialBoostCost.
                    int price = slot.State == ETrainingSlotState.InProgress ? skill.CostSoftCurrency : slot.BoostHardCost;
                    if (slot.State == ETrainingSlotState.LastMinute && !isTutorialPlayed)
                    {
                        price = cTutorialBoostCost;
                    }

                    IsWaitingForTrainer = slot.TrainingId == -1;
                    _buttonPrice.text = IsWaitingForTrainer ? "Wait for trainer" : $"{price:###,###,##0}";
                    CancelButton.interactable = !IsWaitingForTrainer;
                }
            }
        }

        #endregion

        #region Public props
        /// <summary>
        /// The last item given to SetSlotState, possibly with its State overridden there; null
        /// until the first call.
        /// </summary>
        public TrainingSlotItem SlotData { get; private set; }

        public Text TrainingTimeText
        {
            get { return _windowProgressTime; }
        }

        public Image TrainingProgressBar
        {
            get { return _windowProgressFiller; }
        }

        public Image WindowSkillImage
        {
            get { return _windowSkillImage; }
        }

        /// <summary>
        /// Owner-supplied lookups, SkillSetter from skill id and image to PlayerSkill and
        /// PlayerSetter from player id to PlayerInfo; both must be set before a slot with visible
        /// player info is shown.
        /// </summary>
        public Func<int, Image, PlayerSkill> SkillSetter { get; set; }

        public Func<int, PlayerInfo> PlayerSetter { get; set; }

        public Button BottomButton
        {
            get { return _button; }
        }

        public GameObject Holder
        {
            get { return _holder; }
        }

        public Button CancelButton
        {
            get { return _cancelButton; }
        }

        public GameObject WindowLockImage
        {
            get { return _windowLockImage; }
        }

        /// <summary>
        /// Same storage rule as IsWaitingForTrainer: the flag at Index - 1 in SlotsMetaInfo,
        /// reading false and ignoring writes when the array or SlotData is missing.
        /// </summary>
        public bool IsCancelling
        {
            get
            {
                if (SlotsMetaInfo != null && SlotData != null)
                {
                    return SlotsMetaInfo[SlotData.Index - 1].IsCancelling;
                }

                return false;
            }
            set
            {
                if (SlotsMetaInfo == null || SlotData == null)
                {
                    return;
                }

                SlotsMetaInfo[SlotData.Index - 1].IsCancelling = value;
            }
        }
        #endregion

        #region Private Fields

        /// <summary>
        /// Set by SetButtonProcessors and invoked only through OnCancelClicked.
        /// </summary>
        private Action<TrainingSlot> _onCancelButtonClicked;
        #endregion

        #region Private Fields

        private IUserGameData _userGameData;
        #endregion
    }
}
