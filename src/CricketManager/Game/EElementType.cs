/*
 * Element kinds: Color, Pattern, Shape and Symbol, valued 0 to 3.
 */
namespace CricketManager.Game
{
    public enum EElementType
    {
        Color,
        Pattern,
        Shape,
        Symbol
    }
}
