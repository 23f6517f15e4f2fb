/*
 * Keeps a chain of tunnel elements ahead of the camera. Each new element takes its door from
 * DoorsPattern; an element without a door gets pickups by a fixed rule on its number. Passed
 * elements go back to their pool with what they still carry, and a new one is appended.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tunnel : MonoBehaviour
{
	public static Tunnel manager = null;
	
	public int nElementsAhead;
	public int coinEvery;
	public int bonusColorEvery;
	public int extraTimeEvery;
	public int fourColorsDoorEvery;
	public int speedBonusEvery;
	/// <summary>
	/// Where pickups sit in an element: on the ball's path.
	/// </summary>
	public Vector3 pickupPosition;
	
	private List<TunnelElement> elements = new List<TunnelElement>();
	private int nElements = 0;
	private GameObject lastDoor = null;
	private Vector3 startPosition;
	private Quaternion startRotation;
	
	void Awake()
	{
		if( !manager ) manager = this;
	}
	
	public TunnelElement firstElement
	{
		get{
			return elements[0];
		}
	}
	
	/// <summary>
	/// The tunnel starts where this object stands.
	/// </summary>
	public void start()
	{
		startPosition = transform.position;
		startRotation = transform.rotation;
	}
	
	/// <summary>
	/// ObjectRecyclerManagement.Init must run first: it destroys the elements of the previous run.
	/// </summary>
	public void Init()
	{
		elements.Clear();
		nElements = 0;
		lastDoor = null;
		for( int n=0; n<nElementsAhead; n++ ) AppendElement();
	}
	
	/// <summary>
	/// Called when the camera leaves element; returns the element it enters.
	/// </summary>
	public TunnelElement ElementPassed( TunnelElement element )
	{
		while( elements[0] != element )
		{
			Recycle( elements[0] );
			elements.RemoveAt( 0 );
		}
		AppendElement();
		return elements[1];
	}
	
	public Vector3[] GetNextTunnelElementsSpine( TunnelElement element, int n )
	{
		List<Vector3> points = new List<Vector3>();
		int index = elements.IndexOf( element );
		for( int i = index+1; i <= index+n && i < elements.Count; i++ ) points.AddRange( elements[i].spine );
		return points.ToArray();
	}
	
	void Recycle( TunnelElement element )
	{
		List<Transform> children = new List<Transform>();
		foreach( Transform child in element.transform ) children.Add( child );
		foreach( Transform child in children )
		{
			child.parent = null;
			child.gameObject.SetActiveRecursively( false );
		}
		element.gameObject.SetActiveRecursively( false );
	}
	
	void AppendElement()
	{
		TunnelElement element = ObjectRecyclerManagement.manager.elementRecycler.NextFree.GetComponent<TunnelElement>();
		if( elements.Count == 0 ){
			element.transform.position = startPosition;
			element.transform.rotation = startRotation;
		}else{
			element.transform.position = elements[elements.Count-1].end;
			element.transform.rotation = elements[elements.Count-1].transform.rotation;
		}
		elements.Add( element );
		nElements++;
		
		GameObject door = DoorsPattern.manager.NextFreeDoor( lastDoor );
		if( door != null ){
			Place( door, element, new Vector3( element.length / 2, 0, 0 ) );
			DoorsPattern.manager.PositionDoor( door );
			lastDoor = door;
		}
		else if( nElements % fourColorsDoorEvery == 0 ){
			GameObject door4Colors = DoorsPattern.manager.Next4ColorsDoor;
			Place( door4Colors, element, new Vector3( element.length / 2, 0, 0 ) );
			// A quarter turn at random, so the ball meets one colour or another.
			door4Colors.transform.RotateAround( door4Colors.transform.position, door4Colors.transform.right, Random.Range( 0, 4 ) * 90 );
		}
		else if( nElements % bonusColorEvery == 0 ){
			Place( ObjectRecyclerManagement.manager.bonusColorRecyclers[(int)ColorsCombining.manager.colorBonusNotYetTaken].NextFree, element, pickupPosition );
		}
		else if( nElements % extraTimeEvery == 0 ){
			Place( ObjectRecyclerManagement.manager.extraTimeRecycler.NextFree, element, pickupPosition );
		}
		else if( nElements % speedBonusEvery == 0 ){
			ObjectRecycler speedBonus = Random.value < .5f ? ObjectRecyclerManagement.manager.accelerationRecycler : ObjectRecyclerManagement.manager.decelerationRecycler;
			Place( speedBonus.NextFree, element, pickupPosition );
		}
		else if( nElements % coinEvery == 0 ){
			// Two coins close enough for a combo.
			Place( ObjectRecyclerManagement.manager.coinRecycler.NextFree, element, pickupPosition - new Vector3( element.length / 4, 0, 0 ) );
			Place( ObjectRecyclerManagement.manager.coinRecycler.NextFree, element, pickupPosition + new Vector3( element.length / 4, 0, 0 ) );
		}
	}
	
	void Place( GameObject go, TunnelElement element, Vector3 localPosition )
	{
		go.transform.parent = element.transform;
		go.transform.localPosition = localPosition;
		go.transform.localRotation = Quaternion.identity;
	}
}
