/*
 * Serializable inspector entry tying a point name to a field transform; code can read both but
 * never set them.
 */
namespace CricketManager.Game
{
    using UnityEngine;

    [System.Serializable]
    public class StrategyFielderPoint
    {
        [SerializeField]
        private string _pointName;

        [SerializeField]
        private Transform _fieldPoint;

        public string PointName
        {
            get { return _pointName; }
        }

        public Transform FieldPoint
        {
            get { return _fieldPoint; }
        }
    }
}
