/*
 * Fetches the info XML once when Start runs, or uses the debug asset instead, and passes the text
 * upward through UpdateInfosGarlezo. On an error, or on a reply without the tag, it shows an
 * unavailable message for 2 seconds and lets the menu button appear. It then destroys itself, and
 * it survives scene loads until that point.
 */
using UnityEngine;
using System.Collections;

public class RetrieveInfosGarlezoRequest : MonoBehaviour
{
	[HideInInspector]
	public string url;
	public bool debugMode;
	public TextAsset xmlDebug;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	IEnumerator RetrieveInfosFromGarlezo()
	{
		if(debugMode)
		{
			SendMessageUpwards("UpdateInfosGarlezo", xmlDebug.text, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			WWW wwwMain = new WWW(url);
			yield return wwwMain;
			// Same acceptance rule as the config request: no error and a <GARLEZO> tag.
			if (string.IsNullOrEmpty(wwwMain.error) && wwwMain.text.Contains("<GARLEZO>"))
			{
				SendMessageUpwards("UpdateInfosGarlezo", wwwMain.text, SendMessageOptions.DontRequireReceiver);
			}
			else 
			{
				Debug.Log("ERROR Garlezo INFOS: " + wwwMain.error);
				GarlezoManager.manager.TemporaryMessage(LANG.manager.TEXT("SERVICE_NON_AVAILABLE") + " " + LANG.manager.TEXT("TRY_LATER"), 2);
				// This lets the menu button appear even when the request fails.
				GarlezoManager.manager.canDisplayMenuButton = true;
			}
		}
		Destroy(gameObject);
	}
	
	// Use this for initialization
	void Start () {
		StartCoroutine(RetrieveInfosFromGarlezo());		
	}
}
