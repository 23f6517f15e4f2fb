/*
 * Flies a hit pickup along the spine points of the next tunnel elements while tumbling it on three
 * axes with random signs. It raises onMoveOver once the pickup is within 0.2 units of the last
 * point.
 */
using UnityEngine;

public class JewelMovesAfterHit : MonoBehaviour
{

	public float speed;
	public float speedRot;
	
	private	Vector3[] vectRot = null;
	private float signX;
	private float signY;
	private float signZ;
	private Vector3 dirTranslate;
	
	private	Vector3[] spineNextTunnelElmt = null;
	private	int indexPath = 0;

	public delegate void JewelMovesOverEventHandler();
	public event JewelMovesOverEventHandler onMoveOver;

	
	void OnEnable()
	{
		vectRot = new Vector3[3];
		for( int i=0; i<vectRot.Length; i++ ) vectRot[i] = Random.onUnitSphere;
		signX = Mathf.Sign( Random.value - 0.5f );
		signY = Mathf.Sign( Random.value - 0.5f );	
		signZ = Mathf.Sign( Random.value - 0.5f );		
		dirTranslate = transform.right; 
		
		// The path is fetched from the parent before detaching; without a TunnelElement parent the
		// previous array is kept.
		TunnelElement tunnelElmt = transform.parent.GetComponent<TunnelElement>();
		if( tunnelElmt ){
			spineNextTunnelElmt = Tunnel.manager.GetNextTunnelElementsSpine(tunnelElmt,2);
			// The flight starts at spine point 5 rather than at the first.
			indexPath = 5;
		}
	
		transform.parent = null;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Eases toward the target point by a fraction scaled by frame time and game speed.
		transform.position = Vector3.Lerp( transform.position, spineNextTunnelElmt[indexPath], Time.deltaTime * 8 * SpeedManager.manager.Speed );
		// Advances one point every seventh frame, holding at the last point.
		indexPath = Mathf.Clamp( (((Time.frameCount % 7) == 0)?indexPath+1:indexPath), 0, spineNextTunnelElmt.Length-1  );

		transform.RotateAround(transform.position, transform.TransformDirection(Vector3.right), signX*speedRot*Time.deltaTime ); 
		transform.RotateAround(transform.position, transform.TransformDirection(Vector3.forward ), signZ*1.5f*speedRot*Time.deltaTime ); 
		transform.RotateAround(transform.position, transform.TransformDirection(Vector3.up ), signY*1.5f*1.5f*speedRot*Time.deltaTime ); 
		
		if( (transform.position - spineNextTunnelElmt[spineNextTunnelElmt.Length-1]).magnitude < 0.2f )
		{
			// This fires every frame while near the end, so the handler must disable this
			// component, as ExtraTime.MoveOver does.
			if( onMoveOver != null ) onMoveOver();
		}
	}
}
