/*
 * Shows another player's name and score on a background bar stretched to the text length. It
 * places the bar at the camera's right edge, at y = -100, and can add a K quad after it. Each
 * frame it eases deltaScore toward this score minus the player's score.
 */
using UnityEngine;

public class PositionOtherPlayerScore : MonoBehaviour
{
	public TextMesh text; 
	public Transform fondNumber;
	public Transform K;
	public bool displayK = true;
	[HideInInspector]
	public string name;
	[HideInInspector]
	public int score;
	[HideInInspector]
	public float coef;
	[HideInInspector]
	public float offsetY;
	
	float deltaScore;
		
	// Use this for initialization
	void Start () {
		text.text = name+" "+score;
		// Each character widens the bar by 0.55 units, so "Bob 120" (7 characters) gives 3.85.
		fondNumber.localScale = new Vector3(0.55f*text.text.Length, fondNumber.localScale.y, fondNumber.localScale.z);
		transform.position = new Vector3((Camera.main.orthographicSize*Camera.main.aspect) - fondNumber.localScale.x * transform.localScale.x - (displayK?0.5f:0f), -100, 0.2f);
		if(displayK)
		{
			K.localPosition = new Vector3(fondNumber.localScale.x, 0, 0);
			MeshFilter m  = K.GetComponent(typeof(MeshFilter)) as MeshFilter;
			// The mesh needs at least four vertices, and the UVs go onto sharedMesh, so every
			// object that shares it gets them.
			Vector2[] uvs = new Vector2[m.sharedMesh.vertexCount];
			uvs[0] = new Vector2(0,1);
			uvs[1] = new Vector2(1,1);
			uvs[2] = new Vector2(1,0);
			uvs[3] = new Vector2(0,0);
			m.sharedMesh.uv = uvs;
		}
		else
			Destroy(K.gameObject);
		deltaScore = score;
	}
	
	// Update is called once per frame
	void Update () {
		// A factor of deltaTime*4 moves about 7% of the remaining gap per frame at 60 fps.
		deltaScore = Mathf.Lerp(deltaScore, score - GameManager.manager.score, Time.deltaTime*4);
	}
}
