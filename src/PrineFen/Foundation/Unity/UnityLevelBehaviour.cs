namespace PrineFen.Foundation.Unity
{
	/// <summary>
	/// Base class for level root game object implementing imlicit level scene management.
	/// </summary>
	/// <typeparam name="TState">Game state type.</typeparam>
	/// <typeparam name="TAppRoot">App root type.</typeparam>
	public abstract class UnityLevelBehaviour<TState,TAppRoot> : UnitySceneBehaviour<TState, TAppRoot>, ILevelRoot
		where TState : UnityAppState where TAppRoot : UnityAppRoot
	{
		public virtual string[] Scenes
		{
			get { return null; }
		}
	}
}
