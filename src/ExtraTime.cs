/*
 * Marks a bonus pickup as hit by moving it to the "ignore Collisions" layer and enabling its
 * JewelMovesAfterHit flight. When that flight raises onMoveOver, it detaches and deactivates
 * itself.
 */
using UnityEngine;

public class ExtraTime : MonoBehaviour
{
	public float score = 0;
	public JewelMovesAfterHit extraTimeMovesAfterHit = null;	

	public void ExtraTimeHasBeenHit()
	{
		Debug.Log( "ExtraTimeHasBeenHit" );
		SphereCollider collider = GetComponent<SphereCollider>();
		collider.gameObject.layer = LayerMask.NameToLayer( "ignore Collisions" );
		
		extraTimeMovesAfterHit.enabled = true;
	}

	private void MoveOver()
	{
		extraTimeMovesAfterHit.enabled = false;
		transform.parent = null;
		gameObject.SetActiveRecursively(false);
	}
	
	
	void Awake()
	{
		if( extraTimeMovesAfterHit ){
			extraTimeMovesAfterHit.onMoveOver += new JewelMovesAfterHit.JewelMovesOverEventHandler( MoveOver );
		}
	}
	
	
	/// <summary>
	/// Each reactivation restores the Default layer and stops the flight, so a reused pickup can be
	/// hit again.
	/// </summary>
	void OnEnable()
	{
		extraTimeMovesAfterHit.enabled = false;
		SphereCollider collider = GetComponent<SphereCollider>();
		collider.gameObject.layer = LayerMask.NameToLayer( "Default" );
	}
}
