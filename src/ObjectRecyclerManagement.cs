/*
 * Owns the run's ObjectRecyclers: one per door type, plus tunnel elements, coins, extra times,
 * speed bonuses and one per bonus colour. Init re-initialises every pool, which destroys all
 * earlier instances.
 */
using UnityEngine;

public class ObjectRecyclerManagement : MonoBehaviour
{
	public static ObjectRecyclerManagement manager = null;
	
	/// <summary>
	/// Indexed by (int)DoorsPattern.TYPE - 1: fermee, troisquart, demi, quart, quatreColors.
	/// </summary>
	public ObjectRecycler[] doorRecyclers = null;
	public ObjectRecycler elementRecycler = null;
	public ObjectRecycler coinRecycler = null;
	public ObjectRecycler extraTimeRecycler = null;
	public ObjectRecycler accelerationRecycler = null;
	public ObjectRecycler decelerationRecycler = null;
	/// <summary>
	/// Indexed by (int)ColorsCombining.COLOR.
	/// </summary>
	public ObjectRecycler[] bonusColorRecyclers = null;
	
	void Awake()
	{
		if( !manager ) manager = this;
	}
	
	public void Init()
	{
		foreach( ObjectRecycler recycler in doorRecyclers ) recycler.InitObjectRecycler();
		elementRecycler.InitObjectRecycler();
		coinRecycler.InitObjectRecycler();
		extraTimeRecycler.InitObjectRecycler();
		accelerationRecycler.InitObjectRecycler();
		decelerationRecycler.InitObjectRecycler();
		foreach( ObjectRecycler recycler in bonusColorRecyclers ) recycler.InitObjectRecycler();
	}
	
	public GameObject nextFreeDoor( DoorsPattern.TYPE type )
	{
		// TYPE.none means no door at this place.
		if( type == DoorsPattern.TYPE.none ) return null;
		return doorRecyclers[ (int)type - 1 ].NextFree;
	}
}
