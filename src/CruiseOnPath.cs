/*
 * Moves the main camera along the tunnel's spine at SpeedManager.Speed, and rolls it, with the ball
 * under it, about the tunnel's axis as the device tilts sideways, while the in-game menu is not
 * shown. distanceParcourue is the distance of this frame; GameManager scores it.
 */
using UnityEngine;

public class CruiseOnPath : MonoBehaviour
{
	public static CruiseOnPath manager = null;
	
	[HideInInspector]
	public float distanceParcourue;
	
	/// <summary>
	/// Roll speed at full tilt, in degrees per second.
	/// </summary>
	public float rollSpeed;
	
	private TunnelElement element = null;
	private float distanceInElement;
	
	void Awake()
	{
		if( !manager ) manager = this;
	}
	
	/// <summary>
	/// The camera looks down the tunnel, whose elements run along their x axis.
	/// </summary>
	public void start()
	{
		transform.rotation = Tunnel.manager.transform.rotation * Quaternion.Euler( new Vector3( 0, 90, 0 ) );
	}
	
	/// <summary>
	/// Back to the tunnel's start, unrolled; Tunnel.Init must run first.
	/// </summary>
	public void Init()
	{
		start();
		element = Tunnel.manager.firstElement;
		distanceInElement = 0;
		distanceParcourue = 0;
		transform.position = element.transform.position;
	}
	
	void Update()
	{
		distanceParcourue = 0;
		if( GameManager.manager.isMenuDisplayed ) return;
		
		distanceParcourue = SpeedManager.manager.Speed * Time.deltaTime;
		distanceInElement += distanceParcourue;
		while( distanceInElement >= element.length )
		{
			distanceInElement -= element.length;
			element = Tunnel.manager.ElementPassed( element );
		}
		transform.position = element.transform.TransformPoint( new Vector3( distanceInElement, 0, 0 ) );
		transform.Rotate( Vector3.forward, Input.acceleration.y * rollSpeed * Time.deltaTime );
	}
}
