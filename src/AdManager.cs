using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;

/// <summary>
/// Central object: builds ad request URLs, reacts to ad events, queues refreshes, caches images and
/// moves from the splash level to the next level.
/// </summary>
public class AdManager : MonoBehaviour
{
	public static AdManager manager;

	public enum SUPPORTCATEGORY
	{
		App,
	}

	// constantes pour le lien de récupération des pubs
	public string baseURL;
	public string formatStringParametersAdRequest;
	
	// Identifiant de l'App pour le filtre de diffusion
	public string key;

	public string applicationID;
	// Emplacement physique des publicités sur l\'écran
	// =================================================================================
	public enum PLACEID
	{
		SplashScreen,
		GameOver,
		Menu,
		InGame
	}
	// Version de l\'application
	public string version;
	// Categorie de support
	public SUPPORTCATEGORY supportCategory;
	// Format des publicités renvoyées
	public string adFormat;
	// Affichage
	public bool displayDebugInfo;
	public GUIStyle guistyleDebugInfo;
	private Vector2 scrollDebug;

	// nombre de jours avant que les images dans la cache soient considérés comme obsolètes et supprimés
	public int nDaysPixFileIsObsolete;
	// temps, en sec, avant une nouvelle tentative de requête de la bannière publicitaire si le service web avait été off-line
	public float timeNextAttemptWhenError;

	// temps, en sec, après laquelle nous décidons de ne plus attendre la publicité pour poursuivre le défilement du jeu
	public float limitTimeForIntersticielXMLRetrieval;
	
	[HideInInspector()]
	private string debugString = string.Empty;
	public string DebugString
	{
		get { return debugString;	} 
		// Writes are dropped while displayDebugInfo is false, so DEBUG text is not kept then.
		set { if (displayDebugInfo) debugString = value; }
	}
	
	public string URL(PLACEID placeID, int preferredAdWidth, int preferredAdHeight)
	{
		return baseURL + stringParametersAdRequest(placeID, preferredAdWidth, preferredAdHeight);
	}
	
	string stringParametersAdRequest(PLACEID placeID, int preferredAdWidth, int preferredAdHeight)
	{
		string ID_PLACE = placeID.ToString();

		string DevUID = iPhoneSettings.uniqueIdentifier;

		// Argument order fixes the placeholder numbers in formatStringParametersAdRequest: {0}
		// applicationID, {1} place, {2} version, {3} category, {4} empty, {5} device id, {6}/{7}
		// screen size, {8}/{9} ad size, {10}/{11} empty position, {12} language, {13} key, {14}
		// adFormat. A size of -1 is replaced by the screen size.
		return string.Format(
    		formatStringParametersAdRequest,
    		// native param
    		applicationID,
    		ID_PLACE,
    		version,
    		supportCategory,
    		string.Empty, // OpenDevUID,
    		DevUID,
    		Screen.width,
    		Screen.height,
    		preferredAdWidth == -1 ? Screen.width : preferredAdWidth,
    		preferredAdHeight == -1 ? Screen.height : preferredAdHeight,
    		string.Empty, // device latitude
    		string.Empty, // device longitude
    		LANG.manager.lang,
    		// personal param
    		key,
    		adFormat);
	}

	void AddADToRefreshERROR(Ad ad)
	{
		// Reached by SendMessage from Ad.AddRefreshERROR. The fetch itself waits for Update.
		adsToRefreshError.Add(ad);
	}
	
	void AddADToRefresh(Ad ad)
	{
		adsToRefresh.Add(ad);
	}
	
	/// <summary>
	/// Called by name through Invoke. It acts only if the splash ad is still waiting for its XML.
	/// </summary>
	void PassIntersticielIfTimeOut()
	{
		// si le chargement des infos du chargement du prochain niveau est trop long, on ne charge plus la pub et on passe au niveau suivant
		if (adIntersticiel.currAdInfo.step == Ad.AdInfo.STEP.loadXML)
		{
			// efface les pix trop vieille
			StartCoroutine(ErasePictureFileIfOldEnough(nDaysPixFileIsObsolete));
			// lance les requêtes pour les pubs du jeu
			LoadAds();
			
			// In debug mode the level does not change, so the NEXT button must be used.
			if (!displayDebugInfo)
			{
				// passe directement au niveau suivant
				// à la suppression de l'Ad pour éviter qu'elle soit affichée une fois qu'on au niveau suivant
				Destroy(adIntersticiel.gameObject);
				// passe au niveau suivant
				LoadNextLevel();
			}
		}
	}
	
	// ---------------------- DOIT PASSER A CAUSE DU FAIT QUE LE LEVEL LOADED EST FAIT PAR LA CLASS AdManager et plus par la classe Ad->AdIntersticiel ----------------------
	public void AdFailedToLoadAD(Ad ad, float timeNext, string param)
	{
		// A failed splash ad skips to the next level at once. Every other ad is retried later.
		switch (ad.placeID)
		{
			// pour l'intersticiel du Splashscreen
			case PLACEID.SplashScreen:

				// arrête le timer d'attente de l'intersticiel
				CancelInvoke("PassIntersticielIfTimeOut");

				// efface les pix trop vieille
				StartCoroutine(ErasePictureFileIfOldEnough(nDaysPixFileIsObsolete));
				// lance les requêtes pour les pubs du jeu
				LoadAds();

				if (!displayDebugInfo)
				{
					// à la suppression de l'Ad pour éviter qu'elle soit affichée une fois qu'on au niveau suivant
					Destroy(adIntersticiel.gameObject);
					// puis on passe au niveau suivant
					LoadNextLevel();
				}
				break;
				
			default:
				
				// rappelle au bout du temps timeNext, la même requête pour l'Ad
				ad.Invoke("AddRefreshERROR", ((timeNext == -1) ? timeNextAttemptWhenError : timeNext));
				break;
		}
	}

	public void AdSucceededToLoadAD(Ad ad, float timeNext, string param)
	{
		switch (ad.placeID)
		{
			// pour l'intersticiel du Splashscreen
			case PLACEID.SplashScreen:

				// arrête le timer d'attente de l'intersticiel
				CancelInvoke("PassIntersticielIfTimeOut");

				// efface les pix trop vieille
				StartCoroutine(ErasePictureFileIfOldEnough(nDaysPixFileIsObsolete));
				// lance les requêtes pour les pubs du jeu
				LoadAds();

				if (!displayDebugInfo)
					// renvoi l'invocation de passage au niveau suivant à la durée d'affichage de l'intersticiel
					Invoke("LoadNextLevel", ad.nextAdInfo.adDisplayTime);
				break;
				
			default:

				// rappelle au bout du temps timeNext, la même requête pour l'Ad
				Debug.Log("NEXT TIME AD REFRESH: " + timeNext);
				ad.Invoke("AddRefresh", ((timeNext == -1) ? timeNextAttemptWhenError : timeNext));
				break;
		}
	}
	// ------------------------------------------------------------------------------------------------------------------------------------------------------------------
	
	public Ad adIntersticiel;	// pub intersticielle du Splashscreen
	public Ad[] ads;			// tableau contenant les pubs du jeu
	List<Ad> adsToRefresh = new List<Ad>();
	List<Ad> adsToRefreshError = new List<Ad>();
	
	// affichage du fond blanc en attendant le chargement de l'intersticiel de l'Ad manager flash
	public Texture2D waitTexture;
	public string waitTextureName;
	
	void Awake()
	{
		// The first instance becomes the shared one. Later instances do not replace it.
		if (!manager)	manager = this;
		
		DontDestroyOnLoad(gameObject);
		
		waitTexture = Resources.Load(waitTextureName) as Texture2D;
	}
	
	public void LoadAds()
	{
		// The game ads start fetching together, with no delay.
		foreach (Ad ad in ads)
			ad.SendMessage("FetchNextAD", 0f, SendMessageOptions.DontRequireReceiver);
	}
	
	// retrouve le nom de fichier sans le path et sans extension dans le chemin complet original
	public string fileNameWithoutExtensionFromOriginalFullPath(string origFullPath)
	{
		// Takes the last path segment that contains a dot and cuts it at the first dot, so
		// "a/img.v2.jpg" gives "img". Returns empty when no segment has a dot.
		string[] fileList = origFullPath.Split('/');
		for (int i = fileList.Length - 1 ; i >= 0 ; i--)
		{
			if (fileList[i].IndexOf('.') >= 0)
				return fileList[i].Substring(0, fileList[i].IndexOf('.'));
		}
		
		return string.Empty;
	}

	// retrouve le nom de fichier du fichier cible en cache correspondant à l'origine
	string cacheFileNameFromOriginalFullPath(string origFullPath)
	{
		// pour l'instant on converti le nom de fichier en PNG. Attention aux majuscules
		string filenameWithoutExtension = fileNameWithoutExtensionFromOriginalFullPath(origFullPath);
		if (string.IsNullOrEmpty(filenameWithoutExtension))
			return string.Empty;

		// Every cached image is saved as PNG, whatever the source format, so names differing only
		// by extension share one file.
		return filenameWithoutExtension + ".png";
	}
	
	// retrouve le path complet du fichier cible en cache correspondant à l'origine
	public string cachedFileFullPath(string origFilename)
	{
		string cachedFileName = cacheFileNameFromOriginalFullPath(origFilename);
		if (string.IsNullOrEmpty(cachedFileName))
			return string.Empty;

		return Application.persistentDataPath + "/" + cachedFileName;
	}
	
	// vérifie que le fichier cible en cache correspondant à l'origine existe
	public bool fileExistsInCache(string origFilename)
	{
		string cachedFilepath = cachedFileFullPath(origFilename);
		// An empty path counts as existing, so no file is ever written without a name.
		if (string.IsNullOrEmpty(cachedFilepath))
			return true;

		return File.Exists(cachedFilepath);
	}
	
	// sauvegarde une image dans la cache du téléphone - cette image sera récupérée au prochain lancement de l'application au lieu de requêter le serveur dessus
	public void SavePictureInCache(string origFilename, Texture2D texture)
	{
		if (!fileExistsInCache(origFilename))
		{
    		byte[] bytes = texture.EncodeToPNG();
    		
    		FileStream fileStream = new FileStream(cachedFileFullPath(origFilename), FileMode.Create);
    		fileStream.Write(bytes, 0, bytes.Length);
    		fileStream.Close();
		}
	}
	
	// stock dans un PlayerPrefs la date du jour pour le fichier correspondant
	public void StorePixSavingDate(string origFilename)
	{
 		// gère la date de péremption de l'image
		System.DateTime currentDateTime = System.DateTime.Now.ToUniversalTime();
		// Four-digit year, then two-digit month and day, in UTC. ErasePictureFileIfOldEnough
		// parses it at those fixed positions.
		string currentDate = string.Format("{0:D04}{1:D02}{2:D02}", currentDateTime.Year, currentDateTime.Month, currentDateTime.Day);
		// The PlayerPrefs key is the bare file name, which links the date to the cached file.
		PlayerPrefs.SetString(fileNameWithoutExtensionFromOriginalFullPath(origFilename), currentDate);
	}
	
	/// <summary>
	/// Deletes cached files whose stored date is more than nDays whole days old. With nDays 7, a
	/// file goes only once 8 days have passed.
	/// </summary>
	IEnumerator ErasePictureFileIfOldEnough(int nDays)
	{
		// récupère la liste des fichiers pix dans la cache
		System.DateTime time = System.DateTime.Now.ToUniversalTime();
		FileInfo[] filesInfos = new DirectoryInfo(Application.persistentDataPath).GetFiles();
		foreach (FileInfo file in filesInfos)
		{
			string nakedName = fileNameWithoutExtensionFromOriginalFullPath(file.FullName);
			// Files with no matching PlayerPrefs key are never deleted.
			if (PlayerPrefs.HasKey(nakedName))
			{
				// cherche la date de dernière requête dans un PlayerPrefs
				string strTimeFile = PlayerPrefs.GetString(nakedName);
				System.DateTime timeFile = (new System.DateTime(
					int.Parse(strTimeFile.Substring(0, 4)), 
					int.Parse(strTimeFile.Substring(4, 2)), 
					int.Parse(strTimeFile.Substring(6, 2))));
					
				// si le date est plus vieille que 'nDays'
				if ((time - timeFile).Days > nDays)
				{
					// efface les 2 fichiers : pix ET key-val
					File.Delete(file.FullName);
					PlayerPrefs.DeleteKey(nakedName);
				}
			}
			
			// laisse tout le temps nécessaire au jeu de charger et de faire sa vie
			yield return null;
		}
	}
	
	/// <summary>
	/// Handlers are attached before the first request, so no result can arrive unheard. Only the
	/// splash ad is fetched here. Game ads wait for its outcome.
	/// </summary>
	void Start ()
	{
		// pour la gestion des pub en cas de success de chargement de pub - intersticiel + menu + level
		adIntersticiel.onAdSucceededToLoadAD += AdSucceededToLoadAD;
		foreach (Ad ad in ads)
			ad.onAdSucceededToLoadAD += AdSucceededToLoadAD;

		// pour la gestion des pub en cas d'échec pour charger une pub - intersticiel + menu + level
		adIntersticiel.onAdFailedToLoadAD += AdFailedToLoadAD;
		foreach (Ad ad in ads)
			ad.onAdFailedToLoadAD += AdFailedToLoadAD;

		// premier appel de requête pour l'intersticielle
		adIntersticiel.SendMessage("FetchNextAD", 0f, SendMessageOptions.DontRequireReceiver);
		Invoke("PassIntersticielIfTimeOut", limitTimeForIntersticielXMLRetrieval);
	}
	
	public void LoadNextLevel()
	{
		// Depends on the build order of the levels.
		Application.LoadLevel(Application.loadedLevel + 1);
	}
	
	void Update ()
	{
		// renvoit un message ad.SendMessage("FetchNextAD", 0f, SendMessageOptions.DontRequireReceiver); pour une nouvelle pub à charger
		if (Application.loadedLevelName.Equals("Menu") || (GameManager.manager != null && (GameManager.manager.isGameOverPopupDisplayed || GameManager.manager.isMenuDisplayed)))
		{
			// At most one ad per list is handled each frame, which spreads the requests over
			// several frames.
			if (adsToRefresh.Count > 0)
			{
				Ad ad = adsToRefresh[0];
				ad.SendMessage("FetchNextAD", 0f, SendMessageOptions.DontRequireReceiver);
				adsToRefresh.Remove(ad);
			}
			
			if (adsToRefreshError.Count > 0)
			{
				Ad ad = adsToRefreshError[0];
				ad.SendMessage("FetchNextAD", 0f, SendMessageOptions.DontRequireReceiver);
				adsToRefreshError.Remove(ad);
			}
		}
	}


	void OnGUI()
	{
		if (Application.loadedLevelName.Equals("Intersticiel"))
		{
			// récupération des pub en cours ...
			// l'utilisation d'un background en attendant (fond noir sur iOS et Mac, image sur Android)
			if (adIntersticiel == null || !adIntersticiel.currAdInfo.isOK)
			{
				// Covers the screen until the splash ad is ready.
				GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), waitTexture, ScaleMode.StretchToFill);
			}
		}
		
		// debug info
		if (displayDebugInfo)
		{
			GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height / 2));
			scrollDebug = GUILayout.BeginScrollView(scrollDebug);
			GUILayout.Box(new GUIContent(DebugString), guistyleDebugInfo);
			GUILayout.EndScrollView();
			GUILayout.EndArea();
			
			float pixHeight = 20f;
			if (adIntersticiel != null)
				GUI.Label(new Rect(0, Screen.height - pixHeight, Screen.width, pixHeight), new GUIContent(adIntersticiel.name + " : " + adIntersticiel.currAdInfo.step + " - " + adIntersticiel.nextAdInfo.step + " - " + ((adIntersticiel.wwwRetrieveInfos != null) ? adIntersticiel.wwwRetrieveInfos.error : "wwwRetrieveInfos null")));
			
			// Each ad's status line sits one row above the previous one, starting just above the
			// splash ad's line.
			for (int i = 0; i < ads.Length; ++i)
				if (ads[i] != null)
					GUI.Label(new Rect(0, Screen.height - pixHeight * (i + 2), Screen.width, pixHeight), new GUIContent(ads[i].name + " : " + ads[i].currAdInfo.step + " - " + ads[i].nextAdInfo.step + " - " + ((ads[i].wwwRetrieveInfos != null) ? ads[i].wwwRetrieveInfos.error : "wwwRetrieveInfos null")));
			
			if (GUI.Button(new Rect((Screen.width - 200) / 2, Screen.height - 50, 200, 50), new GUIContent("NEXT")))
			{
				LoadNextLevel();
			}
		}
	}
}
