/*
 * Asks a server whether a social network feature should be turned on, or reads the same XML from a
 * TextAsset in debug mode. When the root's first child element holds 1, the second element's text
 * is sent upward as "ActivateSocialNet". The object then destroys itself.
 */
using UnityEngine;
using System.Collections;

public class ActivateSocialNetRequest : MonoBehaviour {

	[HideInInspector]
	public string url;
	public bool debugMode;
	public TextAsset xmlDebug;

	void Awake()
	{
		// Kept across scene loads so the request can finish even if the level changes first.
		DontDestroyOnLoad(gameObject);
	}
	
	IEnumerator ConnectToSocialNet() 
	{
		//debug
		if(debugMode)
		{
			TinyXmlParser.XmlDocument xmlDoc = new TinyXmlParser.XmlDocument();
			xmlDoc.LoadXml(xmlDebug.text);
			int activate;
			// Text that does not parse counts as 0, so no message is sent.
			if(!int.TryParse(xmlDoc.FirstChild.ChildNodes[0].Text, out activate))
			{
				activate = 0;
			}
			if(activate == 1)
			{
				SendMessageUpwards("ActivateSocialNet", xmlDoc.FirstChild.ChildNodes[1].Text, SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			WWW wwwMain = new WWW(url);
			yield return wwwMain;
			// The answer reads as the debug file does: the activation flag, then the settings.
			if(string.IsNullOrEmpty(wwwMain.error) && wwwMain.text.Contains("<GARLEZO>"))
			{
				TinyXmlParser.XmlDocument xmlDoc = new TinyXmlParser.XmlDocument();
				xmlDoc.LoadXml(wwwMain.text);
				int activate;
				if(int.TryParse(xmlDoc.FirstChild.ChildNodes[0].Text, out activate) && activate == 1)
				{
					SendMessageUpwards("ActivateSocialNet", xmlDoc.FirstChild.ChildNodes[1].Text, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		Destroy(gameObject);
	}
	
	// Use this for initialization
	void Start ()
	{
		StartCoroutine(ConnectToSocialNet());
	}
}
