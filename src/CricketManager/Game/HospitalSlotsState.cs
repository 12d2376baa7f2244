/*
 * Sub-state behind the slots scene. On push it keeps the healing type and the root behaviour's two
 * effect target points, and it gives the slots behaviour helpers for locking input, scaling object
 * groups and leaving the scene.
 */
using System;
using Cricket.Messaging;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class HospitalSlotsState : CricketSubstate<HospitalSlotsBehaviour>
    {
        private const float cAnimationTime = 0.2f;
        private const float cAnimationDelay = 0.04f;

        public EHealingType HealingType { get; private set; }
        public Transform HealingPoint { get; private set; }
        public Transform MoralePoint { get; private set; }

        protected override void OnPush(object[] args)
        {
            base.OnPush(args);

            // Casts the first state argument, so this state must be entered with an EHealingType
            // in that position.
            HealingType = (EHealingType)StateArguments[0];
            HealingPoint = GetSceneBehaviour<HospitalRootBehaviour>().HealingPoint;
            MoralePoint = GetSceneBehaviour<HospitalRootBehaviour>().MoralePoint;
        }

        /// <summary>
        /// A null locker is ignored. Enabling moves it to the last sibling so it draws over the
        /// other children of its parent; disabling moves it to the first.
        /// </summary>
        public void EnableInputLock(bool enable, GameObject inputLocker)
        {
            if (inputLocker == null)
            {
                return;
            }

            inputLocker.SetActive(enable);

            if (enable)
            {
                inputLocker.transform.SetAsLastSibling();
            }
            else
            {
                inputLocker.transform.SetAsFirstSibling();
            }
        }

        public void ShowObjects(GameObject[] objs, bool show, Action callback = null)
        {
            // Scales the objects as one group using the 0.2 time and 0.04 delay constants;
            // callback is handed to that call.
            UiAnimationControllerV2.ScaleObjectGroup(cAnimationTime, cAnimationDelay, show, true, callback, objs);
        }

        public void ProcessCallback(Action callback)
        {
            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Removes the two push handlers that the slots behaviour subscribes in OnSceneEnabled,
        /// then gives callback to the slide-down animation and plays the disappear sound.
        /// </summary>
        public void EndScene(GameObject slotScrollRectObj, Action callback = null)
        {
            WebSocketConnection.UnsubscribeProcessor(WebSocketConnection[EWebSocketEventType.SubscribedData], "hospital_restore_fitness_finished");
            WebSocketConnection.UnsubscribeProcessor(WebSocketConnection[EWebSocketEventType.SubscribedData], "hospital_restore_morale_finished");

            UiAnimationControllerV2.MoveObjectOutOfScreen(slotScrollRectObj, cAnimationTime, UiAnimationController.EMoveDirection.Down, callback);

            SoundController.PlayWindowDisappearSound();
        }
    }
}
