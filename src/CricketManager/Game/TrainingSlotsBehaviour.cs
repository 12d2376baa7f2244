/*
 * Runs the training-slots screen. On enable it throws away any slot objects under the scroll
 * content and builds one slot UI per training slot item, wiring each slot's buttons back to this
 * behaviour. Each frame it refreshes countdowns and re-applies slot data when the controller flags
 * an update. Clicks are routed by slot state to server requests through ProcessTrainingRequest,
 * and failures go to ProcessError. Accepting a slot runs a skill effect animation alongside the
 * server call, and OnSlotAccepted waits for both before it animates the slot. Once the first
 * tutorial stage has passed, slot clicks change slot 0 locally instead of calling the server.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PrineFen.Foundation;

namespace CricketManager.Game
{
    public class TrainingSlotsBehaviour : CricketSceneBehaviour
    {
        /// <summary>
        /// Template slot object. GenerateTrainingSlots instantiates one copy per training slot item
        /// under the scroll content.
        /// </summary>
        [SerializeField]
        private GameObject _referenceSlot;

        [SerializeField]
        private ScrollRect _slotScrollRect;

        [SerializeField]
        private GameObject _backButton;

        [SerializeField]
        private MoneyPanel _moneyPanel;

        /// <summary>
        /// Supplies the sprite lists that the four skill-icon lookups search. UnloadPlayerAvatars
        /// sets it to null.
        /// </summary>
        [SerializeField]
        private SkillsData _textureContainer;

        /// <summary>
        /// Passed to EnableInputLock while the accept animation and request are in flight, and
        /// again when the lock is released.
        /// </summary>
        [SerializeField]
        private GameObject _inputLocker;

        /// <summary>
        /// Faded to 0.8 alpha when an accept starts and back to 0 afterwards. It is deactivated
        /// when the fade-out completes.
        /// </summary>
        [SerializeField]
        private Image _fadeImage;

        /// <summary>
        /// SetMaskComponents is called again after each change to slot objects or slot states.
        /// </summary>
        [SerializeField]
        private SoftMask _softMask;

        /// <summary>
        /// Assigned in OnSceneEnabled. Until then Update returns early.
        /// </summary>
        private TrainingSlotsState _parentSubState;
        private readonly Vector3 _buttonScale;
        /// <summary>
        /// Keyed by specialization name. SetSkillData looks up the ToString of a skill's
        /// specialization type here, so only these four names select an icon list.
        /// </summary>
        private readonly Dictionary<string, ESpecializationType> _playerSpecializations;
        private readonly List<TrainingSlot> _slots;
        private const float cAnimationTime = 0.2f;
        private const string cSkillFxPrefabName = "SkillFX";
        /// <summary>
        /// Counts the two completions an accept needs: the skill effect animation ending and the
        /// accept request succeeding. OnSlotAccepted proceeds only when both have arrived.
        /// </summary>
        private int _trainingAccepted;
        /// <summary>
        /// Set true by OnTrainingSlotsUpdated the first time the training tutorial popup is shown.
        /// From then on, OnSceneEnabled skips the tutorial fetch and OnSlotButtonClicked changes
        /// slot 0 locally.
        /// </summary>
        private bool _firstStagePassed;
        /// <summary>
        /// Slot of the most recent accept. ProcessError re-enables its bottom button on any request
        /// failure.
        /// </summary>
        private TrainingSlot _lastActiveTrainingSlot;
        /// <summary>
        /// ShowSharingPopup reads this item to decide which popup type to show.
        /// </summary>
        private TrainingSlotItem _lastActiveTrainingSlotItem;
        /// <summary>
        /// Threshold for the absolute horizontal ScrollRect velocity above which the scrolling
        /// sound plays.
        /// </summary>
        private const float cMinPlaySoundScrollVelocity = 300f;
        /// <summary>
        /// True once GenerateTrainingSlots has finished. Update applies controller refreshes only
        /// while it is set, and OnTrainingSlotsUpdated clears it before rebuilding.
        /// </summary>
        private bool _generated;

        public TrainingSlotsBehaviour()
        {
            _buttonScale = new Vector3(0.7f, 0.7f, 0.7f);
            // Each key is the name of the matching ESpecializationType value.
            _playerSpecializations = new Dictionary<string, ESpecializationType>()
		    {
		        {"Bowling",ESpecializationType.Bowling},
		        {"Batting",ESpecializationType.Batting},
		        {"Fielding",ESpecializationType.Fielding},
                {"Keeping",ESpecializationType.Keeping},
		    };
		    _slots = new List<TrainingSlot>();
        }

        public override void OnSceneEnabled ()
        {
            base.OnSceneEnabled();
            // Must run first, because every later step reads the parent state.
            _parentSubState = GetParentState<TrainingSlotsState>();
            _moneyPanel.AssignCurrencyClickProcessor(OnAddCurrencyClicked);
            _slots.Clear();
            // The child count is read once, and index 0 is destroyed each time. DestroyImmediate
            // removes the child at once, so the next child shifts to index 0 and each original
            // child is destroyed exactly once.
            var generated = _slotScrollRect.content.childCount;
            for (int i = 0; i < generated; ++i)
            {
                DestroyImmediate(_slotScrollRect.content.GetChild(0).gameObject);
            }
            ResetScene();
            // Outside the tutorial, the screen is built from the controller's cached slots. In the
            // tutorial, the first visit fetches slots and the later visit reuses user data.
            if(!_parentSubState.IsOnTutorial)
            {
                OnTrainingSlotsUpdated(new ServerApiData.GetTrainingSlots{SlotItems = _parentSubState.UserGameDataController.TrainingSlots});
            }
            else
            {
                if(!_firstStagePassed)
                {
                    _parentSubState.UserGameData.Training.GetTrainingSlots((slots =>
                    {
                        // Overwrites the user's first three slots with the tutorial items, so at
                        // least three slots must exist.
                        _parentSubState.UserGameData.TrainingSlots[0] = _parentSubState.TutorialSlot;
                        _parentSubState.UserGameData.TrainingSlots[1] = _parentSubState.TutorialSlotLocked1;
                        _parentSubState.UserGameData.TrainingSlots[2] = _parentSubState.TutorialSlotLocked2;
                        
                        // GenerateTrainingSlots builds from the user data, not from this response.
                        // The response only supplies the array length used to size SlotsMetaInfo.
                        slots.SlotItems[0] = _parentSubState.TutorialSlot;
                        OnTrainingSlotsUpdated(slots);
                    }), null, false);
                }
                else
                {
                    // On a tutorial visit after the first stage, slot 0 is forced into Training so
                    // the tutorial resumes from that step.
                    _parentSubState.UserGameData.TrainingSlots[0].State = ETrainingSlotState.Training;
                    var training = new ServerApiData.GetTrainingSlots {SlotItems = _parentSubState.UserGameData.TrainingSlots};
                    OnTrainingSlotsUpdated(training);
                }
            }
            _softMask.SetMaskComponents();
            // Issued after the screen is built from existing data. No callback is passed here.
            _parentSubState.UserGameDataController.Training.GetTrainingSlots();
        }

        /// <summary>
        /// Frees each slot's player sprites and drops the reference to the skill icon container.
        /// </summary>
        public void UnloadPlayerAvatars()
        {
            for (int i = 0;i < _slots.Count; i++)
            {
                _slots[i].UnloadPlayerSprites();
            }
            _textureContainer = null;//free textures
        }

        public void UpdateTrainingSlots()
        {
			// Results go to the parent state's success and failure handlers, not to this
			// behaviour.
			_parentSubState.UserGameData.Training.GetTrainingSlots(_parentSubState.OnTrainingSlotsUpdateSuccess, _parentSubState.OnRequestFailed);
        }

        public void PlaySound(bool failure)
        {
            _parentSubState.SoundController.PlayButtonClickSound();
        }

        public void OnBackButtonClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            // Stops horizontal dragging while the content slides out. The back navigation runs
            // only after the slide animation finishes.
            _slotScrollRect.horizontal = false;
            EndScene(true,(() => _parentSubState.ProcessBackClick()));
        }

        public void Update()
        {
            if (_parentSubState == null)
                return;
            if (_parentSubState.UserGameDataController.TrainingSlots != null)
            {
                // Treats _slots[i] and TrainingSlots[i] as the same slot, so both lists must share
                // order and the controller list must be at least as long.
                for (int i = 0; i < _slots.Count; i++)
                {
                    if (_parentSubState.UserGameDataController.TrainingSlots[i].State ==
                        ETrainingSlotState.Boosted)
                    {
                        SetProgressState(i);
                    }
                }
            }
            // The flag is cleared after one refresh, so each update flag causes exactly one
            // SetTrainingSlotsData call.
            if(_generated && _parentSubState.UserGameDataController.Training.SlotsUpdated)
            {
                SetTrainingSlotsData();
                _parentSubState.UserGameDataController.Training.SlotsUpdated = false;
            }
        }

        public void OnAddCurrencyClicked(ECurrencyType type)
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            // Opens the shop for the clicked currency type, passing TrainingRootState as the state
            // to return to.
            EndScene(true, (() => _parentSubState.SubSceneSwitcher.ParentStateSwitcher.SetState<ShopState>(typeof(TrainingRootState), type)));
        }

        /// <summary>
        /// Pairs each slot object with the controller's item at the same index. Slots waiting for a
        /// trainer refresh only once CanAcceptSlot allows it. A slot that has just entered
        /// cancelling always gets one refresh, because FirstUpdateAfterCancelling starts false.
        /// After that it refreshes only when CanAcceptSlot passes. Any other state resets the flag
        /// so the next cancel again gets an immediate refresh.
        /// </summary>
        public void SetTrainingSlotsData ()
        {
            for (int i = 0; i < _slots.Count; i++)
            {
                TrainingSlotItem slotItem = _parentSubState.UserGameDataController.TrainingSlots[i];
                if (_slots[i].IsWaitingForTrainer)
                {
                    if (_parentSubState.UserGameData.Training.CanAcceptSlot(slotItem.Index))
                    {
                        _slots[i].SetSlotState(slotItem, _parentSubState.UserGameDataController.User.TutorialStates[ETutorialState.Training].IsTutorialPlayed);
                    }
                }
                else if (_slots[i].IsCancelling)
                {
                    if (_parentSubState.UserGameData.Training.CanAcceptSlot(slotItem.Index) || !_slots[i].FirstUpdateAfterCancelling)
                    {
                        _slots[i].FirstUpdateAfterCancelling = true;
                        _slots[i].SetSlotState(slotItem, _parentSubState.UserGameDataController.User.TutorialStates[ETutorialState.Training].IsTutorialPlayed);
                    }
                }
                else
                {
                    _slots[i].FirstUpdateAfterCancelling = false;
                    _slots[i].SetSlotState(slotItem, _parentSubState.UserGameDataController.User.TutorialStates[ETutorialState.Training].IsTutorialPlayed);
                }
            }
            _softMask.SetMaskComponents();
        }

        public void OnSlotScrollValueChanged ()
        {
            // Uses the absolute x velocity so both scroll directions count. Because it fires on
            // each value change, the sound repeats while scrolling stays fast.
            if (Mathf.Abs(this._slotScrollRect.velocity.x) > cMinPlaySoundScrollVelocity)
            {
                _parentSubState.SoundController.PlayScrolling();
            }
        }

        #region Animation

        protected void ResetScene()
        {
            ProcessScene();
        }

        /// <summary>
        /// Scales the back button in to 0.7 and shows the money panel. ResetScene calls this on
        /// each enable.
        /// </summary>
        protected void ProcessScene()
        {
            _parentSubState.UiAnimationControllerV2.ScaleObject(_backButton, cAnimationTime, _buttonScale, true);
            _moneyPanel.ShowMoneyPanel(true, null);
        }

        /// <summary>
        /// The callback runs when the content has slid down out of view. With leaveScreen false,
        /// the money panel and back button stay, which is what the TrainingPlayers switch uses.
        /// </summary>
        private void EndScene(bool leaveScreen, Action callback = null)
        {
            _parentSubState.UiAnimationControllerV2.MoveObjectOutOfScreen(_slotScrollRect.content.gameObject, cAnimationTime,
                UiAnimationController.EMoveDirection.Down, true, callback);

            if (leaveScreen)
            {
                _moneyPanel.ShowMoneyPanel(false, null);
                _parentSubState.UiAnimationControllerBase.ScaleObject(_backButton, cAnimationTime, false, false);
            }
        }

        #endregion

        #region Slots Data

        private void SetSlotStates()
        {
        }

        private void GenerateTrainingSlots()
        {
            // Uses the same clear-then-destroy-index-0 loop as OnSceneEnabled, so no stale slot
            // objects remain.
            _slots.Clear();
            var generated = _slotScrollRect.content.childCount;
            for (int i = 0; i < generated; ++i)
            {
                DestroyImmediate(_slotScrollRect.content.GetChild(0).gameObject);
            }
            // _slots is filled in the order of UserGameData.TrainingSlots, which is what the index
            // pairing in Update and SetTrainingSlotsData depends on.
            foreach (TrainingSlotItem slotItem in _parentSubState.UserGameData.TrainingSlots)
            {
                GameObject slotObject = Instantiate(_referenceSlot);
                slotObject.transform.SetParent(_slotScrollRect.content);
                // SetParent keeps the world transform by default, which alters local scale.
                // Resetting to one makes every slot match the template's scale.
                slotObject.transform.localScale = Vector3.one;
                TrainingSlot slot = slotObject.GetComponent<TrainingSlot>();
                slot.SetUserDataController(_parentSubState.UserGameDataController);
                slot.SkillSetter = SetSkillData;
                slot.PlayerSetter = SetPlayerData;
                slot.SetSlotState(slotItem, _parentSubState.UserGameDataController.User.TutorialStates[ETutorialState.Training].IsTutorialPlayed);

                // Only premium slots get a buy handler. All other slots receive null.
                Action<TrainingSlot> onPremiumSlotAdd = null;
                if (slotItem.Type == ETrainingSlotType.Premium)
                {
                    onPremiumSlotAdd = OnBuyPremiumTrainingButtonClicked;
                }
                slot.SetButtonProcessors(OnAddPlayerButtonClicked,OnSlotButtonClicked,OnCancelButtonClicked,onPremiumSlotAdd);
                _slots.Add(slot);
            }

            _generated = true;
        }

        private void SetProgressState(int index)
        {
            // Remaining time until the slot's end date, in UTC.
            TimeSpan remain = _parentSubState.UserGameData.TrainingSlots[index].TrainingEndDate - DateTime.UtcNow;
            // Triggers the switch to Ready only once, when time has run out and the slot is not
            // already Ready. It then refreshes every slot and disables this slot's button.
            if (remain.TotalSeconds < 0 && _parentSubState.UserGameData.TrainingSlots[index].State != ETrainingSlotState.Ready)
            {
                _parentSubState.UserGameData.TrainingSlots[index].State = ETrainingSlotState.Ready;
                SetTrainingSlotsData();
                _slots[index].SetButtonAsDisabled();
            }
            else
            {
                // Fraction of time still remaining, so the bar empties as training runs. For
                // example, a 3600 s duration with 900 s left gives a fill of 0.25 and the text
                // 00:15:00.
                double totalAmount = remain.TotalSeconds /
                                     _parentSubState.UserGameData.TrainingSlots[index].TrainingDuration.TotalSeconds;
                // TimeSpan.Hours is only the hours component, so whole days are not included in
                // the text.
                _slots[index].TrainingTimeText.text = $"{remain.Hours:00}:{remain.Minutes:00}:{Mathf.Clamp(remain.Seconds, 0, int.MaxValue):00}";
                _slots[index].TrainingProgressBar.fillAmount = (float)totalAmount;
            }
        }

        private void OnSlotButtonClicked(TrainingSlot slot)
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            bool tutorialPlayed = _parentSubState.UserGameDataController.User.TutorialStates[ETutorialState.Training].IsTutorialPlayed;
            // Once the first tutorial stage has passed, repeated clicks walk slot 0 locally
            // through Training, Boosted, Ready and Empty. Otherwise each state sends its own
            // request.
            switch (slot.SlotData.State)
            {
                case ETrainingSlotState.Ready:
                    {
                        if (_firstStagePassed)
                        {
                            _parentSubState.UserGameData.TrainingSlots[0].State = ETrainingSlotState.Empty;
                            slot.SetSlotState(_parentSubState.UserGameData.TrainingSlots[0], tutorialPlayed);
                            // The fetch result sets SlotsUpdated, and Update then re-applies all
                            // slot data on a later frame.
                            _parentSubState.UserGameData.Training.GetTrainingSlots(slots => { _parentSubState.UserGameData.Training.SlotsUpdated = true; });
                            _softMask.SetMaskComponents();
                        }
                        else
                        {
                            OnAcceptClick(slot);
                        }
                    }
                    break;
                case ETrainingSlotState.Boosted:
                    {
                        if (_firstStagePassed)
                        {
                            _parentSubState.UserGameData.TrainingSlots[0].State = ETrainingSlotState.Ready;
                            slot.SetSlotState(_parentSubState.UserGameData.TrainingSlots[0], tutorialPlayed);
                            _softMask.SetMaskComponents();
                        }
                        else
                        {
                            // Compares the booster balance with the slot's boost cost. When the
                            // balance is short, only a message is shown and no request is sent.
                            if (_parentSubState.UserGameDataController.UserBalance.Boosters < slot.SlotData.BoostHardCost)
                            {
                                _parentSubState.AppTools.MessageBox("Not enough hard currency");
                            }
                            else
                            {
                                // Adapts BoostTraining to ProcessTrainingRequest. i is the slot's
                                // TrainingId, action is the success wrapper and arg3 is
                                // ProcessError. No completion callback is passed, so nothing
                                // further happens here on success.
                                ProcessTrainingRequest(slot, (i, action, arg3) =>
                                {
                                    _parentSubState.UserGameDataController.Training.BoostTraining(i, training =>
                                    {
                                        action(training);
                                    }, arg3);
                                });
                            }
                        }
                    }
                    break;
                case ETrainingSlotState.Training:
                    {
                        if (_firstStagePassed)
                        {
                            _parentSubState.UserGameData.TrainingSlots[0].State = ETrainingSlotState.Boosted;
                            slot.SetSlotState(_parentSubState.UserGameData.TrainingSlots[0], tutorialPlayed);
                            _softMask.SetMaskComponents();
                        }
                        else
                        {
                            ProcessTrainingRequest(slot, (i, action, arg3) =>
                            {
                                // Same adapter pattern as the boost case, calling StartTraining.
                                _parentSubState.UserGameDataController.Training.StartTraining(i, training =>
                                {
                                    action(training);
                                }, arg3);
                            });
                        }
                    }

                    break;
                case ETrainingSlotState.Empty:
                    // Opens the TrainingPlayers sub-scene for this slot index once the content has
                    // slid away. The money panel and back button are kept.
                    if (_parentSubState.UserGameData.Training.CanAcceptSlot(slot.SlotData.Index))
                    {
                        EndScene(false, (() => _parentSubState.SubSceneSwitcher.SwitchToScene("TrainingPlayers", slot.SlotData.Index)));
                    }
                    break;
            }
        }

        private void OnAcceptClick(TrainingSlot slot)
        {
            // Returns without locking input or fading when the slot cannot be accepted.
            if (!_parentSubState.UserGameData.Training.CanAcceptSlot(slot.SlotData.Index))
                return;
            // Reset here so completions from an earlier accept cannot count toward this one.
            _trainingAccepted = 0;
            // Input stays locked until OnSlotScaled. If the server accept fails, OnSlotAccepted
            // gets only one call, so the accept error handler releases the lock and the fade.
            _parentSubState.EnableInputLock(true, _inputLocker);
            _fadeImage.gameObject.SetActive(true);
            _parentSubState.UiAnimationControllerBase.FadeObject(_fadeImage.gameObject, cAnimationTime, 0.8f);
            // The accept request is not sent until this prefab has loaded.
            _parentSubState.ResourcesManager.GetAsset<GameObject>("meshes/prefabs/main", cSkillFxPrefabName,
                prefab => OnSkillFxPrefabLoaded(prefab, slot));
        }

        private void OnSkillFxPrefabLoaded(GameObject skillPrefab, TrainingSlot slot)
        {
            GameObject skillObject = Instantiate(skillPrefab);
            SkillUpgradeAnimation animation = skillObject.GetComponent<SkillUpgradeAnimation>();
            // The animation's completion is one of the two OnSlotAccepted calls. The other comes
            // from the request success below.
            animation.AnimateAchievement(skillObject.transform.position, slot.WindowSkillImage.transform.position,
                slot.SlotData.SkillName, slot.WindowSkillImage.sprite, 1f, () => OnSlotAccepted(slot));

            slot.CancelButton.interactable = true;
            // Disables the bottom button so the accept cannot be repeated while it is in flight.
            // OnSlotScaled or ProcessError turns it back on.
            slot.BottomButton.interactable = false;

            _lastActiveTrainingSlot = slot;
            _lastActiveTrainingSlotItem = slot.SlotData;

            ProcessTrainingRequest(
                slot,
                (i, action, arg3) =>
                    _parentSubState.UserGameDataController.Training.AcceptTraining(i,
                        training =>
                        {
                            action(training);
                            // After a successful accept, the user's player list is refreshed as
                            // well.
                            _parentSubState.UserGameData.Team.UpdateUserPlayers();
                        }
                        , data =>
                        {
                            // arg3 is ProcessError, supplied by ProcessTrainingRequest.
                            arg3(data);
                            _parentSubState.UiAnimationControllerBase.FadeObject(_fadeImage.gameObject, cAnimationTime, 0, () => { _fadeImage.gameObject.SetActive(false); });
                            _parentSubState.EnableInputLock(false, _inputLocker);
                        }), () => OnSlotAccepted(slot));
        }

        /// <summary>
        /// For example, if the animation ends first, the counter goes to 1 and nothing happens.
        /// When the request succeeds, it reaches 2 and is reset. The fade then runs, the slot
        /// shrinks, is set to Empty and refreshed, and grows back. The sharing popup is shown as
        /// the regrow starts, and input is unlocked only when the regrow finishes.
        /// </summary>
        private void OnSlotAccepted(TrainingSlot slot)
        {
            _trainingAccepted++;
            if (_trainingAccepted == 2)
            {
                _trainingAccepted = 0;
                _parentSubState.UiAnimationControllerBase.FadeObject(_fadeImage.gameObject, cAnimationTime, 0,() => { _fadeImage.gameObject.SetActive(false); });

                _parentSubState.UiAnimationControllerBase.ScaleObject(slot.gameObject, cAnimationTime, false, false, () =>
                {
                    slot.SlotData.State = ETrainingSlotState.Empty;
                    SetTrainingSlotsData();
                    _parentSubState.UiAnimationControllerBase.ScaleObject(slot.gameObject, cAnimationTime, true, false,
                        () =>
                        {
                            OnSlotScaled(slot);
                        });
                    ShowSharingPopup();
                });
            }
        }

        private void OnSlotScaled(TrainingSlot slot)
        {
            slot.BottomButton.interactable = true;
            _parentSubState.EnableInputLock(false, _inputLocker);
        }


        private void ShowSharingPopup()
        {
            // For skill training, the popup shows the specialization of the matching available
            // skill. If no skill id matches, no popup is shown.
            if (_lastActiveTrainingSlotItem.TrainingType == ETrainingType.Skill)
            {
                PlayerSkill boostedSkill = null;
                foreach (var skillSet in _parentSubState.UserGameDataController.AvailableSkills)
                {
                    if (skillSet.SkillId == _lastActiveTrainingSlotItem.SkillId)
                    {
                        boostedSkill = skillSet;
                        break;
                    }
                }
                if (boostedSkill != null)
                {
                    _parentSubState.ShowSharingPopup(boostedSkill.SkillSpecializationType);
                }
            }
            else
            {
                // For characteristic training, only "strength" and "speed" map explicitly. Any
                // other name falls back to passing.
                EPlayerCharacteristicType eType = EPlayerCharacteristicType.passing;
                switch (_lastActiveTrainingSlotItem.CharacteristicName)
                {
                    case "strength":
                        eType = EPlayerCharacteristicType.strength;
                        break;
                    case "speed":
                        eType = EPlayerCharacteristicType.speed;
                        break;
                }
                _parentSubState.ShowSharingPopup(eType);
            }
        }

        private void ProcessTrainingRequest(TrainingSlot slot, Action<int, Action<IServerApiResponse>, Action<RequestErrorData>> request, Action callback = null)
        {
            // The response object is not inspected. Success only runs the optional callback, and
            // failures go to ProcessError unless the request wrapper intercepts them.
            request(slot.SlotData.TrainingId,
                info =>
                {
                    if (callback != null)
                        callback();
                }, ProcessError);
        }

        private void ProcessError(RequestErrorData data)
        {
            if (_lastActiveTrainingSlot != null)
            {
                _lastActiveTrainingSlot.BottomButton.interactable = true;
            }
            _parentSubState.AppTools.MessageBox(data.ErrorDescription);
            // Also hides the splash screen that the premium purchase shows.
            _parentSubState.SplashScreen.HideSceneSplashScreen();
        }

        private void OnAddPlayerButtonClicked(TrainingSlot slot)
        {
            // An empty slot opens the player picker when it can be accepted. A slot in training is
            // handled as a cancel.
            switch (slot.SlotData.State)
            {
                case ETrainingSlotState.Empty:
                    if (_parentSubState.UserGameData.Training.CanAcceptSlot(slot.SlotData.Index))
                    {
                        _parentSubState.SoundController.PlayButtonClickSound();
                        EndScene(false, (() => _parentSubState.SubSceneSwitcher.SwitchToScene("TrainingPlayers", slot.SlotData.Index)));
                    }
                    break;
                case ETrainingSlotState.Training:
                    OnCancelButtonClicked(slot);
                    break;
            }
        }

        private void OnCancelButtonClicked(TrainingSlot slot)
        {
            _parentSubState.SoundController.PlayButtonClickSound();

            ProcessTrainingRequest(slot, (i, action, arg3) =>
            {
                _parentSubState.UserGameDataController.Training.CancelTraining(i, training =>
                {
                    action(training);
                }, arg3);
            }, () =>
            {
                // SetPlayerData returns a fresh placeholder with PlayerId -1 when no player
                // matches, so in that case the flag is set on an object that is not stored.
                SetPlayerData(slot.SlotData.PlayerId).IsOnTraining = false;
                // Refetches the slots after the cancel succeeds. A failure of this refetch goes to
                // the parent's OnRequestFailed, not to ProcessError.
                _parentSubState.UserGameData.Training.GetTrainingSlots((slots) => {
                    SetTrainingSlotsData();
                    _parentSubState.SplashScreen.HideSceneSplashScreen();
                }, _parentSubState.OnRequestFailed);
            });

        }

        private void OnBuyPremiumTrainingButtonClicked(TrainingSlot slot)
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            // The splash is hidden after the refetch succeeds, or by ProcessError if either
            // request fails.
            _parentSubState.SplashScreen.ShowSceneSplashScreen();

            _parentSubState.UserGameData.Training.BuyPremiumTrainingGround(slot.SlotData.Index, training =>
            {
                _parentSubState.UserGameData.Training.GetTrainingSlots((slots) =>
                {
                    SetTrainingSlotsData();
                    _parentSubState.SplashScreen.HideSceneSplashScreen();
                }, ProcessError);
            }, ProcessError);
        }

        #endregion

        #region Textures

        /// <summary>
        /// Assigned as each slot's SkillSetter. It returns the available skill whose id matches, or
        /// a placeholder with SkillId -1 and an empty name, and sets the icon only when a real
        /// skill is found.
        /// </summary>
        private PlayerSkill SetSkillData(int skillId, Image skillImage)
        {
            PlayerSkill tempInfo = new PlayerSkill
            {
                SkillId = -1,
				Name = string.Empty
			};

            foreach (var skillSet in _parentSubState.UserGameDataController.AvailableSkills)
            {
                if (skillSet.SkillId == skillId)
                {
                    tempInfo = skillSet;
                    break;
                }
            }
            if (tempInfo.SkillId != -1)
            {
                // Converts the specialization to its name and maps it through the dictionary. A
                // name outside the four keys leaves the image unchanged.
                if (_playerSpecializations.ContainsKey(tempInfo.SkillSpecializationType.ToString()))
                {
                    switch (_playerSpecializations[tempInfo.SkillSpecializationType.ToString()])
                    {
                        case ESpecializationType.Batting:
                            ShowBattingSkillIcon(tempInfo, skillImage);
                            break;
                        case ESpecializationType.Bowling:
                            ShowBowlingSkillIcon(tempInfo, skillImage);
                            break;
                        case ESpecializationType.Fielding:
                            ShowFieldingSkillIcon(tempInfo, skillImage);
                            break;
                        case ESpecializationType.Keeping:
                            ShowKeepingSkillIcon(tempInfo, skillImage);
                            break;
                    }
                }
            }
            return tempInfo;
        }

        private PlayerInfo SetPlayerData(int playerId)
        {
            // Assigned as each slot's PlayerSetter. It returns the matching user player, or a new
            // placeholder with PlayerId -1.
            var tempPlayerInfo = new PlayerInfo{PlayerId = -1,FirstName = string.Empty};
            foreach (var playersSet in _parentSubState.UserGameDataController.UserPlayers)
            {
                if (playersSet.PlayerId == playerId)
                {
                    tempPlayerInfo = playersSet;
                    break;
                }
            }
            return tempPlayerInfo;
        }

        private void ShowBowlingSkillIcon(PlayerSkill skill, Image imageSkill)
        {
            // Casts the skill id to the bowling skill enum and takes the first icon whose
            // SkillName matches. With no match the sprite is left as it was. The batting, fielding
            // and keeping lookups below work the same way.
            foreach (BowlingSkillIcon bowlingSkillIcon in _textureContainer.PlayerBowlingSkills)
            {
                if (bowlingSkillIcon.SkillName == (EBowlingSkills)skill.SkillId)
                {
                    imageSkill.sprite = bowlingSkillIcon.SkillSprite;
                    break;
                }
            }
        }

        private void ShowBattingSkillIcon(PlayerSkill skill, Image imageSkill)
        {
            foreach (BattingSkillsIcon battingSkillIcon in _textureContainer.PlayerBattingSkills)
            {
                if (battingSkillIcon.SkillName == (EBattingSkills)skill.SkillId)
                {
                    imageSkill.sprite = battingSkillIcon.SkillSprite;
                    break;
                }
            }
        }

        private void ShowFieldingSkillIcon(PlayerSkill skill, Image imageSkill)
        {
            foreach (FieldingSkillsIcon fieldingSkillIcon in _textureContainer.PlayerFieldingSkills)
            {
                if (fieldingSkillIcon.SkillName == (EFieldingSkills)skill.SkillId)
                {
                    imageSkill.sprite = fieldingSkillIcon.SkillSprite;
                    break;
                }
            }
        }
        private void ShowKeepingSkillIcon(PlayerSkill skill, Image imageSkill)
        {
            foreach (KeepingSkillsIcon keepingSkillIcon in _textureContainer.PlayerKeepingSkills)
            {
                if (keepingSkillIcon.SkillName == (EKeepingSkills)skill.SkillId)
                {
                    imageSkill.sprite = keepingSkillIcon.SkillSprite;
                    break;
                }
            }
        }

       private void OnTrainingSlotsUpdated(ServerApiData.GetTrainingSlots trainingSlots)
        {
            // SlotsMetaInfo is static, so it is sized once from the first response's slot count
            // and kept across later openings of this screen.
            if(TrainingSlot.SlotsMetaInfo == null)
            {
                TrainingSlot.SlotsMetaInfo = new TrainingSlot.TrainingSlotsMetaInfo[trainingSlots.SlotItems.Length];
            }        
            // Cleared so Update does not apply refreshes while the slot objects are being rebuilt.
            _generated = false;
            GenerateTrainingSlots();
            var transformSize = _slotScrollRect.content.GetComponent<RectTransform>().sizeDelta;
            // Places the content at an x offset equal to its own width.
            _slotScrollRect.content.localPosition = new Vector3(transformSize.x, 0);
            _parentSubState.SplashScreen.HideSceneSplashScreen();

            if (!_parentSubState.UserGameDataController.User.TutorialStates[ETutorialState.Training].IsTutorialPlayed)
            {
                // The first tutorial popup uses stage 0 and the later visit uses stage 4. The
                // arguments reference _slots[0] and _slots[2], so at least three slots must have
                // been generated.
                var stateIndex = _firstStagePassed ? 4 : 0;
                _firstStagePassed = true;
                var arguments = new object[] { ETutorialState.Training, stateIndex, _slots[0].Holder, _slots[0].BottomButton.gameObject, (Action)(() => { OnSlotButtonClicked(_slots[0]); }) , _slots[2].WindowLockImage};
                _parentSubState.PopupController.ShowMessageBox(ENotificationType.TutorialPopup, type => { }, string.Empty, string.Empty, arguments);
                    _softMask.SetMaskComponents();
                }
            _softMask.SetMaskComponents();
        }

        #endregion

    }
}
