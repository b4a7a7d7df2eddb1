/*
 * Builds a flat mesh in the XZ plane at y = 0 to show a defence range, assigns it as the
 * MeshFilter's sharedMesh and returns it. A positive outboundRadius gives a ring between the
 * outbound and inbound radii drawn with rangeL; otherwise it gives a filled disc of inboundRadius
 * drawn with rangeS. Each call creates a new Mesh, and circlePolygonCount must be positive.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class DefenceRange : MonoBehaviour
{
	public Material rangeS;
	public Material rangeL;
	
	public Mesh GenerateMesh(int circlePolygonCount, float inboundRadius, float outboundRadius)
	{
		bool isF = (outboundRadius > 0);
		
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
		
		if(isF)
		{
			int vertexCount = circlePolygonCount * 2;
			// Despite the name, this is the angle step in radians: 360/count degrees, so a count
			// of 4 gives 90°. Sin goes to x and cos to z, so vertex 0 sits on +z.
			float radius = 360f / circlePolygonCount * Mathf.Deg2Rad;
			
			// Indices 0..count-1 are the outer rim and count..2count-1 the inner rim; the U
			// coordinate runs i/count around the circle, and V is 0 outside and 1 inside.
			Vector3[] verticies = new Vector3[vertexCount];
			Vector2[] uv = new Vector2[vertexCount];
			
			for(int i=0;i<circlePolygonCount;++i)
			{
				float sin = Mathf.Sin(i * radius);
				float cos = Mathf.Cos(i * radius);
				
				verticies[i].x = outboundRadius * sin;
				verticies[i].y = 0;
				verticies[i].z = outboundRadius * cos;
				uv[i] = new Vector2((float)i / circlePolygonCount, 0);
				
				verticies[circlePolygonCount + i].x = inboundRadius * sin;
				verticies[circlePolygonCount + i].y = 0;
				verticies[circlePolygonCount + i].z = inboundRadius * cos;
				uv[circlePolygonCount + i] = new Vector2((float)i / circlePolygonCount, 1);
			}
			
			// Two triangles per segment make 6·count indices, which equals vertexCount·3.
			int[] triangle = new int[vertexCount * 3];
			for(int i=0;i<circlePolygonCount;++i)
			{
				triangle[i * 6 + 0] = i;
				triangle[i * 6 + 1] = i + circlePolygonCount;
				// The last segment wraps the inner index back to count and the outer one back to
				// 0; with count 4, segment 3 gives triangles (3,7,4) and (3,4,0).
				triangle[i * 6 + 2] = ((i + circlePolygonCount + 1 ) >= vertexCount)? circlePolygonCount : i + circlePolygonCount + 1;
				
				triangle[i * 6 + 3] = i;
				triangle[i * 6 + 4] = ((i + circlePolygonCount + 1 ) >= vertexCount)? circlePolygonCount : i + circlePolygonCount + 1;
				triangle[i * 6 + 5] = (i+1) % circlePolygonCount;
			}
			
			Mesh mesh = new Mesh();
			mesh.name = "Range";
			
			mesh.vertices = verticies;
			mesh.triangles = triangle;
			mesh.uv = uv;
			
			meshFilter.sharedMesh = mesh;
			meshRenderer.material = rangeL;
		}
		else
		{
			// Vertex 0 is the centre and vertices 1..count lie on the rim; the U coordinate is
			// i/(count+1), so it never reaches 1.
			int vertexCount = circlePolygonCount + 1;
			float radius = 360f / circlePolygonCount * Mathf.Deg2Rad;
			
			Vector3[] verticies = new Vector3[vertexCount];
			Vector2[] uv = new Vector2[vertexCount];
			
			verticies[0] = Vector3.zero;
			uv[0] = new Vector2(0, 0);
			
			for(int i=1;i<vertexCount;++i)
			{
				verticies[i].x = inboundRadius * Mathf.Sin((i - 1) * radius);
				verticies[i].y = 0;
				verticies[i].z = inboundRadius * Mathf.Cos((i - 1) * radius);
				uv[i] = new Vector2((float)i / vertexCount, 1);
			}
			
			int[] triangle = new int[circlePolygonCount * 3];
			for(int i=0;i<circlePolygonCount;++i)
			{
				triangle[i * 3 + 0] = 0;
				triangle[i * 3 + 1] = i + 1;
				// This is a fan from the centre whose last triangle wraps to vertex 1; with count
				// 4, i = 3 gives (0,4,1).
				triangle[i * 3 + 2] = (i + 2 <= circlePolygonCount)? i + 2 : 1;
			}
			
			Mesh mesh = new Mesh();
			mesh.name = "Range";
			
			mesh.vertices = verticies;
			mesh.triangles = triangle;
			mesh.uv = uv;
			
			meshFilter.sharedMesh = mesh;
			meshRenderer.material = rangeS;
		}

		// Returns the shared mesh just built, so later edits to it show on this renderer.
		return meshFilter.sharedMesh;
	}
}
