/*
 * Declares a scrolling list controller over IUIScrollingElement items. It is configured through
 * InitUiScrollingController, given items with SetUiElements, and receives drag and click events as
 * EventSystems data. Content is tracked as a count and index arrays, which ChangeContentSource
 * replaces while handing back the current ones through out parameters. Show, close, fade, swap and
 * limited-scroll calls animate the items, and the animation state is exposed through
 * UiAnimationState.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace CricketManager.Game
{
    public interface IUiScrolling
    {
        int ContentCount { get; set; }
                
        int ContentCountLimit { get; set; }

        bool RevertPositionAfterClosing { get; set; }

        /// <summary>
        /// Takes four data bundles and an EventProcessors set, then seven bool options with
        /// defaults. A caller changing a late flag such as enableOrderNormalization should pass it
        /// by name.
        /// </summary>
        void InitUiScrollingController(InitAnimationData animData, InitUiElementData elementData, InitScrollingData scrollData, InitColorData colorData, EventProcessors eventProcessors, bool enableDeletion = false, bool enableColorChange = false, bool defaultContentContainer = true, bool openContent = true, bool enableScrollThrough = true, bool useScaleScrolling = false, bool enableOrderNormalization = true);

        void ShowUiElements(bool show, bool includingFirst, bool endScene, System.Action callback);

        /// <summary>
        /// Differs from the overload above only by the isPlaySound flag and by the callback being
        /// optional.
        /// </summary>
        void ShowUiElements(bool show, bool includingFirst, bool endScene, bool isPlaySound, System.Action callback = null);

        void CloseUiElementContent(System.Action callback = null);

        void FadeUiElementGroup(float time, float delay, float targetAlphaLevel, System.Action callback, params CanvasGroup[] elements);

        void FadeUiElement(CanvasGroup element, float time, float targetAlphaLevel, System.Action callback = null);

        UiScrollingController.EUiAnimationState UiAnimationState { get; set; }

        bool IsScrollDown { get; }

        /// <summary>
        /// The animation controller is supplied on each call. onSwapEnded receives two ints when
        /// the swap finishes.
        /// </summary>
        void SwapUiElements(int elementIndex, bool up, IUiAnimationAlternative controller, System.Action<int, int> onSwapEnded);

        /// <summary>
        /// All three flags default so that the full set is returned in normal order; inversed
        /// reverses it.
        /// </summary>
        CanvasGroup[] GetUiElementsCanvasGroups(bool includeFirst = true, bool includeLast = true, bool inversed = false);

        void SetUiElements(System.Collections.Generic.List<IUIScrollingElement> elements, System.Action callback);

        void ChangeContentSource(out int currentCount, out int[] currentIndexes, int newCount, int[] newIndexes);

        void SetUiElementText(bool topAndBottomOnly = false, bool showAnimation = false);

        void SetObjectPosition(Transform objTransform, float x, float y);
        void SetObjectPosition(Transform objTransform, float x, float y, bool isPlaySound);

        int[] GetContentIndexes(bool visibleOnly = false);

        void MoveTopUiElementDown();

        /// <summary>
        /// scrollSpeed defaults to 1, and itemsToScroll sets how many items move in the direction
        /// given.
        /// </summary>
        void ScrollLimitElements(bool isScrollDown, int itemsToScroll, float scrollSpeed = 1f);

        void SetContentCount(int count);

        void OnDrag(BaseEventData data);

        void OnDragEnded();

        void OnUiElementClicked(BaseEventData data);

        void OnUiElementDown();

        void OnUiElementUp();
    }
}
