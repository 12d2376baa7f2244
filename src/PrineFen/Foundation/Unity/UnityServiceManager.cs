/*
 * Service manager component; Initialize tags its object GameController, and Name is the runtime
 * type name.
 */
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	public class UnityServiceManager : UnityMonoBehaviour, IServiceManager, INamedContext
	{
		public virtual void Initialize()
		{
			gameObject.tag = "GameController";
		}

		public virtual string Name
		{
			get { return GetType ().Name; }
		}
	}
}
