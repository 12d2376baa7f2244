/*
 * Data holder: a critical-injury flag plus an array of injury strings.
 */
namespace CricketManager.Game
{
    public class InjuriesItem
    {
        public bool IsCriticallyInjured{ get; set; }
        public string[] Injuries{ get; set; }
    }
}
