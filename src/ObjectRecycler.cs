/*
 * Keeps a pool of one prefab's instances, where inactive means free. InitObjectRecycler replaces
 * any earlier pool with pre-created inactive copies. NextFree activates the first free one, or
 * adds a new instance when none is free. FreeObject deactivates an instance, and every instance
 * gets a running-number name suffix.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ObjectRecycler : MonoBehaviour
{
	public delegate void ObjectRecyclerChangedEventHandler(int available, int total);
	public event ObjectRecyclerChangedEventHandler onObjectRecyclerChanged; 
	
	private List<GameObject> objectList = null;
	
	public string prefabName;
	public GameObject prefabToRecycle = null;
	public int ntotalObjectsAtStart;
	private int counter = 0;

	public void InitObjectRecycler()
	{
		counter = 0;
		// Re-initialising destroys every earlier instance, including those still active.
		if( objectList != null )
		{
			foreach( GameObject go in objectList ) Destroy( go );
		}
		
		objectList = new List<GameObject>(ntotalObjectsAtStart);
	
		for( int n=0; n < ntotalObjectsAtStart; n++ ){
			GameObject go = Instantiate( prefabToRecycle ) as GameObject;
			go.gameObject.SetActiveRecursively(false);
			go.name = prefabToRecycle.name + "_" + counter;
			counter++;
			objectList.Add( go );
		}
	}
	
	private void InfoChangedEvent()
	{
		if( onObjectRecyclerChanged != null ){
			var availableObjects =  from item in objectList
										where item.active == false
											select item;
			onObjectRecyclerChanged( availableObjects.Count(), objectList.Count );
		}
	}
	
	public GameObject NextFree
	{
		get{
			var freeObjects =  from item in objectList
									where item.active == false
										select item;
			GameObject go = freeObjects.FirstOrDefault<GameObject>();
			// The pool grows by one whenever every instance is active, with no upper limit.
			if( go == null ){
				go = Instantiate( prefabToRecycle ) as GameObject;
				go.name = prefabToRecycle.name + "_" + counter;
				counter++;
				objectList.Add( go );
			}
			go.SetActiveRecursively( true );
			return go;
		}
	}
	
	public void FreeAllObjects()
	{
		foreach( GameObject go in objectList )
		{
			// Destroyed entries compare as null and are skipped.
			if( go ) FreeObject( go );
		}
	}
	
	public void FreeObject( GameObject objectToFree )
	{
		objectToFree.gameObject.SetActiveRecursively( false );
	}
}
