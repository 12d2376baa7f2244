namespace PrineFen.Foundation.Unity
{
	/// <summary>
	/// Base class for scene root game object.
	/// </summary>
	public class UnitySceneBehaviour : UnityMonoBehaviour
	{
		/// <summary>
		/// Callback invoked after the scene root has been added to the level content.
		/// </summary>
		public virtual void OnStart()
		{
		}
	}
}
