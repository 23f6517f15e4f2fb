/*
 * Keeps one instance across scenes that holds a page address, its query parameters and a device
 * id. In debug mode it shows the address and the id on screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class URLObj : MonoBehaviour
{
	public bool debugMode;
	public static URLObj manager = null;
	[HideInInspector]
	public string webPageURL;
	[HideInInspector]
	public string udid;

	Uri uri;
	Dictionary<string, string> dicoURLQueryString = new Dictionary<string, string>();
	
	string GetParameter(string param)
	{
		string value;
		// A missing name returns an empty string, the same as a parameter with an empty value.
		if(!dicoURLQueryString.TryGetValue(param, out value))
			return(string.Empty);
		return(value);
	}
	
	public void SetMyURL(string url)
	{
		webPageURL = url;
		// Only the last address's parameters are held.
		dicoURLQueryString.Clear();
		
		if(!string.IsNullOrEmpty(url))
		{
			// The Uri constructor throws on a relative or malformed address, which leaves the
			// parameter table empty.
			uri = new Uri(url);
			
			if (uri != null && !string.IsNullOrEmpty(uri.Query))
			{
				string[] queryPairs =
					uri.Query.Substring(1).Split('&');
				
				foreach (string queryPair in queryPairs)
				{
					string[] queryPairElements = queryPair.Split('=');
					
					// Pairs without exactly one '=', such as "flag" or "a=b=c", are dropped, and
					// values are stored without URL decoding.
					if (queryPairElements.Length == 2)
					{
						// A repeated name keeps its last value.
						dicoURLQueryString[queryPairElements[0]] = queryPairElements[1];
					}
				}
			}
		}
	}
	
	public void SetUDID(string udid)
	{
		this.udid = udid;
	}
	
	void Start() {
	}
	
	void OnGUI()
	{
		if(debugMode)
		{
			GUI.Label(new Rect(0,0,Screen.width,30), new GUIContent("webPageURL: "+webPageURL));
			GUI.Label(new Rect(0,60,Screen.width,30), new GUIContent("UDID: "+udid));
		}
	}
	
	void Awake()
	{
		if (manager == null) {
			manager = this;
		}
		else {
			Destroy(gameObject);
		}
		DontDestroyOnLoad(gameObject);
	}
}
