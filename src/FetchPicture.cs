using UnityEngine;
using System.Collections;
using System.IO;

/// <summary>
/// One-shot downloader that saves one image to the catalogue cache folder and then destroys itself.
/// </summary>
public class FetchPicture : MonoBehaviour {

	[HideInInspector]
	public string url;
	// Use this for initialization
	void Awake() {
		// The download survives scene loads so it can finish.
		DontDestroyOnLoad(gameObject);
	}
	
	IEnumerator RetrievePicture() {
		WWW wwwMain = new WWW(url);
		
		yield return wwwMain;
		
		if (string.IsNullOrEmpty(wwwMain.error)) {
			byte[] png = wwwMain.texture.EncodeToPNG();
			string[] spl = url.Split(new char[]{'/'});
			string path = CatalogManager.manager.appDocumentsFolder;
			// The cached file name is the last URL segment up to its first dot, if any, plus ".png".
			path = path + "/" + spl[spl.Length-1].Split('.')[0] + ".png";
			FileStream cache = new FileStream (path, FileMode.Create);		
            cache.Write(png, 0, png.Length);
            cache.Close();
        }



        // The object is destroyed whether or not the download succeeded.
        Destroy(gameObject);
	}
	
	void Start () {
		StartCoroutine(RetrievePicture());
	}
}
