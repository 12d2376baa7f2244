/*
 * Handles the career group substate. It sends the user to the information screen for a tapped
 * group row and pre-fetches the distinct team logos of the group before the behaviour builds its
 * list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CricketManager.Game
{
    public class CareerGroupState : CricketSubstate<CareerGroupBehaviour>
    {
        #region Public Methods

        public void ProcessShowPlayerInfo(int userId, int teamId)
        {
            var cricketManagerState = SubSceneSwitcher as CricketManagerState;

            // The switch happens only when the scene switcher is a CricketManagerState; otherwise
            // the tap does nothing.
            if (cricketManagerState != null)
                cricketManagerState.SwitchToState<InformationRootState>(userId, teamId, typeof(CareerSceneState));
        }

        /// <summary>
        /// Downloads the team logos of the group teams.
        /// </summary>
        /// <param name="onDataDownloaded">On data downloaded.</param>
        public void DownloadTeamLogos(Action onDataDownloaded)
        {
            // Duplicate logo URLs are dropped, so three teams sharing two logos give two requests.
            var urls = new List<string>();

            foreach (var item in UserGameDataController.CareerGroups)
            {
                if (!urls.Contains(item.LogoUrl))
                {
                    urls.Add(item.LogoUrl);
                }
            }

            UserGameDataController.GetSprites(urls.ToArray(), onDataDownloaded);
        }

        #endregion //Public Methods
    }
}
