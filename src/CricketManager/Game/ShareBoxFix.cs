using UnityEngine;

namespace CricketManager.Game
{
    /// <summary>
    /// Added to a share box when it is built; closing the box destroys it, as cancelling does.
    /// </summary>
    public class ShareBoxFix : MonoBehaviour
    {
        public void OnClose()
        {
            Destroy(gameObject);
        }
    }
}
