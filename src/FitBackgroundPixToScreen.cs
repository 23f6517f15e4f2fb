/*
 * Centres the object and scales X and Z to the main orthographic camera's half-width and
 * half-height, each divided by 5.
 */
using UnityEngine;

public class FitBackgroundPixToScreen : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
		transform.position = Vector3.zero;
		
		transform.localScale = new Vector3(Camera.main.orthographicSize*Camera.main.aspect/5f, 1f, Camera.main.orthographicSize/5f);
	}
}
