/*
 * Wraps one instantiated list entry as an IUIScrollingElement, caching its GameObject, CanvasGroup
 * and Transform once at construction so a scrolling list can read them without repeated lookups.
 */
namespace CricketManager.Game
{
    using UnityEngine;
    using UnityEngine.UI;

    public class PlayerTrainingInfoUiComponent : IUIScrollingElement {
        public PlayerTrainingInfoUiComponent(GameObject buttonObject) {
            UiGameObject = buttonObject;
            UiCanvasGroup = buttonObject.GetComponent<CanvasGroup>();
            UiTransform = buttonObject.transform;
        }
        
        public CanvasGroup UiCanvasGroup { get; private set; }
        public GameObject UiGameObject { get; private set; }
        public Transform UiTransform { get; private set; }
        public float Offset { get; set; }
    }
}
