/*
 * Groups the currency sprites, money panel, shop slot arrays and app icon texture that the shop
 * state works with.
 */
using UnityEngine;

namespace CricketManager.Game
{
    public struct ShopStateData
    {
        public Sprite SoftCurrencySprite;
        public Sprite HardCurrencySprite;
        public MoneyPanel MoneyPanel;
        public ShopSlot[] ShopSlots;
        public ShopBoosterSlot[] ShopBoosterSlots;
        public Texture2D AppIcon;
    }
}
