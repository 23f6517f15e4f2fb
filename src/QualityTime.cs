/*
 * An empty camera pre-render hook, so the component has no effect.
 */
using UnityEngine;

public class QualityTime : MonoBehaviour {
	
	void OnPreRender(){
	}


}
