using UnityEngine;

public class SetViewPortRect : MonoBehaviour {

	// Update is called once per frame
	void Update ()
	{
		camera.pixelRect = Publicity.manager.GameCameraPixelRect();
	}
}
