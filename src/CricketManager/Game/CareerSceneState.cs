/*
 * Runs a career screen made of four UI sub-scenes: schedule, group, play-off and friendly. Each
 * sub-scene is tied to a substate type and a scene behaviour. OnPush reads the start index and
 * friends flag from its arguments, then builds the scene list and the substate table.
 * OnSceneStarted waits until every sub-scene is loaded, hides the level splash and switches to the
 * start scene. Each later switch lets the active behaviour play its finish animation before the
 * new substate is set and its scene is activated.
 */
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CricketManager.Game
{
  public class CareerSceneState : CricketManagerState, ISubSceneSwitcher
  {
    private const string cBaseLevelScene = "CareerScene";
    private const string cCareerScheduleScene = "CareerSchedule";
    private const string cCareerGroupScene = "CareerGroup";
    private const string cCareerNetScene = "CareerPlayOff";
    private const string cCareerFriendlyScene = "CareerFriendly";
    private const float cAnimationTime = 1f;
    /// <summary>
    /// Maps a scene name to the substate type set for it and the base arguments passed on every
    /// switch to it; filled in OnPush.
    /// </summary>
    private Dictionary<string, KeyValuePair<Type, object[]>> _subStates;
    /// <summary>
    /// Filled inside OnSceneStarted's callback, after the first SwitchToScene call. That first call
    /// has no current scene, so it never reads this dictionary.
    /// </summary>
    private Dictionary<Type, UnitySceneBehaviour> _sceneBehaviors;
    /// <summary>
    /// Null until the first switch completes, which makes SwitchToScene run its callback at once
    /// instead of waiting for a finish animation.
    /// </summary>
    private string _currentUiScene;
    /// <summary>
    /// Only a default; OnSceneStarted overwrites it from StateUiScenes and StartSceneIndex.
    /// </summary>
    private string _startScene = CareerSceneState.cCareerScheduleScene;
    private bool _startWithFriends;
    private IGraphicController _graphicController;

    public IPopup PopupController { get; private set; }

    public ISplashScreen SplashScreenController { get; private set; }

    public IUiAnimationAlternative UiAnimationController { get; private set; }

    public IUserGameData UserGameDataController { get; private set; }

    public string[] StateUiScenes { get; private set; }

    public override string Name
    {
      get
      {
        return CareerSceneState.cBaseLevelScene;
      }
    }

    public bool SceneInitialized { get; private set; }

    public IPdaStateSwitcher ParentStateSwitcher { get; private set; }

    public Camera LevelOverlayCamera { get; set; }

    public int StartSceneIndex { get; private set; }

    public void SendParams(params object[] objs)
    {
    }

    /// <summary>
    /// Indexes follow the order set in OnPush: 0 schedule, 1 group, 2 play-off, 3 friendly.
    /// </summary>
    public void SwitchToScene(int sceneIndex)
    {
      this.SwitchToScene(this.StateUiScenes[sceneIndex]);
    }

    public void SwitchToPreviousScene()
    {
    }

    public void OnSceneStarted(Action callback = null)
    {
      // StartSceneIndex stays 0 (the schedule scene) unless OnPush received an int.
      this._startScene = this.StateUiScenes[this.StartSceneIndex];
      this.CheckScene((Action) (() => this.SplashScreenController.HideLevelSplashScreen((Action) (() =>
      {
        this.SceneInitialized = true;
        // The extra true is appended after the substate's base arguments, so the friendly flag
        // reaches the start substate as its last argument.
        if (this._startWithFriends)
          this.SwitchToScene(this._startScene, true);
        else
          this.SwitchToScene(this._startScene);
        this.ShowFadingScreenEffect(true, 1f);
        this._graphicController.LoadGraphicLevel();
        this._sceneBehaviors = new Dictionary<Type, UnitySceneBehaviour>() { 
          {
            typeof (CareerScheduleState),
            this.GetSceneBehaviour<CareerScheduleBehaviour>()
          },
          {
            typeof (CareerGroupState),
            this.GetSceneBehaviour<CareerGroupBehaviour>()
          },
          {
            typeof (CareerPlayOffState),
            this.GetSceneBehaviour<CareerPlayOffBehaviour>()
          },
          {
            typeof (CareerFriendlyState),
            this.GetSceneBehaviour<CareerFriendlyBehaviour>()
          }
        };
        this.GetLevelBehaviour<CareerSceneBehaviour>().StartScene();
      }), (Action) null)));
    }

    public void SwitchToScene(string sceneName, params object[] args)
    {
      // Asking for the scene already shown does nothing, so its finish animation is not replayed.
      if (this._currentUiScene == sceneName)
        return;
      Action callback = (Action) (() =>
      {
        if (!string.IsNullOrEmpty(this._currentUiScene))
        {
          GameObject scene = this.SceneManager.GetScene(this._currentUiScene);
          if (scene != null)
            scene.SetActive(false);
        }
        // Copies the stored base arguments so that appending args leaves them unchanged. For
        // example, base [this, UiAnimationController, ""] plus args [true] gives four values.
        List<object> objectList = new List<object>(this._subStates[sceneName].Value);
        if (args != null)
          objectList.AddRange(args);
        this._substateManager.SetState(this._subStates[sceneName].Key, objectList.ToArray());
        GameObject scene1 = this.SceneManager.GetScene(sceneName);
        if (scene1 != null)
          scene1.SetActive(true);
        // Recorded only when the callback runs, which may be after a finish animation.
        this._currentUiScene = sceneName;
      });
      // With a current scene the switch waits for its finish animation. If that behaviour isn't an
      // ISceneFinisher, the callback runs at once.
      if (!string.IsNullOrEmpty(this._currentUiScene))
      {
        ISceneFinisher sceneBehavior = this._sceneBehaviors[this._subStates[this._currentUiScene].Key] as ISceneFinisher;
        if (sceneBehavior != null)
          sceneBehavior.FinishScene(callback);
        else
          callback();
      }
      else
        callback();
    }

    public override void SwitchToState<T>(params object[] args)
    {
      // Unlike SwitchToScene, a behaviour that is not an ISceneFinisher makes this return without
      // changing state.
      ISceneFinisher sceneBehavior = this._sceneBehaviors[this._subStates[this._currentUiScene].Key] as ISceneFinisher;
      if (sceneBehavior == null)
        return;
      // Order: the current scene finishes, then the level splash is shown, and only then does the
      // outer state manager switch to T.
      sceneBehavior.FinishScene((Action) (() => this.SplashScreenController.ShowLevelSplashScreen((Action) (() => this._stateManager.SetState<T>(args)), false)));
    }

    public void UnloadResources()
    {
      this.GetSceneBehaviour<CareerGroupBehaviour>().UnloadResources();
      this.GetSceneBehaviour<CareerFriendlyBehaviour>().UnloadAssets();
    }

    protected override void OnInitDependencies()
    {
      base.OnInitDependencies();
      this.UserGameDataController = this.ResolveDependency<IUserGameData>();
      this.SplashScreenController = this.ResolveDependency<ISplashScreen>();
      this._graphicController = this.ResolveDependency<IGraphicController>();
      this.PopupController = this.ResolveDependency<IPopup>();
      this.UiAnimationController = this.ResolveDependency<IUiAnimationAlternative>();
    }

    /// <summary>
    /// Arguments are matched by type. The last int becomes StartSceneIndex, the last bool becomes
    /// the friends flag, and anything else is ignored.
    /// </summary>
    protected override void OnPush(object[] args)
    {
      base.OnPush(args);
      foreach (object obj in args)
      {
        if (obj is int)
          this.StartSceneIndex = (int) obj;
        if (obj is bool)
          this._startWithFriends = (bool) obj;
      }
      this.ParentStateSwitcher = this._stateManager;
      this.StateUiScenes = new string[4]
      {
        CareerSceneState.cCareerScheduleScene,
        CareerSceneState.cCareerGroupScene,
        CareerSceneState.cCareerNetScene,
        CareerSceneState.cCareerFriendlyScene
      };
      this._subStates = new Dictionary<string, KeyValuePair<Type, object[]>>();
      // Each substate gets this state, the animation controller resolved in OnInitDependencies,
      // and an empty string as its base arguments.
      this.AddSubState(CareerSceneState.cCareerScheduleScene, typeof (CareerScheduleState), this, this.UiAnimationController, string.Empty);
      this.AddSubState(CareerSceneState.cCareerGroupScene, typeof (CareerGroupState), this, this.UiAnimationController, string.Empty);
      this.AddSubState(CareerSceneState.cCareerNetScene, typeof (CareerPlayOffState), this, this.UiAnimationController, string.Empty);
      this.AddSubState(CareerSceneState.cCareerFriendlyScene, typeof (CareerFriendlyState), this, this.UiAnimationController, string.Empty);
    }

    private void AddSubState(string sceneName, Type stateType, params object[] args)
    {
      this._subStates.Add(sceneName, new KeyValuePair<Type, object[]>(stateType, args));
    }

    private void CheckScene(Action callback)
    {
      this.StartCoroutine(this.SceneLoadingWaiter(callback, this.StateUiScenes));
    }

    /// <summary>
    /// Polls once per frame until SceneManager returns an object for every name, then calls the
    /// callback once. If a scene never loads, polling never ends.
    /// </summary>
    private IEnumerator SceneLoadingWaiter(Action callback, params string[] scenes)
    {
      bool loaded = false;
      while (!loaded)
      {
        loaded = true;
        foreach (string scene in scenes)
        {
          if (this.SceneManager.GetScene(scene) == null)
            loaded = false;
        }
        // The yield also follows the successful pass, so the callback runs one frame after all
        // scenes are found.
        yield return null;
      }
      callback();
    }
  }
}
