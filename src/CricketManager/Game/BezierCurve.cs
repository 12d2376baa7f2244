using System;
using UnityEngine;

namespace CricketManager.Game
{
    /// <summary>
    /// A Bezier curve: either along its own serialized points (the scene's camera path) or through
    /// points given by the caller, quadratic (one control point) or cubic (two).
    /// </summary>
    [Serializable]
    public class BezierCurve
    {
        #region Private fields
        /// <summary>
        /// Start point, control points, end point, in order.
        /// </summary>
        [SerializeField]
        private Vector3[] _points = new Vector3[0];
        #endregion

        #region Public methods
        /// <summary>
        /// The point at t (0..1) along the curve's own points; zero when it has none.
        /// </summary>
        public Vector3 GetsBezierPoint(float t)
        {
            if (_points == null || _points.Length == 0)
            {
                return Vector3.zero;
            }

            // De Casteljau: lerp the points pairwise until one is left.
            var points = (Vector3[])_points.Clone();
            for (var count = points.Length - 1; count > 0; count--)
            {
                for (var i = 0; i < count; i++)
                {
                    points[i] = Vector3.Lerp(points[i], points[i + 1], t);
                }
            }

            return points[0];
        }

        /// <summary>
        /// Quadratic curve from start to end bent toward control.
        /// </summary>
        public Vector3 GetsBezierPoint(Vector3 start, Vector3 control, Vector3 end, float t)
        {
            float u = 1 - t;
            return u * u * start + 2 * u * t * control + t * t * end;
        }

        /// <summary>
        /// Cubic curve from start to end; startControl shapes the way out, endControl the way in.
        /// </summary>
        public Vector3 GetsBezierPoint(Vector3 start, Vector3 end, Vector3 startControl, Vector3 endControl, float t)
        {
            float u = 1 - t;
            return u * u * u * start + 3 * u * u * t * startControl + 3 * u * t * t * endControl + t * t * t * end;
        }
        #endregion
    }
}
