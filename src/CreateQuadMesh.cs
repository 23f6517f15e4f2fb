using UnityEngine;

public class CreateQuadMesh : MonoBehaviour 
{
	public enum POSITION {top, bottom, left, right};
	public POSITION position;
	
	// Ajoute un composant Mesh a l'objet x et en fait un quad
	private void CreateQuad()
	{
	   // Tableau qui contiendra la position des vertices.
	   Vector3[] verts   = new Vector3[4]; 
	   Vector3[] normals = new Vector3[4]; 
	
	   // Indice de rendu des vertices.
	   // Le quad est compose de 2 triangles de 3 elements chacun.
	   int[] tris = new int[6]; 
	
	   // UV contient la position de texture.
	   Vector2[] uvs = new Vector2[4];
	
	   // Definition des positions des 4 vertices du quad, dans le sens horaire.
	   verts[0] = new Vector3( -0.5f, 0.5f, 0.0f ); //TOP LEFT
	   verts[1] = new Vector3( 0.5f, 0.5f, 0.0f ); //TOP RIGHT
	   verts[2] = new Vector3( 0.5f, -0.5f, 0.0f ); //BOTTOM RIGHT
	   verts[3] = new Vector3( -0.5f, -0.5f, 0.0f ); //BOTTOM LEFT
	
	   // Ordre des triangle pour la definition du Mesh
	   tris[0] = 0;
	   tris[2] = 1;
	   tris[1] = 2;
	   tris[3] = 0;
	   tris[5] = 2;
	   tris[4] = 3;
	
	   // Uvmapping
	   uvs[0] = new Vector2(0,0);
	   uvs[1] = new Vector2(1,0);
	   uvs[2] = new Vector2(1,1);
	   uvs[3] = new Vector2(0,1);
	
	   // Paramétrage des normales 
	   normals[0] = new Vector3(0,0,1);
	   normals[1] = new Vector3(0,0,1);
	   normals[2] = new Vector3(0,0,1);
	   normals[3] = new Vector3(0,0,1);
	
		Mesh msh = new Mesh();
		msh.name = gameObject.name;
		
		msh.vertices = verts;
		msh.triangles = tris;
		msh.uv = uvs;
				
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		meshFilter.mesh = msh;
	}
	
	// Use this for initialization
	public void start() 
	{
		CreateQuad();

		switch(position)
		{
		case POSITION.bottom :
			transform.localScale = new Vector3(2.0f*Publicity.manager.cameraPub.orthographicSize*Publicity.manager.cameraPub.aspect, Publicity.manager.logicalBandHeight, 1.0f);
			transform.eulerAngles = new Vector3(0.0f, 180.0f, 180.0f);
			transform.position = new Vector3(0.0f, -Publicity.manager.cameraPub.orthographicSize+Publicity.manager.logicalBandHeight/2.0f, 10.0f);
			break;
		case POSITION.top :
			transform.localScale = new Vector3(2.0f*Publicity.manager.cameraPub.orthographicSize*Publicity.manager.cameraPub.aspect, Publicity.manager.logicalBandHeight, 1.0f);
			transform.eulerAngles = new Vector3(0.0f, 180.0f, 180.0f);
			transform.position = new Vector3(0.0f, Publicity.manager.cameraPub.orthographicSize-Publicity.manager.logicalBandHeight/2.0f, 10.0f);
			break;
		case POSITION.left :
			transform.localScale = new Vector3(2.0f*Publicity.manager.cameraPub.orthographicSize, Publicity.manager.logicalBandHeight, 1.0f);
			transform.eulerAngles = new Vector3(0.0f, 180.0f, 90.0f);
			transform.position = new Vector3(-Publicity.manager.cameraPub.orthographicSize*Publicity.manager.cameraPub.aspect+Publicity.manager.logicalBandHeight/2.0f, 0.0f, 10.1f);
			break;
		case POSITION.right :
			transform.localScale = new Vector3(2.0f*Publicity.manager.cameraPub.orthographicSize, Publicity.manager.logicalBandHeight, 1.0f);
			transform.eulerAngles = new Vector3(0.0f, 180.0f, 270.0f);
			transform.position = new Vector3(Publicity.manager.cameraPub.orthographicSize*Publicity.manager.cameraPub.aspect-Publicity.manager.logicalBandHeight/2.0f, 0.0f, 10.1f);
			break;
		}
		gameObject.AddComponent<BoxCollider>();
	}
}
