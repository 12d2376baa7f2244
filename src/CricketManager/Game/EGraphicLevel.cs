/*
 * Graphic quality levels Low, Middle and High, valued 0 to 2.
 */
namespace CricketManager.Game
{
    public enum EGraphicLevel
    {
        Low,
        Middle,
        High
    }
}
