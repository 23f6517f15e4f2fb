/*
 * Builds one mesh from every MeshFilter under this object, renders it with a SkinnedMeshRenderer
 * here, and hides the source renderers. The first pass sizes the combined arrays, and the second
 * copies data into them. Vertices and normals are carried from each source's space into this
 * object's.
 */
using UnityEngine;

public class MeshMerger : MonoBehaviour {
	public MeshFilter [] meshFilters;

	public Material material;

	public void Merge()
	{
		// This also returns this object's own MeshFilter, if it has one.
		Component [] meshs = this.GetComponentsInChildren(typeof(MeshFilter));
		meshFilters = new MeshFilter[meshs.Length];
		
		int index = 0;
		foreach(Component m in meshs)
		{
			meshFilters[index++] = (MeshFilter) m;
		}
		
		int numVertices = 0;
		int numNormals = 0;
		int numTriangles = 0;
		int numUVs = 0;
		foreach(MeshFilter meshFilter in meshFilters)
		{
			numVertices += meshFilter.mesh.vertices.Length;
			numNormals += meshFilter.mesh.normals.Length;
			numTriangles += meshFilter.mesh.triangles.Length;
			numUVs += meshFilter.mesh.uv.Length;
			// If no material is assigned, the first source renderer's material is used.
			if(material==null)
			{
				material = meshFilter.gameObject.renderer.material;
			}
		}
		
		Vector3 [] vertices = new Vector3[numVertices];
		Vector3 [] normals = new Vector3[numNormals];
		int [] triangles = new int[numTriangles];
		Vector2 [] uvs = new Vector2[numUVs];
		
		int vertCount = 0;
		int normalCount = 0;
		int triCount = 0;
		int uvCount = 0;
		
		foreach(MeshFilter meshFilter in meshFilters)
		{
			
			foreach(int t in meshFilter.mesh.triangles)
			{
				// Indices are shifted by the vertices already copied: if the first mesh had 24
				// vertices, index 0 of the second becomes 24. This loop must run before the vertex
				// copy, which advances vertCount.
				triangles[triCount++] = t + vertCount;
			}
			
			foreach(Vector3 v in meshFilter.mesh.vertices)
			{
				vertices[vertCount++] = transform.InverseTransformPoint(meshFilter.transform.TransformPoint(v));
			}
			
			foreach(Vector3 n in meshFilter.mesh.normals)
			{
				normals[normalCount++] = transform.InverseTransformDirection(meshFilter.transform.TransformDirection(n));
			}
			
			foreach(Vector2 uv in meshFilter.mesh.uv)
			{
				uvs[uvCount++] = uv;
			}
			
			MeshRenderer meshRenderer = meshFilter.gameObject.GetComponent(typeof(MeshRenderer)) as MeshRenderer;
			// Hidden so that only the merged mesh is drawn.
			if(meshRenderer)
				meshRenderer.enabled = false;
		
		}
		
		Mesh mesh = new Mesh();	
		mesh.name = gameObject.name;
		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.uv = uvs;
		// Triangles are set after vertices because Unity checks the indices against the vertex
		// count.
		mesh.triangles = triangles;


		// Reuses an existing SkinnedMeshRenderer, so merging again does not add a second one.
		SkinnedMeshRenderer rend = GetComponent<SkinnedMeshRenderer>();
		if(rend == null)
		{
			rend = gameObject.AddComponent<SkinnedMeshRenderer>();	
		}
		rend.sharedMesh = mesh;

		renderer.material = material;

	}
}
