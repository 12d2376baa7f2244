/*
 * Builds and animates crowd sprites on stadium stands: each FansData's emitter planes get a grid
 * of world-space points, and a random share of those points (FansFill) becomes a camera-facing
 * quad in one combined mesh per FansData. Each quad takes a random row of a texture atlas and a
 * random colour, while UpdateFans steps the material's texture offset across atlas columns to play
 * the animation. CreateFans must run before UpdateFans or ChangeFansState, because both loop over
 * _fansControllers, which it fills. ChangeFansState switches every renderer between the idle and
 * movable materials and sets the animation speed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CricketManager.Game
{
    public class FansManager : IFansManager
    {
        private const string cShaderParameterMainTex = "_MainTex";
        private const string cParentGameObjectName = "Emitter";
        private const int cDefaultCyclesPerSecond = 6;
        private const int cDefaultIdleCyclesPerSecond = 3;
        private const int cDefaultTilesCountWidth = 6;
        private const int cDefaultTilesCountHeight = 6;
        /// <summary>
        /// Two triangles, 0-1-2 and 2-3-0, over the four corners in the order CreateQuads adds
        /// them: bottom-left, top-left, top-right, bottom-right.
        /// </summary>
        private readonly int[] _trianglesIndexes = { 0, 1, 2, 2, 3, 0 };

        /// <summary>
        /// x is half a quad's width, so each quad is 1 unit wide, and it is also the inset
        /// CreateEmitterPoints uses at the plane's edges; y is the quad height of 1.6.
        /// </summary>
        private readonly Vector2 _size = new Vector2(0.5f, 1.6f);
        private Material _fansIdleMaterial;
        private Material _fansMovableMaterial;
        private Color[] _colors;
        private float _fansFill;
        /// <summary>
        /// Accumulates Time.deltaTime until it passes _timeToChangeTexture, then resets to zero.
        /// </summary>
        private float _timer;
        private float _timeToChangeTexture;
        private FansData[] _fansControllers;
        /// <summary>
        /// Number of atlas tiles along u, taken from TilesCountWidth; ChangeFrame steps the offset
        /// by one such tile.
        /// </summary>
        private int _tilesRowCount;
        /// <summary>
        /// Number of atlas tiles along v, taken from TilesCountHeight; it picks each quad's random
        /// atlas row.
        /// </summary>
        private int _tilesColumnCount;
        private FansManagerData _managerData;
        private EFansState _fansState;

        public FansManager()
        {
        }

        public FansManager(FansManagerData managerData)
        {
            CreateFans(managerData);
        }
        
        /// <summary>
        /// Stores the settings, applies defaults for zero counts, collects every FansData under the
        /// configured parents, and builds the grid points and mesh for each one.
        /// </summary>
        public void CreateFans(FansManagerData managerData)
        {
            _managerData = managerData;
            // Calling this again destroys the emitter objects built by the previous call before
            // new ones are made.
            if (_fansControllers != null)
            {
                DestroyFans();
            }
            // A zero rate falls back to 6. The result is written into the stored data because
            // ChangeFansState reads _managerData.CyclesPerSecond again later.
            _managerData.CyclesPerSecond = managerData.CyclesPerSecond == 0 ? cDefaultCyclesPerSecond : managerData.CyclesPerSecond;
            _tilesRowCount = managerData.TilesCountWidth == 0 ? cDefaultTilesCountWidth : managerData.TilesCountWidth;
            _tilesColumnCount = managerData.TilesCountHeight == 0 ? cDefaultTilesCountHeight : managerData.TilesCountHeight;
            var fansControllers = new List<FansData>();
            foreach (var fansParent in _managerData.FansParent)
            {
                // The true argument makes Unity include inactive children as well.
                var fansData = fansParent.GetComponentsInChildren<FansData>(true);
                fansControllers.AddRange(fansData);
            }
            _fansControllers = fansControllers.ToArray();
            _fansIdleMaterial = _managerData.IdleMaterial;
            _fansMovableMaterial = _managerData.MovableMaterial;
            _colors = _managerData.Colors;
            _fansFill = _managerData.FansFill;
            // With the default of 6 cycles the frame interval is 1/6 ≈ 0.167 s.
            _timeToChangeTexture = 1 / (float) _managerData.CyclesPerSecond;
            foreach (var fansData in _fansControllers)
            {
                CreateEmitterPlanes(fansData);
            }
        }

        /// <summary>
        /// Call once per frame. When the interval passes, every FansData advances one atlas tile.
        /// The timer is reset to zero rather than reduced, so any overshoot is dropped and the real
        /// rate runs slightly below the configured one.
        /// </summary>
        public void UpdateFans()
        {
            _timer += Time.deltaTime;
            if (_timer > _timeToChangeTexture)
            {
                _timer = 0;
                foreach (var fansData in _fansControllers)
                {
                    ChangeFrame(fansData);    
                }
            }
        }

        /// <summary>
        /// Movable uses the configured cycle rate, for example 6 per second (≈0.167 s). Idle uses
        /// the fixed 3 per second (≈0.333 s).
        /// </summary>
        public void ChangeFansState(EFansState fansState)
        {
            _fansState = fansState;
            if (fansState == EFansState.Movable)
            {
                _timeToChangeTexture = 1 / (float) _managerData.CyclesPerSecond;
            }
            else
            {
                _timeToChangeTexture = 1 / (float) cDefaultIdleCyclesPerSecond;
            }
            foreach (var fansData in _fansControllers)
            {
                // FansData built with a fill of zero have no renderer, so they are skipped.
                if (fansData.EmitterMeshRenderer == null)
                {
                    continue;
                }
                fansData.EmitterMeshRenderer.material = fansState == EFansState.Idle ? _fansIdleMaterial : _fansMovableMaterial;
            }
        }
        
        private void CreateEmitterPlanes(FansData fansData)
        {
            for (int i = 0; i < fansData.EmitterPlanes.Length; i++)
            {
                fansData.EmitterPlanes[i] = CreateEmitterPoints(fansData.EmitterPlanes[i]);
            }
            CreateParticlesMesh(fansData);
        }

        /// <summary>
        /// Moves only the u offset, so each quad stays in its own atlas row and cycles through the
        /// columns. With 6 tiles each call adds ≈0.167, and the offset is brought back by 1 once it
        /// exceeds 1.
        /// </summary>
        private void ChangeFrame(FansData fansData)
        {
            if (fansData.EmitterMeshRenderer != null && fansData.EmitterMeshRenderer.material != null)
            {
                var pos = fansData.EmitterMeshRenderer.material.GetTextureOffset(cShaderParameterMainTex);
                pos.x += 1f/_tilesRowCount;
                if (pos.x > 1)
                {
                    pos.x -= 1;
                }
                fansData.EmitterMeshRenderer.material.SetTextureOffset(cShaderParameterMainTex, pos);
            }
        }
        
        /// <summary>
        /// Fills EmittersPosition, indexed [column, row], with a grid between the plane's four
        /// corner transforms. The sides run along the left edge (LeftDown to LeftUp) and right edge
        /// (RightDown to RightUp). ColumnCount and RowCount need to be at least 2, or the spacing
        /// divisions become division by zero.
        /// </summary>
        private FansEmitterPlane CreateEmitterPoints(FansEmitterPlane emitterPlane)
        {
            emitterPlane.EmittersPosition = new Vector3[emitterPlane.ColumnCount,emitterPlane.RowCount];
            var firstVector = emitterPlane.LeftUpPoint.position - emitterPlane.LeftDownPoint.position;
            var secondVector = emitterPlane.RightUpPoint.position - emitterPlane.RightDownPoint.position;
            // Each corner moves 0.5 units along its own side's upward direction, which insets the
            // grid from the bottom.
            var firstLeftDownPoint = emitterPlane.LeftDownPoint.position + firstVector.normalized * _size.x;
            var firstLeftUpPoint = emitterPlane.LeftUpPoint.position + firstVector.normalized * _size.x;
            var firstRightDownPoint = emitterPlane.RightDownPoint.position + secondVector.normalized * _size.x;
            var firstRightUpPoint = emitterPlane.RightUpPoint.position + secondVector.normalized * _size.x;
            var vector0 = firstRightDownPoint - firstLeftDownPoint;
            var vector1 = firstRightUpPoint - firstLeftUpPoint;
            // The bottom edge is then inset by 0.5 from each end, so quads, which extend 0.5 to
            // each side, stay inside the plane.
            var secondLeftDownPoint = firstLeftDownPoint + vector0.normalized * _size.x;
            var secondRightDownPoint = firstRightDownPoint - vector1.normalized * _size.x;
            var vector3 = secondRightDownPoint - secondLeftDownPoint;
            // Even spacing along the inset bottom edge. For example, a 10-unit edge with 5 columns
            // gives points every 2.5 units.
            var column = vector3.magnitude / (emitterPlane.ColumnCount - 1);
            vector3 = vector3.normalized;
            for (var i = 0; i < emitterPlane.ColumnCount; i++)
            {
                var tempScalar = column * i;
                var tempVector = secondLeftDownPoint + vector3 * tempScalar;
                
                // Blends the left and right side vectors by the column's fraction (0 at the first
                // column, 1 at the last), so rows follow a plane whose sides differ in length or
                // direction.
                var scalar = 1f / (emitterPlane.ColumnCount - 1) * i;
                var vector = Vector3.Lerp(firstVector, secondVector, scalar);
                // Row spacing is computed for each column from that blended side length divided by
                // RowCount − 1.
                var row = vector.magnitude / (emitterPlane.RowCount - 1);
                vector = vector.normalized;
                
                for (var j = 0; j < emitterPlane.RowCount; j++)
                {
                    var result = tempVector + vector * row * j;
                    emitterPlane.EmittersPosition[i, j] = result;
                }
            }
            return emitterPlane;
        }

        /// <summary>
        /// Builds one mesh with quads from all of this FansData's planes, puts it on a new
        /// GameObject, and gives that object a renderer with the idle material.
        /// </summary>
        private void CreateParticlesMesh(FansData fansData)
        {
            // With a fill of zero no object or renderer is created. Later methods skip FansData
            // whose EmitterMeshRenderer is null.
            if (_fansFill == 0)
            {
                return;
            }
            var fansMesh = new GameObject(cParentGameObjectName);
            var filter = fansMesh.AddComponent<MeshFilter>();
            fansData.EmitterMeshRenderer = fansMesh.AddComponent<MeshRenderer>();
            var newVertices = new List<Vector3>();
            var newNormals = new List<Vector3>();
            var newUvs = new List<Vector2>();
            var newTriangles = new List<int>();
            var vertexColors = new List<Color>();
            var index = 0;
            foreach (var emitterPlane in fansData.EmitterPlanes)
            {
                CreateQuads(emitterPlane, fansData.FansDirection.forward, index, ref newVertices, ref newNormals, ref newUvs, ref newTriangles, ref vertexColors);
                // CreateQuads receives index by value, so after each plane it is set again to the
                // vertex count. This keeps the next plane's triangles pointing at its own
                // vertices.
                index = newVertices.Count;
            }
            var mesh = new Mesh
            {
                vertices = newVertices.ToArray(), 
                normals = newNormals.ToArray(), 
                uv = newUvs.ToArray(), 
                triangles = newTriangles.ToArray(), 
                colors = vertexColors.ToArray()
            };
            filter.mesh = mesh;
            fansData.EmitterMeshRenderer.material = _fansIdleMaterial;
            // Picks a random atlas row for the renderer's starting offset. With 6 rows, y is one
            // of 0, 1/6, …, 5/6.
            var textureOffset = new Vector2(0, 0);
            textureOffset.y = 1f / _tilesColumnCount;
            textureOffset.y *= Random.Range(0, _tilesColumnCount);
            fansData.EmitterMeshRenderer.material.SetTextureOffset(cShaderParameterMainTex, textureOffset);
            // Vertices come from world-space transform positions and the new object sits at the
            // origin. Unity keeps the world pose when the parent is assigned, so the quads stay
            // where the grid put them.
            fansMesh.transform.parent = fansData.ParentTransform;
        }
        
        /// <summary>
        /// Appends quads for a random share of the plane's grid points to the shared lists. index
        /// is the first vertex number for this plane, and each quad adds 4 vertices and 6 triangle
        /// indices.
        /// </summary>
        private void CreateQuads(FansEmitterPlane emitterPlane, Vector3 fansDirection, int index, ref List<Vector3> vertices, ref List<Vector3> normals, ref List<Vector2> uvs, ref List<int> triangles, ref List<Color> vertexColors)
        {
            var tileRowWidth = 1f / _tilesRowCount;
            var tileColumnHeight = 1f / _tilesColumnCount;
            // The horizontal axis perpendicular to the fans' facing direction; each quad's width
            // runs along it.
            var planeDir = Vector3.Cross(fansDirection, Vector3.up);
            // Truncated share of the grid. For example, a 5×4 grid (20 points) with a fill of 0.5
            // gives 10 quads.
            var emittersCount = (int)(emitterPlane.EmittersPosition.Length * _fansFill);
            var tempIndex = 0;
            var particleCount = 0;
            var randomGenerator = new RandomUniqueGenerator();
            randomGenerator.SetRandomIndexes(0, emitterPlane.EmittersPosition.Length);
            var randomIndexes = new List<int>(emittersCount);
            for (var i = 0; i < emittersCount; i++)
            {
                var id = randomGenerator.GetRandomUniqueIndex();
                randomIndexes.Add(id);
            }
            // Sorting lets the grid walk below match the chosen indexes with a single forward
            // pointer, particleCount.
            randomIndexes.Sort();
            // Corner offsets in triangle order: bottom-left, top-left, top-right, bottom-right.
            // The UV arrays follow the same order and cover one atlas tile.
            var size = new[]
            {
                -planeDir * _size.x,
                -planeDir * _size.x,
                planeDir * _size.x,
                planeDir * _size.x
            };
            var pos = new[]
            {
                Vector3.zero,
                Vector3.up * _size.y,
                Vector3.up * _size.y,
                Vector3.zero
            };
            var firstUvPos = new[]
            {
                0,
                0,
                tileRowWidth,
                tileRowWidth
            };
            var secondUvPos = new[]
            {
                0,
                tileColumnHeight,
                tileColumnHeight,
                0
            };
            // tempIndex counts grid points in row-major order, 0 to Length − 1, which is the
            // numbering the random indexes were drawn from.
            for (var i = 0; i < emitterPlane.RowCount; i++)
                for (var j = 0; j < emitterPlane.ColumnCount; j++)
                {
                    if (particleCount < randomIndexes.Count && randomIndexes[particleCount] == tempIndex)
                    {
                        // Each quad gets its own random atlas row added to v, separate from the
                        // renderer-wide offset set in CreateParticlesMesh.
                        var columnIndex = tileColumnHeight * Random.Range(0, _tilesColumnCount);
                        var color = GetRndColor();
                        for (var v = 0; v < 4; v++)
                        {
                            // EmittersPosition is indexed [column, row], so j (column) comes first
                            // here.
                            var newPos = emitterPlane.EmittersPosition[j, i] + size[v] + pos[v];
                            vertices.Add(newPos);
                            var uv = new Vector2(firstUvPos[v], secondUvPos[v] + columnIndex);
                            uvs.Add(uv);
                            normals.Add(fansDirection);
                            vertexColors.Add(color);
                        }

                        for (var v = 0; v < 6; v++)
                        {
                            triangles.Add(index + _trianglesIndexes[v]);
                        }
                        index += 4;
                        particleCount++;
                        tempIndex++;
                        continue;
                    }
                    tempIndex++;
                }
        }

        private Color GetRndColor()
        {
            // Unity's integer Random.Range excludes the upper bound, so any index in the colour
            // array can be picked. At least one colour is needed.
            var index = Random.Range(0, _colors.Length);
            return _colors[index];
        }
        
        /// <summary>
        /// Entries without a renderer, such as those built with a fill of zero, are skipped.
        /// </summary>
        private void DestroyFans()
        {
            foreach (var fansData in _fansControllers)
            {
                if (fansData.EmitterMeshRenderer != null)
                {
                    Object.Destroy(fansData.EmitterMeshRenderer.gameObject);
                }
            }
            // An empty array makes later UpdateFans and ChangeFansState loops do nothing until
            // CreateFans fills it again.
            _fansControllers = new FansData[0];
        }
    }
}
