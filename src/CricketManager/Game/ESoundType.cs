/*
 * Names each sound the game can ask for, from interface cues and currency gains to toss, batting,
 * wicket and crowd sounds; None is the zero value, and Serializable lets fields of this type be
 * serialized.
 */
using System;

namespace CricketManager.Game
{
    [Serializable]
    public enum ESoundType
    {
        None,

        MainSound,

        AppearWindow,

        DisappearWindow,

        ButtonClick,

        SliderSoundType,

        GetSoftCurrency,

        GetsHardCurrency,

        ScrollingList,

        Fanfares,

        Bid,

        GetAchievement,

        CoinToss,

        ChooseCoinSide,

        WinToss,

        LoseToss,

        RunPlayer,

        ThrowBall,

        BatBall,

        HappyTeam1,

        HappyTeam2,

        HappyTeam3,

        HappyFans1,

        HappyFans2,

        HappyFans3,

        NoiseFans1,

        NoiseFans2,

        NoiseFans3,

        HitWicket
    }
}
