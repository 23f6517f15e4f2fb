/*
 * Gives pixRenderer a copy of its shared material textured with picture, leaving other users of
 * that material unchanged, then removes itself.
 */
using UnityEngine;

public class GamePicture : MonoBehaviour {
	
	public Texture picture;
	public MeshRenderer pixRenderer;
	// Use this for initialization
	void Start () {
        if (pixRenderer && picture)
        {
            Material mtr = new Material(pixRenderer.sharedMaterial);
            mtr.mainTexture = picture;
            pixRenderer.material = mtr;
        }
        Destroy(this);
	}
	

}
