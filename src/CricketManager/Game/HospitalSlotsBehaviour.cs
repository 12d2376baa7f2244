/*
 * Drives the hospital slots screen. It fetches the healing slots for the parent sub-state's
 * healing type, builds one slot view per item from a reference object, and updates the progress
 * bars and timers of healing slots every frame. Slot buttons start, boost, accept or cancel
 * healing on the server through ProcessHealingRequest, which refetches every slot after a success
 * and refreshes the views. Accepting a healed slot also plays a flying effect, and the slot is
 * emptied only after both the server reply and the effect have finished. Server push events for
 * finished fitness or morale restores trigger a refetch while the scene is enabled, and during the
 * hospital tutorial clicks change the first item locally without server calls.
 */
using System;
using System.Collections.Generic;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using Cricket.Messaging;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class HospitalSlotsBehaviour : CricketSceneBehaviour
    {
        private const float cAnimationTime = 0.2f;
        /// <summary>
        /// Health runs on a 0–100 scale; SetProgressState also uses this value as the modulus.
        /// </summary>
        private const int cFullHealth = 100;

        private const string cHealthFxPrefabName = "HealthLevelUpFX";
        private const string cMoraleFxPrefabName = "MoralLevelUpFX";

        [SerializeField]
        private GameObject _referenceSlot;
        [SerializeField]
        private ScrollRect _slotScrollRect;
        /// <summary>
        /// The parent activates this and brings it to the front while an accept runs, so that
        /// clicks are blocked.
        /// </summary>
        [SerializeField]
        private GameObject _inputLocker;
        [SerializeField]
        private Image _fadeImage;
        [SerializeField]
        private SoftMask _softMask;

        private HospitalSlotsState _parentSubState;
        /// <summary>
        /// Slot views in the same order as _healingSlotItems: view i shows item i.
        /// </summary>
        private readonly List<HealingSlot> _slots = new List<HealingSlot>();
        private HealingSlotItem[] _healingSlotItems;
        /// <summary>
        /// Counts the two completions an accept waits for; see OnSlotAccepted.
        /// </summary>
        private int _healingAccepted;
        /// <summary>
        /// Set when the tutorial popup is shown. While it is true, a click on any slot changes
        /// _healingSlotItems[0] locally, and a later enable replaces slot 0 with a fixed item.
        /// </summary>
        private bool _isStartedTutorial;

        /// <summary>
        /// Slot whose bottom button ProcessError re-enables; only OnCompletedSlotClicked sets it.
        /// </summary>
        private HealingSlot _lastActiveHealingSlot;

        /// <summary>
        /// The parent unsubscribes the push events and slides the slot list out, handing callback
        /// to that animation.
        /// </summary>
        public override void FinishScene(Action callback)
        {
            var slotsScrollRectObj = _slotScrollRect.content.gameObject;
            _parentSubState.EndScene(slotsScrollRectObj, callback);
        }

        public override void OnSceneEnabled()
        {
            base.OnSceneEnabled();

            _parentSubState = GetParentState<HospitalSlotsState>();

            _slots.Clear();

            // Runs once per child and always removes index 0; DestroyImmediate detaches that child
            // at once, so the next one moves to index 0. Example: 3 children take 3 passes.
            for (var i = _slotScrollRect.content.childCount; i > 0; i--)
            {
                DestroyImmediate(_slotScrollRect.content.GetChild(0).gameObject);
            }

            ResetScene();

            _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);

            // The views are built in this callback. Until it runs, _slots is empty and Update does
            // nothing.
            _parentSubState.UserGameDataController.Hospital.GetHealingSlots(_parentSubState.HealingType,
                items =>
                {
                    _healingSlotItems = items.SlotItems;

                    // On an enable after the tutorial popup has already been shown, slot 0 becomes
                    // a fixed premium item holding the first user player, starting at 20 with 80
                    // to restore over 12 hours.
                    if (_isStartedTutorial)
                    {
                        _healingSlotItems[0] = new HealingSlotItem()
                        {
                            AmountRestored = 0,
                            AmountStarted = 20,
                            AmountToRestore = 80,
                            BoostCost = 80,
                            CurrencyType = ECurrencyType.Hard,
                            HealingDuration = TimeSpan.FromHours(12),
                            HealingEndDate = DateTime.UtcNow + TimeSpan.FromHours(12),
                            HealingType = EHealingType.Fitness,
                            PlayerName = _parentSubState.UserGameDataController.UserPlayers[0].ShortName,
                            Index = 1,
                            PlayerId = _parentSubState.UserGameDataController.UserPlayers[0].PlayerId,
                            State = EHealingSlotState.Player,
                            RestorationCost = 8000,
                            Type = EHealingSlotType.Premium,
                            HospitalBedId = 1
                        };
                    }

                    GenerateHealingSlots();

                    var size = _slotScrollRect.content.GetComponent<RectTransform>().sizeDelta;
                    _slotScrollRect.content.localPosition = new Vector3(size.x, 0);

                    _parentSubState.SplashScreen.HideSceneSplashScreen();

                    // The popup step is 3 the first time and 5 once the tutorial has started. Its
                    // action clicks slot 0, so at least one slot must exist.
                    if (!_parentSubState.UserGameDataController.User.TutorialStates[ETutorialState.Hospital].IsTutorialPlayed)
                    {
                        var step = _isStartedTutorial ? 5 : 3;
                        _isStartedTutorial = true;

                        var args = new object[]
                        {
                            ETutorialState.Hospital,
                            step,
                            _slots[0].Holder,
                            _slots[0].BottomButton.gameObject,
                            new Action(() =>
                            {
                                OnSlotButtonClicked(_slots[0]);
                            })
                        };

                        _parentSubState.PopupController.ShowMessageBox(ENotificationType.TutorialPopup, delegate { }, string.Empty, string.Empty, args);
                    }

                    _softMask.SetMaskComponents();
                },
                ProcessError, false);

            // Subscribed on every enable; EndScene, called from FinishScene, removes both
            // handlers.
            _parentSubState.WebSocketConnection.SubscribeProcessor(_parentSubState.WebSocketConnection[EWebSocketEventType.SubscribedData], "hospital_restore_fitness_finished", ProcessSlotsUpdate);
            _parentSubState.WebSocketConnection.SubscribeProcessor(_parentSubState.WebSocketConnection[EWebSocketEventType.SubscribedData], "hospital_restore_morale_finished", ProcessSlotsUpdate);

            _parentSubState.SoundController.PlayWindowAppearSound();

            // The logged name stays the generic one when the type is neither Fitness nor Morale.
            var screenName = "Hospital_add";
            if (_parentSubState.HealingType == EHealingType.Fitness)
            {
                screenName = "Hospital_fitness_add";
            }

            if (_parentSubState.HealingType == EHealingType.Morale)
            {
                screenName = "Hospital_morale_add";
            }

            AppRoot.LogScreen(screenName);
        }

        public void UnloadPlayerAvatars()
        {
            for (var i = 0; i < _slots.Count; i++)
            {
                _slots[i].UnloadPlayerSprites();
            }
        }

        /// <summary>
        /// failure is not used; every call plays the click sound.
        /// </summary>
        public void PlaySound(bool failure)
        {
            _parentSubState.SoundController.PlayButtonClickSound();
        }

        /// <summary>
        /// Reads _healingSlotItems by the index of _slots, so both must line up the way
        /// GenerateHealingSlots builds them.
        /// </summary>
        public void Update()
        {
            for (var i = 0; i < _slots.Count; i++)
            {
                if (_healingSlotItems[i].State == EHealingSlotState.IsHealing)
                {
                    SetProgressState(i);
                }
            }
        }

        public void OnAddCurrencyClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();
        }

        protected void ResetScene()
        {
            ProcessScene();
        }

        protected void ProcessScene()
        {
        }

        /// <summary>
        /// Push handler: refetches the items and refreshes the existing views by index instead of
        /// rebuilding them.
        /// </summary>
        private void ProcessSlotsUpdate(JSONNode data)
        {
            _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);

            _parentSubState.UserGameDataController.Hospital.GetHealingSlots(_parentSubState.HealingType,
                slots =>
                {
                    _healingSlotItems = slots.SlotItems;
                    SetHealingSlotsData();
                    _parentSubState.SplashScreen.HideSceneSplashScreen();
                }, _parentSubState.OnRequestFailed, true);
        }

        /// <summary>
        /// Rebuilds every view from _healingSlotItems. Each instance of the reference slot gets
        /// this behaviour's click handlers, player lookup and data controller before its state is
        /// applied.
        /// </summary>
        private void GenerateHealingSlots()
        {
            _slots.Clear();

            for (var i = _slotScrollRect.content.childCount; i > 0; i--)
            {
                DestroyImmediate(_slotScrollRect.content.GetChild(0).gameObject);
            }

            foreach (var healingSlot in _healingSlotItems)
            {
                var slot = Instantiate(_referenceSlot);
                slot.transform.SetParent(_slotScrollRect.content);
                // SetParent keeps the world transform by default, which can change the local
                // scale, so it is set back to one.
                slot.transform.localScale = Vector3.one;

                var slotInfo = slot.GetComponent<HealingSlot>();

                slotInfo.PlayerSetter = SetPlayerData;
                slotInfo.SetButtonProcessors(OnCancelButtonClicked, OnSlotButtonClicked, _parentSubState.HealingType);
                slotInfo.SetUserDataController(_parentSubState.UserGameDataController);

                slotInfo.SetSlotState(healingSlot);
                _slots.Add(slotInfo);
            }
        }

        /// <summary>
        /// Applies the current items to the existing views by index, then refreshes the soft mask.
        /// </summary>
        private void SetHealingSlotsData()
        {
            for (var index = 0; index < _slots.Count; ++index)
            {
                var healingSlot = _healingSlotItems[index];
                _slots[index].SetSlotState(healingSlot);
            }

            _softMask.SetMaskComponents();
        }

        private void SetProgressState(int index)
        {
            // Progress comes from the remaining time over the full duration. Example: 3 h left of
            // 12 h gives dif 0.25, and with 20 started and 80 to restore, health = 20 + 80 × 0.75
            // = 80, so the bar fills to 0.8.
            var time = _healingSlotItems[index].HealingEndDate - DateTime.UtcNow;

            var dif = time.TotalSeconds / _healingSlotItems[index].HealingDuration.TotalSeconds;

            var health = _slots[index].SlotData.AmountStarted + _slots[index].SlotData.AmountToRestore * (1 - dif);
            var percentage = health * 0.01f;

            // The modulus keeps the value below 100, and the price text shows the health still
            // missing: 80 shows "20".
            var intHealth = (Mathf.FloorToInt((float)health)) % cFullHealth;

            _slots[index].ButtonPrice.text = Convert.ToString(cFullHealth - intHealth);
            // Hours, Minutes and Seconds are components of the remaining span. Each is clamped at
            // 0, so an end date that has passed shows 00:00:00.
            _slots[index].HealingTimeText.text = string.Format("{0:00}:{1:00}:{2:00}",
                                                               Mathf.Clamp(time.Hours, 0, int.MaxValue),
                                                               Mathf.Clamp(time.Minutes, 0, int.MaxValue),
                                                               Mathf.Clamp(time.Seconds, 0, int.MaxValue));
            _slots[index].HealingProgressBar.fillAmount = (float)percentage;

            if (time.TotalSeconds < 0f && _healingSlotItems[index].State != EHealingSlotState.IsHealing)
            {
                _slots[index].CancelButton.interactable = false;
                _slots[index].BottomButton.interactable = false;
            }
        }

        /// <summary>
        /// Dispatches on the slot's state: Healed accepts, IsHealing boosts, Player starts healing,
        /// and Empty opens the players scene for this slot. Tutorial branches return before the
        /// shared tail, so only the other paths re-enable the cancel button.
        /// </summary>
        private void OnSlotButtonClicked(HealingSlot slot)
        {
            _parentSubState.SoundController.PlayButtonClickSound();

            switch (slot.SlotData.State)
            {
                case EHealingSlotState.Healed:
                    {
                        // Final tutorial step: item 0 goes from Healed to Empty and the tutorial
                        // flag is cleared, after Player → IsHealing → Healed in the branches
                        // below.
                        if (_isStartedTutorial)
                        {
                            _healingSlotItems[0].State = EHealingSlotState.Empty;
                            slot.SetSlotState(_healingSlotItems[0]);
                            _isStartedTutorial = false;
                            _softMask.SetMaskComponents();
                            return;
                        }
                        else
                        {
                            OnCompletedSlotClicked(slot);
                        }
                    }
                    break;
                case EHealingSlotState.IsHealing:
                    {
                        if (_isStartedTutorial)
                        {
                            _healingSlotItems[0].State = EHealingSlotState.Healed;
                            slot.SetSlotState(_healingSlotItems[0]);
                            _softMask.SetMaskComponents();
                            return;
                        }
                        else
                        {
                            _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);
                            // act is ProcessHealingRequest's refetch continuation; the local
                            // Healed state is set after act is called with the boost reply.
                            ProcessHealingRequest(slot, (slotIndex, act, arg3) =>
                            {
                                _parentSubState.UserGameDataController.Hospital.BoostHealing(
                                    slotIndex,
                                    _parentSubState.HealingType,
                                    data =>
                                    {
                                        act(data);
                                        slot.SlotData.State = EHealingSlotState.Healed;

                                        slot.SetSlotState(slot.SlotData);
                                        _softMask.SetMaskComponents();
                                    },
                                    _parentSubState.OnRequestFailed);
                            });
                        }
                        break;
                    }
                case EHealingSlotState.Player:
                    {
                        if (_isStartedTutorial)
                        {
                            _healingSlotItems[0].State = EHealingSlotState.IsHealing;
                            slot.SetSlotState(_healingSlotItems[0]);
                            _softMask.SetMaskComponents();
                            return;
                        }
                        else
                        {
                            _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);
                            ProcessHealingRequest(slot, (slotIndex, act, arg3) =>
                            {
                                _parentSubState.UserGameDataController.Hospital.StartHealing(
                                    slotIndex,
                                    _parentSubState.HealingType,
                                    data =>
                                    {
                                        act(data);
                                        // Only the local state changes here; the view is refreshed
                                        // by the refetch that act starts.
                                        slot.SlotData.State = EHealingSlotState.IsHealing;
                                    },
                                    _parentSubState.OnRequestFailed);
                            });
                        }
                        break;
                    }
                case EHealingSlotState.Empty:
                    {
                        // The slot index and the healing type become the switch arguments of the
                        // players scene.
                        _parentSubState.SubSceneSwitcher.SwitchToScene("HospitalPlayers", slot.SlotData.Index, _parentSubState.HealingType);
                        break;
                    }
            }
            slot.CancelButton.interactable = true;
            _softMask.SetMaskComponents();
        }

        /// <summary>
        /// Locks input and dims the screen, then sends the accept and loads the effect prefab side
        /// by side. The server success and the effect's end each call OnSlotAccepted once.
        /// </summary>
        private void OnCompletedSlotClicked(HealingSlot slot)
        {
            _healingAccepted = 0;
            _parentSubState.EnableInputLock(true, _inputLocker);

            _fadeImage.gameObject.SetActive(true);
            _parentSubState.UiAnimationControllerV2.FadeObject(_fadeImage.gameObject, cAnimationTime, 0.8f);

            slot.BottomButton.interactable = false;
            _lastActiveHealingSlot = slot;

            ProcessHealingRequest(slot, (slotIndex, act, arg3) =>
                _parentSubState.UserGameDataController.Hospital.AcceptHealing(
                slotIndex,
                _parentSubState.HealingType,
                data =>
                {
                    act(data);
                    OnSlotAccepted(slot);
                },
                error =>
                {
                    // On failure the lock and the dim are undone here, and arg3 (ProcessError)
                    // re-enables the slot button and shows the message.
                    _parentSubState.EnableInputLock(false, _inputLocker);
                    _parentSubState.UiAnimationControllerV2.FadeObject(_fadeImage.gameObject, cAnimationTime, 0f, () => _fadeImage.gameObject.SetActive(false));
                    arg3(error);
                }));

            // Only Fitness and Morale load an effect; with any other type only the server reply
            // calls OnSlotAccepted.
            switch (_parentSubState.HealingType)
            {
                case EHealingType.Fitness:
                    _parentSubState.ResourcesManager.GetAsset<GameObject>("meshes/prefabs/main", cHealthFxPrefabName, prefab => OnHealthPrefabLoaded(prefab, slot));
                    break;
                case EHealingType.Morale:
                    _parentSubState.ResourcesManager.GetAsset<GameObject>("meshes/prefabs/main", cMoraleFxPrefabName, prefab => OnMoralePrefabLoaded(prefab, slot));
                    break;
            }
            _softMask.SetMaskComponents();
        }

        /// <summary>
        /// The effect flies from the slot to the root behaviour's healing point, and its end counts
        /// as one completion.
        /// </summary>
        private void OnHealthPrefabLoaded(GameObject prefab, HealingSlot slot)
        {
            var levelUp = Instantiate(prefab).GetComponent<PlayerLevelUpgrade>();
            levelUp.AnimateAchievement(slot.transform.position, _parentSubState.HealingPoint.position, 1.0f, () => OnSlotAccepted(slot));
        }

        private void OnMoralePrefabLoaded(GameObject prefab, HealingSlot slot)
        {
            var levelUp = Instantiate(prefab).GetComponent<PlayerLevelUpgrade>();
            levelUp.AnimateAchievement(slot.transform.position, _parentSubState.MoralePoint.position, 1.0f, () => OnSlotAccepted(slot));
        }

        /// <summary>
        /// Acts only on the second call. Example: the server reply brings the count to 1 and the
        /// effect's end to 2, which resets it to 0. It then fades the dim out, shrinks the slot,
        /// marks it Empty, refreshes all views, grows the slot back and unlocks input at the end.
        /// </summary>
        private void OnSlotAccepted(HealingSlot slot)
        {
            _healingAccepted++;
            if (_healingAccepted == 2)
            {
                _healingAccepted = 0;

                _parentSubState.UiAnimationControllerV2.FadeObject(_fadeImage.gameObject, cAnimationTime, 0f, () => _fadeImage.gameObject.SetActive(false));
                _parentSubState.UiAnimationControllerV2.ScaleObject(slot.gameObject, cAnimationTime, false, false, () =>
                {
                    slot.SlotData.State = EHealingSlotState.Empty;
                    SetHealingSlotsData();
                    _parentSubState.UiAnimationControllerV2.ScaleObject(slot.gameObject, cAnimationTime, true, false, () => OnSlotScaled(slot));
                });
            }
            _softMask.SetMaskComponents();
        }

        private void OnSlotScaled(HealingSlot slot)
        {
            _parentSubState.EnableInputLock(false, _inputLocker);
            slot.BottomButton.interactable = true;
        }

        /// <summary>
        /// request receives the bed id, a success continuation and an error handler. The
        /// continuation refetches all slots and refreshes the views; with a callback, the callback
        /// runs next and must hide the splash itself, otherwise the views are refreshed again and
        /// the splash is hidden.
        /// </summary>
        private void ProcessHealingRequest(HealingSlot slot, Action<int, Action<IServerApiResponse>, Action<RequestErrorData>> request, Action callback = null)
        {
            request(slot.SlotData.HospitalBedId, info =>
            {
                _parentSubState.UserGameDataController.Hospital.GetHealingSlots(_parentSubState.HealingType,
                   slots =>
                   {
                       _healingSlotItems = slots.SlotItems;
                       SetHealingSlotsData();

                       if (callback != null)
                       {
                           callback();
                       }
                       else
                       {
                           SetHealingSlotsData();
                           _parentSubState.SplashScreen.HideSceneSplashScreen();
                       }
                   },
                   ProcessError, false);
            }, ProcessError);
        }

        /// <summary>
        /// Shared failure path for fetches and slot actions.
        /// </summary>
        private void ProcessError(RequestErrorData data)
        {
            if (_lastActiveHealingSlot != null)
            {
                _lastActiveHealingSlot.BottomButton.interactable = true;
            }

            _parentSubState.AppTools.MessageBox(data.ErrorDescription);
            _parentSubState.SplashScreen.HideSceneSplashScreen();
        }

        /// <summary>
        /// Uses the callback form, so after a cancel the views are rebuilt from the refetched items
        /// rather than only refreshed.
        /// </summary>
        private void OnCancelButtonClicked(HealingSlot slot)
        {
            _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);

            _parentSubState.SoundController.PlayButtonClickSound();
            _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);
            ProcessHealingRequest(slot, (slotIndex, act, arg3) =>
                _parentSubState.UserGameDataController.Hospital.CancelHealing(slotIndex,
                _parentSubState.HealingType,
                data =>
                {
                    act(data);
                },
                arg3), () =>
                {
                    GenerateHealingSlots();
                    _parentSubState.SplashScreen.HideSceneSplashScreen();
                    _softMask.SetMaskComponents();
                });

            _softMask.SetMaskComponents();
        }

        /// <summary>
        /// Lookup given to each slot view: it returns the user player with this id, or a
        /// placeholder with PlayerId -1 and an empty FirstName when none matches.
        /// </summary>
        private PlayerInfo SetPlayerData(int playerId)
        {
            PlayerInfo player = new PlayerInfo { PlayerId = -1, FirstName = string.Empty };

            foreach (var user in _parentSubState.UserGameDataController.UserPlayers)
            {
                if (user.PlayerId == playerId)
                {
                    player = user;
                    break;
                }
            }

            return player;
        }
    }
}
