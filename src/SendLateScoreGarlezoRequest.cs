using UnityEngine;
using System.Collections;

public class SendLateScoreGarlezoRequest : MonoBehaviour
{
	[HideInInspector]
	public string url;
	[HideInInspector]
	public int nSlot;
	public bool debugMode;
	public TextAsset xmlDebug;
		
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	#if UNITY_IPHONE 
	IEnumerator SendLateScore()
	{
		if(debugMode)
		{
		}
		else
		{
			WWW wwwMain = new WWW(url);
			yield return wwwMain;
			if (string.IsNullOrEmpty(wwwMain.error) && wwwMain.text.Contains("<GARLEZO>"))
			{
				GarlezoManager.manager.DebugString += GarlezoManager.manager.LateScoreKeyName + nSlot.ToString() + "    SENT    :"+url+"\n";
				PlayerPrefs.DeleteKey(GarlezoManager.manager.LateScoreKeyName + nSlot);
			}
			else
			{
				GarlezoManager.manager.DebugString += "\nSendLateScoreGarlezoRequest ERROR: " + wwwMain.error;
			}
		}
		Destroy(gameObject, 2);
	}
	#endif
	// Use this for initialization
	void Start () {
		#if UNITY_IPHONE 
		StartCoroutine(SendLateScore());
		#endif
		
	}
}
