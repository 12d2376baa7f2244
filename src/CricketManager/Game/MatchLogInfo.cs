
/*
 * Data item holding a match log entry's ids and its innings, over and ball.
 */
namespace CricketManager.Game {

  public class MatchLogInfo : DataControllerItem {
    public int MatchLogId { get; set; }
    public int MatchId { get; set; }
    public int Innings { get; set; }
    public int Over { get; set; }
    public int Ball { get; set; }
  }
}
