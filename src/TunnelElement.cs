/*
 * One piece of the tunnel. It runs along its own x axis for length units; its spine points lead
 * from its start to the start of the next element.
 */
using UnityEngine;

public class TunnelElement : MonoBehaviour
{
	public float length;
	public int nSpinePoints;
	
	public Vector3 end
	{
		get{
			return transform.TransformPoint( new Vector3( length, 0, 0 ) );
		}
	}
	
	public Vector3[] spine
	{
		get{
			Vector3[] points = new Vector3[nSpinePoints];
			for( int i=0; i<nSpinePoints; i++ ) points[i] = transform.TransformPoint( new Vector3( length * i / nSpinePoints, 0, 0 ) );
			return points;
		}
	}
}
