/*
 * Starts the app root through the engine test base and checks what it builds: the standard
 * services in its container, the objects they sit on, and a state manager that pushes, pops and
 * replaces states with their levels. Further tests drive the message box state, a timed operation
 * of the thread manager, and the user settings across a restart. ProbeState.Calls is a static list
 * shared by every test, so the constructor empties it, and the stack test empties it again before
 * each step whose call order it checks.
 */
using System;
using System.Linq;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Part 001 as a game runs it: the app root, its services and its state stack.
	/// </summary>
	public class FoundationTests : EngineTest
	{
		public FoundationTests()
		{
			ProbeState.Calls.Clear();
		}

		[Fact]
		public void AppRootRegistersStandardServicesAndCreatesStateManager()
		{
			ProbeAppRoot root = StartAppRoot();

			Assert.True(UnityAppRoot.IsCreated);
			IDependencyResolver services = root.Container;
			Assert.NotNull(services.Resolve<IConsole>());
			Assert.NotNull(services.Resolve<IUserSettings>());
			Assert.NotNull(services.Resolve<IFileSystem>());
			Assert.NotNull(services.Resolve<IInputManager>());
			// One instance answers both interfaces: the localization manager is also the text
			// provider, and the Unity audio manager is also the audio manager.
			Assert.Same(services.Resolve<ILocalizationManager>(), services.Resolve<ITextProvider>());
			Assert.Same(services.Resolve<IUnityAudioManager>(), services.Resolve<IAudioManager>());
			Assert.NotNull(services.Resolve<IUnityResourceManager>());
			Assert.NotNull(services.Resolve<IThreadManager>());
			// The root itself is registered as the app tools.
			Assert.Same(root, services.Resolve<IAppTools>());

			// Each service sits on its own object under "Services", named after it.
			Assert.NotNull(GameObject.Find("/AppRoot/Services/Console"));
			Assert.NotNull(GameObject.Find("/AppRoot/AppServices"));

			// Objects under the state manager resolve it; it starts with no state.
			IAppStateManager stateManager = root.StateManager;
			Assert.NotNull(stateManager);
			GameObject managerGo = ((MonoBehaviour)stateManager).gameObject;
			// Resolving from the manager's own object yields the manager itself.
			Assert.Same(stateManager, UnityDependencyResolver.Resolve<IAppStateManager>(managerGo));
			Assert.Null(stateManager.ActiveState);

			// A second root is refused.
			new GameObject("AppRoot2").AddComponent<ProbeAppRoot>();
			// The refusal of the second root is read from the logged errors.
			Assert.Contains(Errors, e => e.Contains("Only one instance of AppRoot is allowed"));
		}

		[Fact]
		public void StatesArePushedPoppedAndSetWithTheirLevels()
		{
			IAppStateManager states = StartAppRoot().StateManager;

			states.PushState<Menu>(7, "menu");
			// Loading the state's level takes frames, so the loop runs until the menu is on top
			// and has had its first activation.
			RunUntil(() => states.ActiveState is Menu && ProbeState.Calls.Contains("Menu.FirstActivate"));
			Menu menu = (Menu)states.ActiveState;
			// The arguments given to PushState reach the state in order as an object array, here 7
			// and "menu".
			Assert.Equal(new object[] { 7, "menu" }, menu.PushArguments);
			// On a first push the order is Push, then Loaded once its level is in, then
			// FirstActivate.
			Assert.Equal(new[] { "Menu.Push", "Menu.Loaded", "Menu.FirstActivate" }, ProbeState.Calls);

			// The level named after the state was loaded under the state, with its view.
			MenuBehaviour view = menu.View<MenuBehaviour>();
			Assert.NotNull(view);
			Assert.Equal("Menu", view.gameObject.name);
			Assert.Same(menu, view.ParentState);
			// The view hangs under the state's content root, not directly under the state object.
			Assert.Same(menu.ContentRootGo.transform, view.transform.parent);

			// A push deactivates the state below and activates the new top.
			ProbeState.Calls.Clear();
			states.PushState<Store>();
			RunUntil(() => ProbeState.Calls.Contains("Store.FirstActivate"));
			// The menu is deactivated before the store is pushed.
			Assert.Equal(new[] { "Menu.Deactivate", "Store.Push", "Store.Loaded", "Store.FirstActivate" }, ProbeState.Calls);
			// Deactivation is a state call only; the menu's GameObject stays active.
			Assert.True(menu.gameObject.activeSelf);

			// A pop exits the top and activates the state below again.
			ProbeState.Calls.Clear();
			Store store = (Store)states.ActiveState;
			states.PopState();
			RunUntil(() => states.ActiveState == (IAppState)menu && ProbeState.Calls.Contains("Menu.Activate"));
			// Only Store.Deactivate has a fixed place; the later entries are checked for Store.Pop
			// but not for their order.
			Assert.Equal("Store.Deactivate", ProbeState.Calls.First());
			Assert.Contains("Store.Pop", ProbeState.Calls);
			RunFrames(1);
			// Unity equality reports a destroyed object as null, and the store's object is gone
			// one frame later.
			Assert.True(store == null);

			// A set replaces the whole stack.
			ProbeState.Calls.Clear();
			states.SetState<Store>();
			RunUntil(() => states.ActiveState is Store && ProbeState.Calls.Contains("Store.FirstActivate"));
			// Set deactivates and pops the old top before the store comes in; only these first two
			// calls are fixed.
			Assert.Equal(new[] { "Menu.Deactivate", "Menu.Pop" }, ProbeState.Calls.Take(2));
			RunFrames(1);
			Assert.True(menu == null);
			// None of the push, pop and set steps may have logged an error.
			Assert.Empty(Errors);
		}

		[Fact]
		public void MessageBoxReportsTheButtonThatClosedIt()
		{
			ProbeAppRoot root = StartAppRoot();
			PopupButtonId? closedWith = null;

			// An Info message is shown as an Information popup, and the callback keeps the button
			// that closed it.
			IPopupController popup = root.MessageBox("text.id", "title.id", MessageTypeId.Info, b => closedWith = b);
			Assert.Equal(PopupTypeId.Information, popup.PopupType);
			RunUntil(() => root.StateManager.ActiveState is UnityMessageBoxState);
			UnityMessageBoxState box = (UnityMessageBoxState)root.StateManager.ActiveState;
			// The message box is a state named MessageBox that is presented as a popup.
			Assert.Equal("MessageBox", box.Name);
			Assert.Equal(StatePresentationModeId.Popup, box.PresentationMode);
			Assert.True(popup.IsVisible);

			box.Exit(PopupButtonId.Yes);
			// Exit runs the callback at once, before any frame passes; leaving the stack takes
			// frames, so the next line waits for it.
			Assert.Equal(PopupButtonId.Yes, closedWith);
			RunUntil(() => root.StateManager.ActiveState == null);
			// Once the state has gone, the controller reports the popup as hidden.
			Assert.False(popup.IsVisible);

			// The state refuses a push that brings no message box parameters.
			root.StateManager.PushState<MessageBoxState>();
			RunFrames(3);
			// The missing arguments are reported as a logged error within three frames.
			Assert.Contains(Errors, e => e.Contains("No arguments are supplied"));
		}

		[Fact]
		public void TimedOperationRunsWhenItsTimeoutPasses()
		{
			ProbeAppRoot root = StartAppRoot();
			var operation = new CountingOperation();
			// Added with 2 and 1: the trace below shows the first start at about 2 s, and the next
			// start at about 1 s after Run.
			ITimedOperation timed = root.Container.Resolve<IThreadManager>().TimedOperations.Add(2, 1, operation, TimedOperationFlags.Default);

			// Runs the loop for at most 1.9 s and stops early if the operation starts; it must not
			// have started, so the first start comes after 1.9 s.
			PlayerLoop.RunUntil(() => operation.Started > 0, 1.9f, Step);
			Assert.Equal(0, operation.Started);
			// Within another 0.3 s the operation starts once, and the delta passed to it is
			// between 2 and 2.1 s.
			RunUntil(() => operation.Started == 1, 0.3f);
			Assert.InRange(operation.LastDelta, 2f, 2.1f);

			// Run asks for the next start as soon as the minimum timeout has passed.
			timed.Run();
			RunUntil(() => operation.Started == 2, 1.2f);
			// This time the delta is 1 to 1.1 s, so Run cut the wait from 2 s to about 1 s.
			Assert.InRange(operation.LastDelta, 1f, 1.1f);
		}

		[Fact]
		public void UserSettingsAreKeptAcrossARestart()
		{
			IUserSettings settings = StartAppRoot().Container.Resolve<IUserSettings>();
			settings.SetValue("music", 0.25f);
			settings.SetValue("name", "Lions");
			settings.SetValue("sound", true);
			// Quitting and resetting the loop ends this root; the root started next must find the
			// three values again.
			Application.Quit();
			PlayerLoop.Reset();

			settings = StartAppRoot().Container.Resolve<IUserSettings>();
			float music;
			string name;
			bool sound;
			int missing;
			Assert.True(settings.GetValue("music", out music));
			Assert.Equal(0.25f, music);
			Assert.True(settings.GetValue("name", out name));
			Assert.Equal("Lions", name);
			Assert.True(settings.GetValue("sound", out sound));
			Assert.True(sound);
			// An absent key returns false rather than throwing.
			Assert.False(settings.GetValue("missing", out missing));
		}

		/// <summary>
		/// Counts its starts and keeps the delta of the last one; it returns null as the async
		/// result and ignores completion.
		/// </summary>
		private sealed class CountingOperation : ITimedOperationDelegate
		{
			public int Started;
			public float LastDelta;

			public object OnOperationStarted(float deltaTime)
			{
				Started++;
				LastDelta = deltaTime;
				return null;
			}

			public void OnOperationCompleted(object asyncResult)
			{
			}
		}
	}
}
