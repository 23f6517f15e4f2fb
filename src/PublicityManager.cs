/*
 * Cycles advertising content. Every 30 seconds it picks the next index into ads, balls and
 * tunnels. For each of the three, it instantiates the main asset of an AssetBundle already cached
 * under that GameObject's name, or downloads the bundle from the ad server and instantiates it
 * when it arrives. The cycle starts only when cyclePublicity is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PublicityManager : MonoBehaviour
{
	public static PublicityManager manager;
	
	public bool cyclePublicity;
	
	public GameObject[] ads;
	public GameObject[] balls;
	public GameObject[] tunnels;
	
	int nCompt;
	Dictionary<string, AssetBundle> dicoBundles = new Dictionary<string, AssetBundle>();

	AssetBundle bundle;
	int indexPub; 

	void Awake()
	{
		// The first instance to wake becomes the shared manager; later ones leave it unchanged.
		if(manager == null)
			manager = this;
	}
	
	public Rect GameCameraPixelRect()
	{
		return new Rect(0, 0, Screen.width, Screen.height);
	}
	
	IEnumerator LoadPrefabFromFile(string bundleName, string url) 
	{ 
		WWW wwwMain = new WWW(url); 
		yield return wwwMain; 
		// A body containing "404" counts as a failed download even without a transport error.
		if(string.IsNullOrEmpty(wwwMain.error) && !wwwMain.text.Contains("404"))
		{
			if(wwwMain.assetBundle)
			{
				dicoBundles.Add(bundleName, wwwMain.assetBundle);
				Instantiate(wwwMain.assetBundle.mainAsset);
				Debug.Log("LoadTextureFromFile OK");
			}
		}
		else
		{
			Debug.Log("LoadTextureFromFile ERROR: " + wwwMain.error);
		}
	}
	
	void LoadNewPubElmts()
	{
		// The same idx serves balls and tunnels; with indexPub 5 and three ads, entry 2 of each
		// array is used.
		int idx = indexPub%ads.Length;
		if(dicoBundles.ContainsKey(ads[idx].name))
		{
			GameObject.Instantiate(dicoBundles[ads[idx].name].mainAsset);
		}
		else
		{
			StartCoroutine(LoadPrefabFromFile(ads[idx].name, "http://www.adserver.example/pub/" + ads[idx].name + ".txt"));
		}
		
		if(dicoBundles.ContainsKey(balls[idx].name))
		{
			GameObject.Instantiate(dicoBundles[balls[idx].name].mainAsset);
		}
		else
		{
			StartCoroutine(LoadPrefabFromFile(balls[idx].name, "http://www.adserver.example/pub/" + balls[idx].name + ".txt"));
		}
		
		if(dicoBundles.ContainsKey(tunnels[idx].name))
		{
			GameObject.Instantiate(dicoBundles[tunnels[idx].name].mainAsset);
		}
		else
		{
			StartCoroutine(LoadPrefabFromFile(tunnels[idx].name, "http://www.adserver.example/pub/" + tunnels[idx].name + ".txt"));
		}
		indexPub ++;
		Invoke("LoadNewPubElmts", 30.0f);
	}
	
	
	// Use this for initialization
	void Start ()
	{
		if(cyclePublicity)
			LoadNewPubElmts();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
