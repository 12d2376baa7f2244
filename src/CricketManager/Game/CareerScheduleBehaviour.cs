/*
 * Drives the career schedule list, in which a fixed pool of row containers is recycled by a UI
 * scrolling controller. The rows show date headers and match rows from one of three schedule
 * lists, chosen by a filter. ResetSceneState shows a clock panel when the group schedule is empty;
 * otherwise it downloads team logos behind a splash, lays out the rows and animates them in. The
 * scroller calls back OnSetUiElementText to fill a row and ProcessShadow for the shadow. The
 * scroll buttons jump between date headers found by SetDateList, and Update locks input while the
 * scroller is busy.
 */
using Cricket.Messaging;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CricketManager.Game
{
  public class CareerScheduleBehaviour : CricketSceneBehaviour
  {
    private const float cAnimationDelay = 0.05f;
    private const float cAnimationTime = 0.1f;
    private const float cLongAnimationTime = 0.3f;
    private const float cHorizontalCenter = 0.5f;
    private const float cMoveTime = 0.3f;
    private const float cUiOverlapModifier = 1.05f;
    private const float cShadowCoefficient = 0.4f;
    private const float cScrollSpeed = 2f;
    private const float cTopOffsetPosition = 0.1f;
    /// <summary>
    /// Ascending indexes of the date items in _elementsData, rebuilt by SetDateList whenever the
    /// data array changes.
    /// </summary>
    private readonly List<int> _dateIndexesList = new List<int>();
    private IUiScrolling _uiScrollingController;
    [SerializeField]
    private Canvas _canvas;
    [SerializeField]
    private CanvasScaler _canvasScaler;
    [SerializeField]
    private GameObject _fadingPanel;
    [SerializeField]
    private GameObject _shadowImage;
    [SerializeField]
    private UiElemContainerCareerSchedule[] _elemButtons;
    [SerializeField]
    private GameObject _panel;
    [SerializeField]
    private GameObject[] _sceneElements;
    [SerializeField]
    private ExtendedButton _scrollUpButton;
    [SerializeField]
    private ExtendedButton _scrollDownButton;
    [SerializeField]
    private GameObject _clockPanel;
    private List<IUIScrollingElement> _uiComponents;
    private CareerScheduleState _parentSubState;
    private float[] _elementPosition;
    private float _startPosForElements;
    private float _elementButtonHeight;
    private Color[] _colors;
    private bool _isIdleAnimation;
    private CareerScheduleItem[] _elementsData;
    private int _currentFilterIndex;

    /// <summary>
    /// Spacing between row slots: the button height times the overlap factor 1.05. For example, a
    /// height of 100 gives 105.
    /// </summary>
    private float DragLimit
    {
      get
      {
        return (float) ((double) this._elementButtonHeight * 1.04999995231628);
      }
    }

    public override void FinishScene(Action callback)
    {
      this.EndScene(callback);
    }

    public override void OnSceneEnabled()
    {
      base.OnSceneEnabled();
      this._parentSubState = this.GetParentState<CareerScheduleState>();
      this._uiScrollingController = GameControllerRoot.InitializeUiScrollingController(this.gameObject);
      this._parentSubState.UiAnimationControllerBase.SetDefaultTimers(cAnimationTime, cAnimationDelay);
    }

    protected override void ResetSceneState()
    {
      base.ResetSceneState();
      // With no group items, no rows are built. The scroll buttons are hidden and the clock panel
      // is shown instead.
      if (this._parentSubState.UserGameDataController.CareerScheduleGroup == null || this._parentSubState.UserGameDataController.CareerScheduleGroup.Count == 0)
      {
        this._scrollUpButton.gameObject.SetActive(false);
        this._scrollDownButton.gameObject.SetActive(false);
        this.ShowClockPanel((bool) this.transform);
      }
      else
      {
        this._parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);
        // The splash stays up until the logo download calls back; only then are the rows laid out
        // and animated in.
        this._parentSubState.DownloadTeamLogos((Action) (() =>
        {
          this._parentSubState.SplashScreen.HideSceneSplashScreen();
          this.ResetScene(new Action(this.StartScene));
        }));
      }
    }

    public void OnDragEnded()
    {
      this._uiScrollingController.OnDragEnded();
    }

    public void OnElementButtonDown()
    {
      this._uiScrollingController.OnUiElementDown();
    }

    public void OnElementButtonUp()
    {
      this._uiScrollingController.OnUiElementUp();
    }

    public void OnFilterToggleClicked(int index)
    {
      this._parentSubState.SoundController.PlayButtonClickSound();
      // Clicking the filter already selected only plays the click sound.
      if (index == this._currentFilterIndex)
        return;
      this._currentFilterIndex = index;
      this.SwitchElementFilter();
    }

    public void OnDrag(BaseEventData data)
    {
      // Drags are ignored when the filtered list is empty.
      if (this.GetFilteredElements().Count <= 0)
        return;
      this._uiScrollingController.OnDrag(data);
    }

    public void OnScrollButtonClicked(bool isUpClicked)
    {
      // Button scrolling only starts while the scroller is Idle, so a click during an animation is
      // dropped.
      if (this._uiScrollingController.UiAnimationState != UiScrollingController.EUiAnimationState.Idle)
        return;
      // Data index of the topmost visible row.
      int contentIndex = this._uiScrollingController.GetContentIndexes(true)[0];
      int targetIndex = !isUpClicked ? contentIndex + 1 : contentIndex - 1;
      if (targetIndex < 0)
        return;
      // Targets at or past the last index are rejected. With 10 items, a move down from top index
      // 8 (target 9) does nothing.
      int lastIndex = this._elementsData.Length - 1;
      if (targetIndex >= lastIndex)
        return;
      // Distance to the nearest date header in the scroll direction. For example, top index 2,
      // date headers at 0 and 5, and scrolling down gives |5 − 2| = 3 elements.
      int elementsCount = Mathf.Abs(this.ClosestIndex(contentIndex, !isUpClicked) - contentIndex);
      // When the scroller's current direction flag is opposite to the requested direction, one
      // extra element is added.
      if (this._uiScrollingController.IsScrollDown == isUpClicked)
        ++elementsCount;
      this._uiScrollingController.ScrollLimitElements(!isUpClicked, elementsCount, cScrollSpeed);
    }

    public void ProcessShadow(bool show)
    {
      // The shadow fades to alpha 0.4 when shown and to 0 when hidden, scaling over the same 0.1
      // s.
      float shadowAlpha = show ? cShadowCoefficient : 0.0f;
      this._parentSubState.UiAnimationControllerBase.ScaleObject(this._shadowImage, cAnimationTime, show);
      this._parentSubState.UiAnimationControllerBase.FadeObject(this._shadowImage, cAnimationTime, shadowAlpha);
    }

    /// <summary>
    /// Called by the scrolling controller with a row slot and the data index that slot now shows.
    /// Each call also refreshes both scroll buttons and plays the scroll sound.
    /// </summary>
    public void OnSetUiElementText(int index, int contentIndex)
    {
      if (this._elementsData.Length == 0)
        return;
      int[] contentIndexes = this._uiScrollingController.GetContentIndexes(false);
      int topIndex = contentIndexes[0];
      // Up is disabled at the first and last index. Down is enabled while a full pool of rows
      // still fits below the top, or at the last index. With 12 items and 5 rows, top 7 enables
      // down, top 8 disables it and top 11 enables it.
      this._scrollUpButton.interactable = topIndex != 0 && topIndex != this._elementsData.Length - 1;
      this._scrollDownButton.interactable = topIndex <= this._elementsData.Length - this._elemButtons.Length || topIndex == this._elementsData.Length - 1;
      this._parentSubState.SoundController.PlayScrolling();
      UiElementCareerSchedule row = this._uiComponents[index] as UiElementCareerSchedule;
      if (row == null)
        return;
      CareerScheduleItem careerScheduleItem = this._elementsData[contentIndex];
      // Rows are reused for different items, so the offset is cleared on every fill.
      row.Offset = 0.0f;
      // Date and match content share one row; canvas-group alpha shows one group and hides the
      // other.
      if (careerScheduleItem.IsDate)
      {
        row.ObjectsGroup.alpha = 0.0f;
        row.DateGroup.alpha = 1f;
        row.Date.text = careerScheduleItem.Date;
      }
      else
      {
        row.ObjectsGroup.alpha = 1f;
        row.DateGroup.alpha = 0.0f;
        // Hours and minutes are zero-padded, so 9 h 5 min shows as "09:05".
        row.Time.text = string.Format("{0:00}:{1:00}", careerScheduleItem.Time.Hours, careerScheduleItem.Time.Minutes);
        row.FirstTeamName.text = careerScheduleItem.FirstTeamName;
        row.SecondTeamName.text = careerScheduleItem.SecondTeamName;
        // Each sprite is set when GetSprite calls back, on the row captured here.
        this._parentSubState.UserGameDataController.GetSprite(careerScheduleItem.TeamLogoUrl, (Action<string, Sprite>) ((downloadedUrl, sprite) => row.FirstTeamImage.sprite = sprite));
        this._parentSubState.UserGameDataController.GetSprite(careerScheduleItem.RivalTeamLogoUrl, (Action<string, Sprite>) ((downloadedUrl, sprite) => row.SecondTeamImage.sprite = sprite));
      }
    }

    /// <summary>
    /// Hands the scrolling controller everything it needs to drive the current row pool over
    /// contentCount data items.
    /// </summary>
    private void InitializeBehaviourData(int contentCount)
    {
      // The same two-colour array is passed for both colour sets.
      this._colors = new Color[2]{ Color.white, Color.black };
      EventProcessors eventProcessors = new EventProcessors() { OnSetUiElementText = new Action<int, int>(this.OnSetUiElementText), ProcessShadow = new Action<bool>(this.ProcessShadow) };
      InitAnimationData animationData = new InitAnimationData(cLongAnimationTime, cLongAnimationTime, cAnimationDelay, cMoveTime, cUiOverlapModifier);
      InitColorData colorData = new InitColorData(this._colors, this._colors);
      InitScrollingData scrollingData = new InitScrollingData(this._canvas, this._canvasScaler, this._parentSubState.UiAnimationControllerV2, this._parentSubState.SoundController, this.ScaledScreenSize);
      InitUiElementData uiElementData = new InitUiElementData(this._uiComponents, this._panel, (GameObject) null, this._startPosForElements, this._elementButtonHeight, contentCount);
      this._uiScrollingController.InitUiScrollingController(animationData, uiElementData, scrollingData, colorData, eventProcessors, false, false, true, false, false, false, true);
    }

    private void ShowClockPanel(bool show, Action callback = null)
    {
      this._parentSubState.UiAnimationControllerV2.ScaleObject(this._clockPanel, 0.3f, show, true, callback);
    }

    private void FillElementData()
    {
      this._uiComponents = new List<IUIScrollingElement>();
      // Uses the whole pool when the filtered list has at least as many items as there are
      // containers; otherwise it makes one more row than there are items. For example, 3 items
      // with 6 containers makes 4 rows.
      int rowCount = this.GetFilteredElements().Count >= this._elemButtons.Length ? this._elemButtons.Length : this.GetFilteredElements().Count + 1;
      for (int index = 0; index < rowCount; ++index)
      {
        UiElementCareerSchedule element = new UiElementCareerSchedule(this._elemButtons[index]);
        // Each new row becomes the first sibling, so it is drawn behind the rows added before it.
        element.UiGameObject.transform.SetAsFirstSibling();
        this._uiComponents.Add(element);
      }
    }

    /// <summary>
    /// Filter 1 selects the play-off list, 2 the players list, and any other index the group list.
    /// </summary>
    private List<CareerScheduleItem> GetFilteredElements()
    {
      switch (this._currentFilterIndex)
      {
        case 1:
          return this._parentSubState.UserGameDataController.CareerSchedulePlayOff;
        case 2:
          return this._parentSubState.UserGameDataController.CareerSchedulePlayers;
        default:
          return this._parentSubState.UserGameDataController.CareerScheduleGroup;
      }
    }

    /// <summary>
    /// Sequence: lock input, hide the scene elements, close held row content if any, hide the rows,
    /// then rebuild in ReassignUiElementsData.
    /// </summary>
    private void SwitchElementFilter()
    {
      this.EnableInputLock(true);
      this._parentSubState.UiAnimationControllerBase.ScaleAndFadeObjects(this._sceneElements, false, (Action) (() => {}));
      Action callback = (Action) (() => this._uiScrollingController.ShowUiElements(false, true, true, true, (Action) (() => this.StartCoroutine(this.ReassignUiElementsData()))));
      if (this._uiScrollingController.UiAnimationState == UiScrollingController.EUiAnimationState.OnHolding)
        this._uiScrollingController.CloseUiElementContent(callback);
      else
        callback();
    }

    /// <summary>
    /// After a 0.1 s pause, restores row scales, rebuilds the data, date indexes, rows and
    /// controller from the new filter, then shows the rows again. Input is unlocked only when that
    /// show animation ends.
    /// </summary>
    private IEnumerator ReassignUiElementsData()
    {
      yield return new WaitForSeconds(0.1f);
      foreach (UiElemContainerCareerSchedule element in this._elemButtons)
        element.ElementGo.transform.localScale = Vector3.one;
      this._elementsData = this.GetFilteredElements().ToArray();
      this.SetDateList();
      this.FillElementData();
      this.InitializeBehaviourData(this._elementsData.Length);
      this._uiScrollingController.SetUiElementText(false, false);
      this._uiScrollingController.FadeUiElementGroup(0.0f, 0.0f, 0.0f, (Action) null, this._uiScrollingController.GetUiElementsCanvasGroups(true, true, false));
      this._uiScrollingController.ShowUiElements(true, true, false, true, (Action) (() => this.EnableInputLock(false)));
      this._parentSubState.UiAnimationControllerBase.ScaleAndFadeObjects(this._sceneElements, true, (Action) null);
    }

    /// <summary>
    /// Always returns to the group filter, since the data is taken from the group list.
    /// </summary>
    private void ResetScene(Action callback = null)
    {
      this._currentFilterIndex = 0;
      this._elementsData = this._parentSubState.UserGameDataController.CareerScheduleGroup.ToArray();
      foreach (UiElemContainerCareerSchedule elemButton in this._elemButtons)
        elemButton.ElementGo.transform.localScale = Vector3.one;
      // The first container's height sets the row spacing through DragLimit.
      this._elementButtonHeight = this._parentSubState.UiAnimationControllerBase.GetObjectSize(this._elemButtons[0].ElementGo).y;
      this._startPosForElements = 0.895f;
      this.FillElementData();
      this._elementPosition = new float[this._elemButtons.Length];
      for (int index = 0; index < this._elementPosition.Length; ++index)
        this._elementPosition[index] = this._startPosForElements - (float) index * this.DragLimit;
      this.InitializeBehaviourData(this._elementsData.Length);
      // Built from the group data here; a filter change rebuilds these indexes from the new
      // filter.
      this.SetDateList();
      // Places every container in the pool, even when FillElementData built fewer rows.
      for (int index = 0; index < this._elemButtons.Length; ++index)
      {
        float positionY = this._elementPosition[index] - this._startPosForElements;
        this._uiScrollingController.SetObjectPosition(this._elemButtons[index].ElementGo.transform, cHorizontalCenter, positionY);
      }
      // Row groups start transparent so that StartScene can animate them in.
      this._uiScrollingController.FadeUiElementGroup(0.0f, 0.0f, 0.0f, (Action) null, this._uiScrollingController.GetUiElementsCanvasGroups(true, true, false));
      this._uiScrollingController.SetUiElementText(false, false);
      if (callback == null)
        return;
      callback();
    }

    private void StartScene()
    {
      // OnEndAnimation keeps Update holding the input lock until StartSceneActions sets the state
      // to Idle at the end of the show animation.
      this._uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.OnEndAnimation;
      this._uiScrollingController.ShowUiElements(true, true, false, true, new Action(this.StartSceneActions));
      this._parentSubState.UiAnimationControllerBase.ScaleAndFadeObjects(this._sceneElements, true, (Action) null);
      AppRoot.LogScreen("Career_schedule");
    }

    private void StartSceneActions()
    {
      this._uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.Idle;
    }

    private void EndScene(Action callback = null)
    {
      // Every exit drops the "tournament_generated" subscription.
      this._parentSubState.WebSocketConnection.Unsubscribe("tournament_generated");
      this._uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.OnEndAnimation;
      // With no rows built (the empty-schedule case), the clock panel is scaled out instead, and
      // it carries the callback.
      if (this._uiComponents != null)
        this._uiScrollingController.ShowUiElements(false, true, true, true, callback);
      else
        this.ShowClockPanel(false, callback);
      this._parentSubState.UiAnimationControllerBase.ScaleAndFadeObjects(this._sceneElements, false, (Action) null);
    }

    /// <summary>
    /// While active, the panel is moved to the last sibling so it covers and blocks the UI. When
    /// released, it goes back to the first sibling.
    /// </summary>
    private void EnableInputLock(bool enable)
    {
      this._fadingPanel.SetActive(enable);
      if (enable)
        this._fadingPanel.transform.SetAsLastSibling();
      else
        this._fadingPanel.transform.SetAsFirstSibling();
    }

    /// <summary>
    /// Input is unlocked only while the scroller is Idle or OnHolding. The lock is toggled only
    /// when that condition changes, not on every frame.
    /// </summary>
    protected void Update()
    {
      bool isIdleOrHeld = this._uiScrollingController.UiAnimationState == UiScrollingController.EUiAnimationState.Idle || this._uiScrollingController.UiAnimationState == UiScrollingController.EUiAnimationState.OnHolding;
      if (this._isIdleAnimation == isIdleOrHeld)
        return;
      this._isIdleAnimation = isIdleOrHeld;
      this.EnableInputLock(!this._isIdleAnimation);
    }

    private void SetDateList()
    {
      this._dateIndexesList.Clear();
      for (int index = 0; index < this._elementsData.Length; ++index)
      {
        if (this._elementsData[index].IsDate)
          this._dateIndexesList.Add(index);
      }
    }

    /// <summary>
    /// Steps one item at a time from currentIndex and returns the first date index it meets.
    /// Current 4 going up with dates at 0 and 5 returns 0. If no date index is met within
    /// _elementsData.Length steps, the result is currentIndex ± Length.
    /// </summary>
    private int ClosestIndex(int currentIndex, bool scrollDown)
    {
      int candidateIndex = currentIndex;
      for (int index = 0; index < this._elementsData.Length; ++index)
      {
        int step = scrollDown ? 1 : -1;
        candidateIndex += step;
        foreach (int dateIndex in this._dateIndexesList)
        {
          if (candidateIndex == dateIndex)
            return candidateIndex;
        }
      }
      return candidateIndex;
    }
  }
}
