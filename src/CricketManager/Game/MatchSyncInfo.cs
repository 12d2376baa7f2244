
/*
 * Data item pairing a match's over data with server timer info, each with its own innings and
 * over.
 */
namespace CricketManager.Game {

  public class MatchSyncInfo : DataControllerItem {
    public MatchSyncInfo() {
      SyncId = -1;
      TimerInning = 1;
      TimerOver = 1;
    }

    /// <summary>
    /// Both start null because the constructor leaves them unset, so a new instance is invalid
    /// until each is assigned.
    /// </summary>
    public bool IsValid { get { return this.TimerInfo != null && OverData != null; } }
    public bool IsExpired { get; set; }
    public int SyncId { get; set; }
    public int MatchId { get; set; }
    public int DataOver { get; set; }
    public int DataInning { get; set; }
    public int TimerOver { get; set; }
    public int TimerInning { get; set; }
    public OverData OverData { get; set; }
    public ServerTimerInfo TimerInfo { get; set; }
  }
}
