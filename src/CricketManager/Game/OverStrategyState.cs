/*
 * Over strategy screen state that keeps a setting index from its push arguments and an end time,
 * and hands the current over's data to the Settings or OverSummary sub-scenes.
 */
using UnityEngine;
using System;

namespace CricketManager.Game
{
	public class OverStrategyState : CricketSubstate<OverStrategyBehaviour>
	{
		
		public OverStrategyState()
		{
		}

		public DateTime EndTime { get; set; }
        public int SettingIndex { get; private set; }
        /// <summary>
        /// Not cached: each read fetches the current match's current over.
        /// </summary>
        public OverData Data { get { return UserGameDataController.Match.CurrentMatchData.CurrentOverData; } }


		public void ProcessSettingsClick()
		{
			// Arguments are ordered index, over data, end time.
			var data = new SettingsData {  SceneName = "OverStrategy", ShowBackButton = true, ShowLoginButton = true, Arguments = new object[3] { SettingIndex, Data, EndTime}, HideReplayTutorialButton = true, DisableLoginButton = true };
			SubSceneSwitcher.SwitchToScene("Settings", data);
		}

		public void OnSaveClicked()
		{
			SubSceneSwitcher.SwitchToScene("OverSummary", false, Data, EndTime);
		}

		protected override void OnPush(object[] args)
		{
			base.OnPush (args);
			if (args.Length > 0)
				SettingIndex = (int)StateArguments [0];
		}
	}
}
