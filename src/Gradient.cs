/*
 * Mesh effect that tints a UI graphic with a vertical gradient. ModifyMesh first finds the lowest
 * and highest vertex y, then colours each vertex by where its y falls between them, from
 * _bottomColor at the bottom to _topColor at the top. It replaces the vertex colours the graphic
 * already had.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Gradient")]
public class Gradient : BaseMeshEffect
{
    //-------------Variables--------------//
    [SerializeField]
    private Color32 _topColor;

    [SerializeField]
    private Color32 _bottomColor;
     
    //-------------Methods--------------//
    public override void ModifyMesh(VertexHelper helper)
    {
        // Skips disabled effects and empty meshes, which also keeps vertices[0] from being read on
        // an empty list.
        if (!IsActive() || helper.currentVertCount == 0)
        {
            return;
        }

        var vertices = new List<UIVertex>();

        helper.GetUIVertexStream(vertices);
        // Both bounds start at the first vertex, so each later y can only raise the top or lower
        // the bottom.
        var bottomY = vertices[0].position.y;
        var topY = vertices[0].position.y;

        for (var i = 1; i < vertices.Count; i++)
        {
            var y = vertices[i].position.y;
            if (y > topY)
            {
                topY = y;
            }
            else if (y < bottomY)
            {
                bottomY = y;
            }
        }

        var uiElementHeight = topY - bottomY;
        var vertexView = new UIVertex();

        for (var i = 0; i < helper.currentVertCount; i++)
        {
            helper.PopulateUIVertex(ref vertexView, i);
            // With bottomY 0 and topY 40, a vertex at y 10 gets the colour a quarter of the way
            // from _bottomColor to _topColor.
            vertexView.color = Color32.Lerp(
                                _bottomColor,
                                _topColor,
                                ((vertexView.position.y - bottomY) / uiElementHeight));

            helper.SetUIVertex(vertexView, i);
        }
    }
}
