/*
 * Describes one emitter quad by four corner transforms and a column and row count set in the
 * inspector, with a grid of emitter positions held beside them.
 */
using UnityEngine;

namespace CricketManager.Game
{
    [System.Serializable]
    public struct FansEmitterPlane
    {
        [SerializeField]
        Transform _leftDownPoint;
        [SerializeField]
        Transform _leftUpPoint;
        [SerializeField]
        Transform _rightUpPoint;
        [SerializeField]
        Transform _rightDownPoint;
        [SerializeField]
        int _columnCount;
        [SerializeField]
        int _rowCount;

        /// <summary>
        /// Not serialized, so it stays null until assigned; because this is a struct, setting it on
        /// a copy, such as an array element read into a local, does not change the stored element.
        /// </summary>
        Vector3[,] _emittersPosition;

        public Transform LeftDownPoint { get { return _leftDownPoint; } }
        public Transform LeftUpPoint { get { return _leftUpPoint; } }
        public Transform RightUpPoint { get { return _rightUpPoint; } }
        public Transform RightDownPoint { get { return _rightDownPoint; } }
        public int ColumnCount { get { return _columnCount; } }
        public int RowCount { get { return _rowCount; } }
        public Vector3[,] EmittersPosition
        {
            get { return _emittersPosition; }
            set { _emittersPosition = value; }
        }
    }
}
