/*
 * Groups nine settable callback slots as Action properties, seven of which take integer arguments.
 * No logic lives here: whoever holds an instance assigns and invokes the delegates, and any left
 * unassigned stay null.
 */
using System;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class EventProcessors
    {
        public Action<int, int> OnProcessUiElementFade { get; set; }
        public Action<int, int> OnUiElementClicked { get; set; }
        public Action<int, int> OnSetUiElementText { get; set; }
        public Action OnUiElementContentOpened { get; set; }

        public Action<int> OnOpenUiElementContent { get; set; }
        public Action<int> OnCloseUiElementContent { get; set; }
        public Action<int> OnDelete { get; set; }
        public Action<int> OnInitUiElementContent { get; set; }
        public Action<bool> ProcessShadow { get; set; }
    }
}
