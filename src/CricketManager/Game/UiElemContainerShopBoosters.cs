/*
 * Pairs an inspector-serialized holder of a shop booster row (its GameObject plus left and right
 * ShopBoosterSlot panels) with a runtime wrapper that exposes the same row as an
 * IUIScrollingElement.
 */
using System;
using UnityEngine;

namespace CricketManager.Game
{
    [Serializable]
    public class UiElemContainerShopBoosters
    {
        [SerializeField]
        private GameObject _elementGo;
        [SerializeField]
        private ShopBoosterSlot _leftPanel;
        [SerializeField]
        private ShopBoosterSlot _rightPanel;

        public GameObject ElementGo { get { return _elementGo; } }
        public ShopBoosterSlot LeftPanel { get { return _leftPanel; } }
        public ShopBoosterSlot RightPanel { get { return _rightPanel; } }
    }

    public class UiElementShopBoosters : IUIScrollingElement
    {
        public GameObject UiGameObject { get; private set; }
        public Transform UiTransform { get; private set; }
        public ShopBoosterSlot LeftPanel { get; private set; }
        public ShopBoosterSlot RightPanel { get; private set; }
        public CanvasGroup UiCanvasGroup { get; private set; }

        /// <summary>
        /// Plain storage; this class neither sets nor reads it.
        /// </summary>
        public float Offset { get; set; }

        public UiElementShopBoosters(UiElemContainerShopBoosters buttonObject)
        {
            // ElementGo must be set, since its transform and CanvasGroup are cached once here; the
            // CanvasGroup is null if the GameObject has none.
            UiGameObject = buttonObject.ElementGo;
            UiTransform = UiGameObject.transform;
            UiCanvasGroup = UiGameObject.GetComponent<CanvasGroup>();

            LeftPanel = buttonObject.LeftPanel;
            RightPanel = buttonObject.RightPanel;
        }
    }
}
