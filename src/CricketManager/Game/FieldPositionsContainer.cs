/*
 * Looks up fielder point transforms by name. The StrategyFielderPoint entries come from the
 * inspector, and GetPositionByName matches their FieldPoint object names without regard to case.
 */
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace CricketManager.Game
{
    public class FieldPositionsContainer : UnityMonoBehaviour
    {
        //-------------Variables--------------//
        [SerializeField]
        private StrategyFielderPoint[] _fielderPoints;

        //-------------Properties--------------//
        public StrategyFielderPoint[] FielderPoints
        {
            get { return _fielderPoints; }
        }

        //-------------Methods--------------//
        public Transform GetPositionByName(string name)
        {
            // The name must not be null. The first entry whose FieldPoint name matches
            // case-insensitively is returned, and null is returned when none match.
            name = name.ToLower();
            foreach (var point in FielderPoints)
            {
                if (point.FieldPoint.name.ToLower() == name)
                {
                    return point.FieldPoint;
                }
            }
            return null;
        }
    }
}
