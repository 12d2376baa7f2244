/*
 * Shop sections: soft currency, hard currency and boosters, valued 0 to 2.
 */
namespace CricketManager.Game
{
    public enum EShopSection
    {
        SoftCurrency,
        HardCurrency,
        Boosters
    }
}
