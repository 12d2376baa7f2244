/*
 * Collects the distinct team and rival logo URLs from the group schedule and passes them, with
 * onDataDownloaded, to GetSprites.
 */
using System;
using System.Collections.Generic;

namespace CricketManager.Game
{
  public class CareerScheduleState : CricketSubstate<CareerScheduleBehaviour>
  {
    public void DownloadTeamLogos(Action onDataDownloaded)
    {
      List<string> stringList = new List<string>();
      foreach (CareerScheduleItem careerSchedule in this.UserGameDataController.CareerScheduleGroup)
      {
        // An item contributes only when both of its URLs are non-empty; otherwise neither URL is
        // added.
        if (!string.IsNullOrEmpty(careerSchedule.TeamLogoUrl) && !string.IsNullOrEmpty(careerSchedule.RivalTeamLogoUrl))
        {
          if (!stringList.Contains(careerSchedule.TeamLogoUrl))
            stringList.Add(careerSchedule.TeamLogoUrl);
          if (!stringList.Contains(careerSchedule.RivalTeamLogoUrl))
            stringList.Add(careerSchedule.RivalTeamLogoUrl);
        }
      }
      this.UserGameDataController.GetSprites(stringList.ToArray(), onDataDownloaded);
    }
  }
}
