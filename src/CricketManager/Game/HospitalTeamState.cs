/*
 * Sub-state that holds the hospital screen's data. OnPush takes three positional arguments: a tab
 * setter, the main ToggleTab and a healing-type callback. When the scene is ready, it loads the
 * hospital players behind a splash screen before the behaviour may start. The behaviour reads
 * Players, ToggleSetter and MainToggleTab and reports the user's choice through SetHealingType.
 */
using System;
using System.Collections;
using UnityEngine;

namespace CricketManager.Game
{
    public class HospitalTeamState : CricketSubstate<HospitalTeamBehaviour>
    {
        private Action<EHealingType> _setHealingType;

        protected override void OnPush(object[] args)
        {
            base.OnPush(args);

            // The arguments must come in this order and with these types, or the casts throw
            // InvalidCastException.
            ToggleSetter = (Action<int>)StateArguments[0];
            MainToggleTab = (ToggleTab)StateArguments[1];
            _setHealingType = (Action<EHealingType>)StateArguments[2];
        }

        public override void OnSceneReadyToStart(Action startScene)
        {
            StartCoroutine(ProcessSceneStart(startScene));
        }

        public void SetHealingType(EHealingType type)
        {
            // Without a callback the choice is ignored.
            if (_setHealingType != null)
            {
                _setHealingType(type);
            }
        }

        private IEnumerator ProcessSceneStart(Action startScene)
        {
            // Waits until the end of the current frame before showing the splash.
            yield return new WaitForEndOfFrame();

            SplashScreen.ShowSceneSplashScreen(string.Empty);

            // startScene is called only from the success callback, so the behaviour starts after
            // Players is set; no failure handler is passed.
            UserGameDataController.Hospital.GetHospitalPlayers(
                infos =>
                {
                    Players = infos;
                    SplashScreen.HideSceneSplashScreen();
                    startScene();
                },
                null);
        }

        public HospitalPlayerInfo[] Players { get; private set; }
        public Action<int> ToggleSetter { get; private set; }
        public ToggleTab MainToggleTab { get; private set; }
    }
}
