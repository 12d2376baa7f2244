using System.Collections.Generic;
using PrineFen.Foundation.Unity;

namespace Game.Tests
{
	/// <summary>
	/// A game state that writes down each call the state manager makes on it.
	/// </summary>
	public abstract class ProbeState : UnityAppState
	{
		public static readonly List<string> Calls = new List<string>();

		public object[] PushArguments { get; private set; }

		public T View<T>() where T : class
		{
			return GetLevelBehaviour<T>();
		}

		protected override void OnPush(object[] args)
		{
			base.OnPush(args);
			PushArguments = args;
			Calls.Add(Name + ".Push");
		}

		protected override void OnLevelLoaded()
		{
			base.OnLevelLoaded();
			Calls.Add(Name + ".Loaded");
		}

		protected override void OnActivate(bool firstActivate)
		{
			base.OnActivate(firstActivate);
			Calls.Add(Name + (firstActivate ? ".FirstActivate" : ".Activate"));
		}

		protected override void OnDeactivate()
		{
			base.OnDeactivate();
			Calls.Add(Name + ".Deactivate");
		}

		protected override void OnPop()
		{
			base.OnPop();
			Calls.Add(Name + ".Pop");
		}
	}

	/// <summary>
	/// A state's name is its type name, and its level is named after it.
	/// </summary>
	public class Menu : ProbeState
	{
	}

	public class Store : ProbeState
	{
	}

	/// <summary>
	/// The view of the Menu level, found by the level's name.
	/// </summary>
	public class MenuBehaviour : UnityLevelBehaviour<Menu, ProbeAppRoot>
	{
	}
}
