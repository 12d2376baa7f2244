using UnityEngine;

namespace CricketManager.Game
{
	/// <summary>
	/// Spins the object by one degree per frame around its forward axis.
	/// </summary>
	public class LoadingObject : MonoBehaviour {	
		// Update is called once per frame
		private void Update () {
		transform.localRotation *= Quaternion.AngleAxis (-1, Vector3.forward);
		}
	}
}
