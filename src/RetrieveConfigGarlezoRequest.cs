using UnityEngine;
using System.Collections;

public class RetrieveConfigGarlezoRequest : MonoBehaviour
{
	[HideInInspector]
	public string url;
	public bool debugMode;
	public TextAsset xmlDebug;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	IEnumerator RetrieveConfigFromGarlezo()
	{
		if(debugMode)
		{
			// Debug mode skips the network and feeds the bundled XML through the same handler.
			SendMessageUpwards("UpdateConfigGarlezo", xmlDebug.text, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			WWW wwwMain = new WWW(url);
			yield return wwwMain;
			// A reply only counts when there is no error and it holds the <GARLEZO> tag.
			if (string.IsNullOrEmpty(wwwMain.error) && wwwMain.text.Contains("<GARLEZO>"))
			{
				SendMessageUpwards("UpdateConfigGarlezo", wwwMain.text, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				Debug.Log("ERROR Garlezo Config: " + wwwMain.text + "    error: " + wwwMain.error);
				GarlezoManager.manager.DebugString += "\nRETRIEVE CONFIG GARLEZO REQUEST ERROR: " + wwwMain.error;
				GarlezoManager.manager.TemporaryMessage(LANG.manager.TEXT("SERVICE_NON_AVAILABLE") + " " + LANG.manager.TEXT("TRY_LATER"), 2);
				// Falls back to the offline texts and lets the menu button appear, so it never stays disabled.
				GarlezoManager.manager.activateGarlezo = false;
				GarlezoManager.manager.canDisplayMenuButton = true;
			}
		}
		// Runs after either branch, so each request object handles one fetch only.
		Destroy(gameObject);
	}
	
	// Use this for initialization
	void Start () {
		StartCoroutine(RetrieveConfigFromGarlezo());		
	}	
}
