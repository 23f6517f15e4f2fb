using UnityEngine;
using System.Collections;

public class UpdateScoreGarlezoRequest : MonoBehaviour
{
	[HideInInspector]
	public string url;
	public bool debugMode;
	public TextAsset xmlDebug;
	public ManageLateScores.LateScore lateScore;
		
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	#if UNITY_IPHONE 
	IEnumerator UpdateScore()
	{
		if(debugMode)
		{
			SendMessageUpwards("UpdateScoreGarlezo", xmlDebug.text, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			WWW wwwMain = new WWW(url);
			yield return wwwMain;
			if (string.IsNullOrEmpty(wwwMain.error) && wwwMain.text.Contains("<GARLEZO>"))
			{
				SendMessageUpwards("UpdateScoreGarlezo", wwwMain.text, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				SendMessageUpwards("StoreLateScoreGarlezo", this.lateScore, SendMessageOptions.DontRequireReceiver);
			}
		}
		
		Destroy(gameObject, 2);
	}
	#endif
	
	// Use this for initialization
	void Start () {
		#if UNITY_IPHONE 
		StartCoroutine(UpdateScore());
		#endif
	}
}
