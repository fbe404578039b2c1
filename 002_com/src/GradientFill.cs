/*
 * Recolours a UI graphic's mesh with a vertical two-colour gradient. ModifyMesh takes the vertices
 * as a triangle stream, has ModifyVertices recolour them, then rebuilds the mesh from that stream.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

#pragma warning disable 0109
[AddComponentMenu("UI/Effects/GradientFill")]
public class GradientFill : BaseMeshEffect
{
	[SerializeField] private Color32 topColor = Color.white;
	[SerializeField] private Color32 bottomColor = Color.black;

	public override void ModifyMesh(VertexHelper vertexHelper)
	{
		if (!IsActive())
			return;
		
		List<UIVertex> vertexList = new List<UIVertex>();
		vertexHelper.GetUIVertexStream(vertexList);

		ModifyVertices(vertexList);
		
		vertexHelper.Clear();
		vertexHelper.AddUIVertexTriangleStream(vertexList);
	}
	
	public void ModifyVertices(List<UIVertex> vertexList)
	{
		if (!IsActive())
		{
			return;
		}
		
		if (vertexList.Count == 0)
		{
			return;
		}
		
		int count = vertexList.Count;
		
		// Both limits start at the first vertex, so the scan can begin at index 1.
		float bottomY = vertexList[0].position.y;
		float topY = vertexList[0].position.y;
		
		for (int i = 1; i < count; i++) {
			float y = vertexList[i].position.y;
			if (y > topY)
			{
				topY = y;
			}
			else if (y < bottomY)
			{
				bottomY = y;
			}
		}
		
		float uiElementHeight = topY - bottomY;

		for(int i = 0; i < count; i++) {
			UIVertex v = vertexList[i];
			// The blend factor runs from 0 at the lowest vertex (bottomColor) to 1 at the highest
			// (topColor). With bottomY 0 and topY 100, a vertex at y 25 gets a quarter of the way
			// to topColor.
			v.color = Color32.Lerp(bottomColor, topColor, (v.position.y-bottomY)/uiElementHeight);
			vertexList[i] = v;
		}
	}
}
