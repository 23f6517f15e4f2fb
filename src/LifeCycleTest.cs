using UnityEngine;

/// <summary>
/// Two on-screen buttons switch the door object and all its children on or off.
/// </summary>
public class LifeCycleTest : MonoBehaviour {
	
	public GameObject door;
	
	void OnGUI() { 
		if (GUI.Button (new Rect(0,0, 200,50), new GUIContent("Activate"))) {
			door.SetActiveRecursively(true);
		}	
		if (GUI.Button (new Rect(0,50, 200,50), new GUIContent("Desactivate"))) {
			door.SetActiveRecursively(false);
		}
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
