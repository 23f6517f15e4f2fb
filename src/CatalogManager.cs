/*
 * Keeps one persistent catalog of other games. It requests a catalog XML and flattens each entry's
 * fields into four pipe-separated PlayerPrefs strings. It then downloads missing pictures as local
 * PNG files and rebuilds the in-memory list from those strings. BuildCatalog can also run from
 * stored values alone. OpenCatalogPopup shows the list only once it is non-empty and
 * catalogRequestOver is set. Pictures are matched to files by a name derived from each picture
 * URL, so fetching and loading must use the same rule.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;

public class CatalogManager : MonoBehaviour {
	/// <summary>
	/// Singleton set by the first Awake; any later copy destroys its own object.
	/// </summary>
	public static CatalogManager manager;
	public GameObject goRetrieveCatalog;
	public GameObject goFetchPicture;
	public GameObject catalogPopup;
	
	public string urlCatalog;
	public string formatStringParametersCatalog;
	
	public bool debugMode;
		
	/// <summary>
	/// Set only by BuildCatalog after it builds a complete, consistent list; Start clears it.
	/// </summary>
	[HideInInspector]
	public bool catalogRequestOver;
	
	public List<CatalogItem> catalog=new List<CatalogItem>();
	
	public string appDocumentsFolder{
		get{
			string path=Application.persistentDataPath;
			
			UnityEngine.Debug.Log("Application.persistentDataPath: "+path);
			return path;
		}
	}
	
	public bool canDisplayCatalog{
		get{
			UnityEngine.Debug.Log("catalogRequestOver: "+catalogRequestOver+"   catalog: "+!(catalog==null));
			
			return catalogRequestOver && catalog!=null && catalog.Count>0;
		}
	}
	
	/// <summary>
	/// Seven placeholders: platform, game and version twice, then language.
	/// </summary>
	public string stringParametersCatalog {
		get{
			
			return string.Format(formatStringParametersCatalog,new object[]{
				GarlezoManager.manager.plateformName,
				GarlezoManager.manager.gameName,
				GarlezoManager.manager.gameVersion,
				GarlezoManager.manager.plateformName,
				GarlezoManager.manager.gameName,
				GarlezoManager.manager.gameVersion,
				LANG.manager.lang});
		}
	}
	
	void Awake (){
		if(!manager){
			manager=this;
		} else {
			Destroy(gameObject);
		}
		DontDestroyOnLoad(gameObject);
	}
	
	void Start () {
		catalogRequestOver=false;
		
		// The spawned RetrieveCatalog is parented here and given the full query URL; the request
		// itself is left to that component.
		GameObject go=Instantiate(goRetrieveCatalog) as GameObject;
		RetrieveCatalog c=go.GetComponent(typeof(RetrieveCatalog)) as RetrieveCatalog;
		c.transform.parent=transform;
		
		c.url=urlCatalog+stringParametersCatalog;
		
		
	}
	
	public void OpenCatalogPopup(){
		if(!canDisplayCatalog) return;
		
		// Starts loading any picture not yet in memory. Loads finish asynchronously, so the popup
		// may open before its textures arrive.
		LoadTexturesFromFiles();
		
		
		GameObject go=Instantiate(catalogPopup) as GameObject;
		DontDestroyOnLoad(go);
		go.transform.position=new Vector3(0,0,1000);
		
		CatalogPopup cp=go.GetComponent(typeof(CatalogPopup)) as CatalogPopup;

		if(! GarlezoManager.manager.activateGarlezo){
			cp.urlGarlezo=string.Empty;
		} else{
			cp.urlGarlezo=GarlezoManager.manager.urlGarlezoFromLogo;
		}
		
	}
	
	IEnumerator LoadTextureFromFile(string url,int indexInCatalog){
		
		WWW wwwMain = new WWW(url);
		
		yield return wwwMain;
		if (string.IsNullOrEmpty(wwwMain.error)){
			// A fresh texture sized from the download receives the image. Each read of the download's
			// texture makes a new one, so it is read once and destroyed. A failed load leaves
			// texture null, so a later call tries again.
			Texture2D downloaded=wwwMain.texture;
			catalog[indexInCatalog].texture=new Texture2D(downloaded.width,downloaded.height);
			wwwMain.LoadImageIntoTexture(catalog[indexInCatalog].texture);
			Destroy(downloaded);
			
		}
	}
	
	private void LoadTexturesFromFiles(){
		string saveDir=appDocumentsFolder;
		for(int i=0;i<catalog.Count;i++) {
			
			if(catalog[i].texture!=null) // already loaded
				continue;
			string[] splittedURL=catalog[i].urlPix.Split('/');
			StartCoroutine(LoadTextureFromFile("file://"+saveDir+"/"+splittedURL[splittedURL.Length-1].Split('.')[0]+".png",i));
		}
	}
	
	private void LoadTexturesFromWeb(){
		for(int i=0;i<catalog.Count;i++) {
			if(catalog[i].texture!=null) // already loaded
				continue;
			StartCoroutine(LoadTextureFromFile(catalog[i].urlPix,i));
		}
	}
		
	public void BuildCatalog(){
		Debug.Log("BuildCatalog ");			
		// A catalogue without games is stored as empty strings and lists nothing.
		if(!PlayerPrefs.HasKey("CATALOG_NAMES") || !PlayerPrefs.HasKey("CATALOG_URLSPIX")|| !PlayerPrefs.HasKey("CATALOG_URLSMARKET")
			|| !PlayerPrefs.HasKey("CATALOG_DESCRIPTIONS") || PlayerPrefs.GetString("CATALOG_NAMES").Length==0)
			return;
			
			string[] urlsPix=PlayerPrefs.GetString("CATALOG_URLSPIX").Split('|');
			string[] urlsMarket=PlayerPrefs.GetString("CATALOG_URLSMARKET").Split('|');
			string[] names=PlayerPrefs.GetString("CATALOG_NAMES").Split('|');
			string[] description=PlayerPrefs.GetString("CATALOG_DESCRIPTIONS").Split('|');
		
		// All four arrays must have one value per name. With 3,3,2,3 the method returns and leaves
		// the current list untouched.
		if(urlsPix.Length!=names.Length || urlsMarket.Length!=names.Length || description.Length!=names.Length) {
			Debug.Log("BuildCatalog WRONG COUNT");
			
			Debug.Log(PlayerPrefs.GetString("CATALOG_URLSPIX"));
			Debug.Log(PlayerPrefs.GetString("CATALOG_URLSMARKET"));
			Debug.Log(PlayerPrefs.GetString("CATALOG_NAMES"));
			Debug.Log(PlayerPrefs.GetString("CATALOG_DESCRIPTIONS"));
			return; // wrong number of items
		}
		// The new list replaces the old one, dropping any textures already loaded.
		catalog=new List<CatalogItem>();
		for(int i=0;i<names.Length;i++) {
			CatalogItem ci=new CatalogItem();
			ci.name=names[i];
			ci.urlMarket=urlsMarket[i];
			ci.description=description[i];
			ci.urlPix=urlsPix[i];
			catalog.Add(ci);
		}
		catalogRequestOver=true;
		LoadTexturesFromFiles();
		
	}
	
	
	private void FetchPicturesIfNotPresent(){
		string[] urlsPix=PlayerPrefs.GetString("CATALOG_URLSPIX").Split('|');
		string saveDir=appDocumentsFolder;
		for(int i=0;i<urlsPix.Length;i++) {
			string[] splittedURL=urlsPix[i].Split('/');
			// Uses the same filename rule as LoadTexturesFromFiles, so a fetched picture is later
			// found on disk: the last segment up to its first dot, if any. One FetchPicture object
			// is spawned for each missing file.
			if(!File.Exists(saveDir+"/"+splittedURL[splittedURL.Length-1].Split('.')[0]+".png")) {
				GameObject go=Instantiate(goFetchPicture) as GameObject;
				FetchPicture fp=go.GetComponent(typeof(FetchPicture)) as FetchPicture;
				fp.url=urlsPix[i];
			}
		}
	}
	
	
	private void FeedCatalog(string xml){
		// Input without the <GARLEZO> marker is ignored, and the previously stored PlayerPrefs
		// stay.
		if(!xml.Contains("<GARLEZO>")) return;
		
		TinyXmlParser.XmlDocument xmlDocument=new TinyXmlParser.XmlDocument();
		
		xmlDocument.LoadXml(xml);
		
		
		string namesValue=string.Empty;
		string urlPixValue=string.Empty;
		string urlMarketValue=string.Empty;
		string descValue=string.Empty;
		// Each child of the root node adds one entry to each of the four strings, which keeps them
		// aligned by position.
		foreach (TinyXmlParser.XmlNode node in xmlDocument.FirstChild.ChildNodes) {
			if(namesValue.Length==0) {
				namesValue+=node.Attributes["FriendlyName"];
			} else {
				namesValue+="|"+node.Attributes["FriendlyName"];
			}
			
			if(urlPixValue.Length==0) {
				urlPixValue+=node.Attributes["UrlPicture"];
			} else {
				urlPixValue+="|"+node.Attributes["UrlPicture"];
			}
			
			if(urlMarketValue.Length==0) {
				urlMarketValue+=node.Attributes["UrlMarket"];
			} else {
				urlMarketValue+="|"+node.Attributes["UrlMarket"];
			}
			
			if(descValue.Length==0) {
				descValue+=node.Attributes["Description"];
			} else {
				descValue+="|"+node.Attributes["Description"];
			}
		}
		
		// The values must be stored before the two calls below, because both read these keys back.
		PlayerPrefs.SetString("CATALOG_NAMES",namesValue);
		PlayerPrefs.SetString("CATALOG_URLSPIX",urlPixValue);
		PlayerPrefs.SetString("CATALOG_URLSMARKET",urlMarketValue);		
		PlayerPrefs.SetString("CATALOG_DESCRIPTIONS",descValue);		
		
		FetchPicturesIfNotPresent();
		
		BuildCatalog();
		
		
		
	}	
		
	/// <summary>
	/// texture stays null until a load succeeds.
	/// </summary>
	public class CatalogItem{
		public Texture2D texture;
		public string name;
		public string urlMarket;
		public string description;
		public string urlPix;
	}
	
}
