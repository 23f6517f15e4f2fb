/*
 * Shows a full-screen interstitial ad between levels. It requests ad XML from AdManager's URL for
 * placeID (or reads debugXML), stores the root's child elements in dicoAd, then downloads the
 * image named by PixURL and draws it centred until a timer loads the next scene. The step field
 * moves loadXML → loadPIX → ok and decides what OnGUI draws. A request error, a missing "<Ad>", an
 * Error entry or a bad image each load the next level at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;

public class Intersticiel : MonoBehaviour {

	public enum STEP {loadXML, loadPIX, ok};
	private STEP step;
	public GameObject turningArrowPrefab;
	private GameObject turningArrow;

	public AdManager.PLACEID placeID;
	public int defaultDisplayTime;
	public float defaultMaxScale;
	private Dictionary<string, string> dicoAd = new Dictionary<string, string>();
	
	public bool debugMode;
	public TextAsset debugXML;
	
	Texture2D pixAD;
	Rect pixRect;
	public GUIStyle guistyleButton;

	[HideInInspector]
	private string debugString = string.Empty;
	/// <summary>
	/// Writes are dropped unless displayDebugInfo is on, so the += appends below build no text when
	/// the overlay is off.
	/// </summary>
	public string DebugString { get { return debugString; } set { if(displayDebugInfo) debugString = value; } }
	public GUIStyle guistyleDebugInfo;
	public bool displayDebugInfo;
	Vector2 scrollDebug;
	
	void InitDicoAdWithXML(string xmlText)
	{
		TinyXmlParser.XmlDocument xmlDoc = new TinyXmlParser.XmlDocument();
		xmlDoc.LoadXml(xmlText);
		if(xmlDoc != null)
		{
			TinyXmlParser.XmlNode xmlNode = xmlDoc.FirstChild;
			foreach(TinyXmlParser.XmlNode node in xmlNode.ChildNodes)
			{
				// Each child becomes a name-to-text pair; Add throws on a repeated element name,
				// and the dictionary is never cleared.
				dicoAd.Add(node.Name, node.Text);
			}	
		}		
	}

	void ConvertGifToTexture(byte[] bytes)
	{
		int width = bytes[6] + (bytes[7] << 8);
		int height = bytes[8] + (bytes[9] << 8);
		int bytes10 = bytes[10];
		bool globalColorTable = (bytes10 & Convert.ToByte("101", 2)) != 0;
		int colorDepth = (int)Mathf.Pow(2, bytes10 >> 4 & 7);
		bool colorTableSorted = (bytes10 & 1) != 0;
		int colorTableSize = 2 ^ bytes10 & 7;
		for(int i = 0; i < 8 ; ++ i)
			Debug.Log("i: " + i + "  " + ((bytes10 & (2 ^ i)) == 0 ? "0":"1")) ;			
		Debug.Log("image WIDTH: " + width);
		Debug.Log("image HEIGHT: " + height);
		Debug.Log("globalColorTable: " + globalColorTable);
		Debug.Log("colorDepth: " + colorDepth);
		Debug.Log("colorTableSorted: " + colorTableSorted);
		Debug.Log("colorTableSize: " + colorTableSize);
	}

	void LoadNextLevel()
	{
		// Advances to the scene with the next build index.
		Application.LoadLevel(Application.loadedLevel+1);
	}
	
	Rect ComputeRect(int pixWidth, int pixHeight, float maxScale)
	{
		// Fits the image inside the screen without exceeding maxScale; e.g. an 800x600 screen, a
		// 400x400 image and maxScale 1.5 give min(1.5, min(2, 1.5)) = 1.5, so a 600x600 rect at
		// (100, 0).
		float ratio = Mathf.Min(maxScale, Mathf.Min(Screen.width/(float)pixWidth, Screen.height/(float)pixHeight));
		Rect rect = new Rect((Screen.width - ratio * pixWidth)/2.0f, (Screen.height - ratio * pixHeight) / 2.0f, pixWidth * ratio, pixHeight * ratio);
		return rect;
	}
	
	IEnumerator RetrievePix() 
	{
		string url = dicoAd["PixURL"];
		DebugString += "\nIntersticiel Pix URL: " + url;
		Debug.Log("intersticiel Pix url: " + url);
		WWW wwwMain = new WWW(url);
		yield return wwwMain;
		Debug.Log("image width: " + wwwMain.texture.width);
		// Images of 8 pixels or less in either dimension are treated as a failed download.
		if(string.IsNullOrEmpty(wwwMain.error) && wwwMain.texture != null && wwwMain.texture.width > 8 && wwwMain.texture.height > 8)
		{
			DebugString += "\nIntersticiel Pix NO ERROR: width = " + wwwMain.texture.width + " height = " + wwwMain.texture.height;
			pixAD = new Texture2D(wwwMain.texture.width, wwwMain.texture.height);
			wwwMain.LoadImageIntoTexture(pixAD);
			step = STEP.ok;
			
			float maxScale = defaultMaxScale;
			// A missing key keeps the default; when TryParse fails it writes 0 to maxScale, so the
			// default has to be restored. The invariant culture makes "1.5" parse the same
			// whatever the device's locale.
			if(dicoAd.ContainsKey("MaxScale") && !float.TryParse(dicoAd["MaxScale"], NumberStyles.Float, CultureInfo.InvariantCulture, out maxScale))
			{
				maxScale = defaultMaxScale;
			}			
			pixRect = ComputeRect(pixAD.width, pixAD.height, maxScale);
			
			float dispTime = defaultDisplayTime;
			if(dicoAd.ContainsKey("DispTime") && !float.TryParse(dicoAd["DispTime"], NumberStyles.Float, CultureInfo.InvariantCulture, out dispTime))
			{
				dispTime = defaultDisplayTime;
			}
			// The image stays up for dispTime seconds, then the scene changes even if the player
			// clicked through to ClickURL.
			Invoke("LoadNextLevel", dispTime);
		}
		else
		{
			DebugString += "\nIntersticiel Pix ERROR: " + wwwMain.error;
			Debug.Log("Intersticiel Pix ERROR: " + wwwMain.error);
			LoadNextLevel();
		}
	}
	
	IEnumerator RetrieveAdInfos() 
	{
		if(debugMode)
		{
			Debug.Log("Intersticiel Ad debug XML File: " + debugXML.text);
			InitDicoAdWithXML(debugXML.text);
			step = STEP.loadPIX;
			StartCoroutine(RetrievePix());
		}
		else
		{
			string url = AdManager.manager.URL(placeID, Screen.width, Screen.height);
			DebugString += "\nIntersticiel Ad request url: " + url;
			Debug.Log("Intersticiel Ad request url: " + url);
			WWW wwwMain = new WWW(url);
			yield return wwwMain;
			
			if(string.IsNullOrEmpty(wwwMain.error) && wwwMain.text.Contains("<Ad>"))
			{
				DebugString += "\nIntersticiel Ad request NO ERROR: " + wwwMain.text;
				Debug.Log("Intersticiel Ad request NO ERROR: " + wwwMain.text);
				InitDicoAdWithXML(wwwMain.text);
				// The server can answer with an Error element instead of an ad; any non-empty
				// value skips the interstitial.
				if(dicoAd.ContainsKey("Error") && !string.IsNullOrEmpty(dicoAd["Error"]))
				{
					LoadNextLevel();		
				}
				else
				{
					step = STEP.loadPIX;
					StartCoroutine(RetrievePix());
				}
			}
			else
			{
				DebugString += "\nIntersticiel Ad request ERROR: " + wwwMain.error;
				Debug.Log("Intersticiel Ad request ERROR: " + wwwMain.error);
				LoadNextLevel();
			}
		}
	}
	
	void Start()
	{
		step = STEP.loadXML;
		turningArrow = (Instantiate(turningArrowPrefab) as GameObject);		
		StartCoroutine(RetrieveAdInfos());
	}
	
	void OnGUI()
	{
		switch(step)
		{
		case STEP.loadPIX :
			break;
		case STEP.loadXML :
			break;
		case STEP.ok :
			GUI.DrawTexture(pixRect, pixAD);
			// An invisible button covers the whole screen, so a click anywhere opens ClickURL, or
			// advances at once when the ad has none.
			if(GUI.Button(new Rect(0, 0, Screen.width, Screen.height), new GUIContent(string.Empty), guistyleButton))
			{
				if(dicoAd.ContainsKey("ClickURL"))
				{
					Application.OpenURL(dicoAd["ClickURL"]);
				}
				else
				{
					LoadNextLevel();
				}
			}
			break;
		}
		if(displayDebugInfo)
		{
			GUILayout.BeginArea(new Rect(0.0f, 0.0f, Screen.width, Screen.height));
			scrollDebug = GUILayout.BeginScrollView(scrollDebug);
			GUILayout.Box(DebugString, guistyleDebugInfo);
			GUILayout.EndScrollView();
			GUILayout.EndArea();
		}
	}
}
