using UnityEngine;

public class RotateAroundAxis : MonoBehaviour 
{
	public enum AXIS {X, Y, Z};
	public AXIS axis;
	public float speed;
	
	private Vector3 vector;
	
	// Use this for initialization
	void Start () 
	{
		switch(axis)
		{
		case AXIS.X :	vector = Vector3.right; break;
		case AXIS.Y :	vector = Vector3.up; break;
		case AXIS.Z :	vector = Vector3.forward; break;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		transform.RotateAroundLocal(vector, Time.deltaTime * speed);
	}
}
