/*
 * Stadium area sections: the stadium itself, training and hospital, valued 0 to 2.
 */
namespace CricketManager.Game
{
    public enum EStadiumSection
    {
        Stadium,
        Training,
        Hospital
    }
}
