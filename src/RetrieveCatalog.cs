/*
 * Obtains catalog XML and passes it upward as "FeedCatalog": from xmlDebug when
 * CatalogManager.manager.debugMode is set, otherwise from url, accepting a download only without
 * error and containing "<GARLEZO>". On failure it sends "BuildCatalog" with no argument. The
 * object survives scene loads until done, then destroys itself.
 */
using UnityEngine;
using System.Collections;

public class RetrieveCatalog : MonoBehaviour {

    public TextAsset xmlDebug;
    [HideInInspector]
	public string url;
	// Use this for initialization
	void Awake() {
		DontDestroyOnLoad(gameObject);
	}
	
	IEnumerator FetchCatalog() {
        if (CatalogManager.manager.debugMode)
        {
            SendMessageUpwards("FeedCatalog", xmlDebug.text, SendMessageOptions.DontRequireReceiver);
        }
        else 
        {
            WWW wwwMain = new WWW(url);

            yield return wwwMain;

            if (string.IsNullOrEmpty(wwwMain.error) && wwwMain.text.Contains("<GARLEZO>"))
            {
                SendMessageUpwards("FeedCatalog", wwwMain.text, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                SendMessageUpwards("BuildCatalog", SendMessageOptions.DontRequireReceiver);
            }
        }
            Destroy(gameObject);
	}
	
	void Start () {
		StartCoroutine(FetchCatalog());
	}
}
