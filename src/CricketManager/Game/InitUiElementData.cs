/*
 * Bundles the setup for a set of scrolling UI elements: the element list, two content panels, the
 * top element position, the element height and a content count. The list reference itself is
 * stored, so later changes to that list show through UiScrollingElements.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CricketManager.Game
{
    public class InitUiElementData
    {
        public InitUiElementData(List<IUIScrollingElement> scrollElements, GameObject panel, GameObject secondPanel, float topPosition, float uiElementHeight, int contentCount)
        {
            UiScrollingElements = scrollElements;
            ContentPanel = panel;
            TopUiElementPosition = topPosition;
            UiElementHeight = uiElementHeight;
            ContentCount = contentCount;
            SecondContentPanel = secondPanel;
        }

        public List<IUIScrollingElement> UiScrollingElements { get; private set; }
        public GameObject ContentPanel { get; private set; }
        public GameObject SecondContentPanel { get; private set; }
        public float TopUiElementPosition { get; private set; }
        public float UiElementHeight { get; private set; }
        public int ContentCount { get; private set; }
    }
}
