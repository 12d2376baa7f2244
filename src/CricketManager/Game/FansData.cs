/*
 * Holds inspector-set references for placing fans (a parent, a facing direction and emitter
 * planes), plus an emitter mesh and renderer that code assigns through the public setters.
 */
using UnityEngine;

namespace CricketManager.Game
{
    public class FansData : MonoBehaviour
    {
        [SerializeField]
        Transform _parentTransform;
        [SerializeField]
        Transform _fansDirection;
        [SerializeField]
        FansEmitterPlane[] _emitterPlanes;

        public Transform FansDirection { get { return _fansDirection; } }
        public MeshRenderer EmitterMeshRenderer { get; set; }
        public Mesh EmitterMesh { get; set; }
        public FansEmitterPlane[] EmitterPlanes { get { return _emitterPlanes; } }
        public Transform ParentTransform { get { return _parentTransform; } }
    }
}
