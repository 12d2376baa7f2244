using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ResizableImage <see cref="Image"/> component. Generates UV to create resizable image.
/// </summary>
public class ResizableImage : Image
{
	#region Constants
	private const string cEmptyMeshErrorFormat = "Mesh is empty : {0}";
	private const int cVertexPerQuadCount = 4;
	#endregion

	#region Fields
	/// <summary>
	/// Vertex slot within each quad, 0 to 3.
	/// </summary>
	private readonly int[] _vertIndexes = new[] { 0, 1, 2, 3};
	/// <summary>
	/// Stream step after each vertex: 1, 1, 2, 2 sum to 6, the triangle-list length for one quad.
	/// </summary>
	private readonly int[] _fillIndexes = new[]{ 1, 1, 2, 2};
	#endregion

	#region MonoBehaviour implementation
	/// <summary>
	/// Made for create UV,coordinate [x,y]
	/// </summary>
	protected override void OnPopulateMesh(VertexHelper toFill)
	{
		// A mesh still empty after base population is logged and a rebuild is scheduled; population
		// still continues this frame.
		if (toFill == null)
		{
			return;
		}
		
		base.OnPopulateMesh(toFill);
		if (toFill.currentVertCount == 0)
		{
			Debug.LogError(string.Format(cEmptyMeshErrorFormat, transform.name));
			
			StartCoroutine(RecreateMesh());
		}
		List<UIVertex> stream = new List<UIVertex>();
		toFill.GetUIVertexStream(stream);

		//coordinate fill and center
		int quadsCount = toFill.currentVertCount / cVertexPerQuadCount;
		// The image must sit under a Canvas with a RectTransform; the UV is taken relative to that
		// canvas size.
		RectTransform canvasRect = canvas.GetComponent<RectTransform>();
		float sizeX = canvasRect.sizeDelta.x;
		float sizeY = canvasRect.sizeDelta.y;

		int tampCounter = 0;
		for (int i = 0; i < quadsCount; i++)
		{
			int tampIndex = i * cVertexPerQuadCount;
			for (int j = 0; j < cVertexPerQuadCount; j++)
			{
				int index = tampIndex + _vertIndexes[j];
				UIVertex stageVertex = stream[tampCounter];
				// Maps position into 0..1 across the canvas; with width 1000, x = -500 gives 0 and
				// x = 0 gives 0.5.
				stageVertex.uv1 = new Vector2((stream[tampCounter].position.x + sizeX * 0.5f) / sizeX, (stream[tampCounter].position.y + sizeY * 0.5f) / sizeY);
				toFill.SetUIVertex(stageVertex, index);
				tampCounter += _fillIndexes[j];
			}
		}
	}

	/// <summary>
	/// Resisable image mesh recreation.
	/// </summary>
	private IEnumerator RecreateMesh()
	{
		// Waits until frame end so the toggle below rebuilds the graphic outside the current mesh
		// pass.
		yield return new WaitForEndOfFrame();

		enabled = false;
		enabled = true;
	}
	#endregion
}
