/*
 * Turns a skinned mesh into a static double-sided mesh: it bakes the current pose, appends a
 * mirrored copy of every vertex with flipped normals and reversed triangles, then swaps the
 * SkinnedMeshRenderer for a MeshFilter and MeshRenderer using the same material.
 */
using UnityEngine;

public class DuplicateFaces : MonoBehaviour
{
	void OnEnable()
	{
		// Once baked, the skinned renderer is gone and there is nothing more to do.
		if (GetComponents<SkinnedMeshRenderer>().Length == 0) return;
		Mesh mesh = new Mesh();
		GetComponent<SkinnedMeshRenderer>().BakeMesh(mesh);
		
		Material midMaterial = GetComponent<SkinnedMeshRenderer>().sharedMaterial;
		
		Vector3[] verts = mesh.vertices;
		Vector2[] uvs = mesh.uv;
		Vector3[] normals = mesh.normals;
		
		int len = verts.Length;
		Vector3[] newVerts4Side = new Vector3[len * 2];
		Vector2[] newUv4Side = new Vector2[len * 2];
		Vector3[] newNormals4Side = new Vector3[len * 2];
		for (var i=0; i<len; i++) // Creating Sides
		{
			newVerts4Side[i] = newVerts4Side[i + len] = verts[i];
			newUv4Side[i] = newUv4Side[i + len] = uvs[i];
			
			// The back copy gets negated normals so it is lit from the other side.
			newNormals4Side[i] = normals[i];
			newNormals4Side[i + len] = -normals[i];
		}
		
		int[] triangles = mesh.triangles;
		int trisLen = triangles.Length;
		int[] newTriangles = new int[trisLen*2]; // 2 sides
		for (var j=0;j<trisLen;j+=3) // Sides
		{
			newTriangles[j] = triangles[j];
			newTriangles[j + 1] = triangles[j + 1];
			newTriangles[j + 2] = triangles[j + 2];
			
			var newJ = j + trisLen;
			// Indices shift by len onto the copy, and swapping the last two reverses the winding,
			// so with 4 vertices triangle (0,1,2) becomes (4,6,5) and faces backward.
			newTriangles[newJ] = triangles[j] + len;
			newTriangles[newJ + 2] = triangles[j + 1] + len;
			newTriangles[newJ + 1] = triangles[j + 2] + len;
			
		}
		
		mesh.vertices = newVerts4Side;
		mesh.uv = newUv4Side;
		mesh.normals = newNormals4Side;
		mesh.triangles = newTriangles;
		
		GetComponent<SkinnedMeshRenderer>().sharedMesh = mesh;
		Destroy(GetComponent<SkinnedMeshRenderer>());
		
		gameObject.AddComponent<MeshFilter>().mesh = mesh;
		gameObject.AddComponent<MeshRenderer>().sharedMaterial = midMaterial;
		
		
		transform.localScale = new Vector3(1,1,1);
	}	
}
