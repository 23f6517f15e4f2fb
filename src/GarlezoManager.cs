/// <summary>
/// This manager retrieves the GARLEZO configuration and holds default values.
/// </summary>
using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// Persistent singleton that holds the GARLEZO settings, builds and signs the request URLs, spawns
/// request and popup prefabs, and stores server-provided texts and URLs in PlayerPrefs, which the
/// popups and menu button read back.
/// </summary>
public class GarlezoManager : MonoBehaviour 
{
	/// <summary>
	/// Pairs a language with an XML asset of offline texts; Start picks the entry whose lang
	/// matches the current language.
	/// </summary>
	[Serializable]
	public class DefaultGarlezoTexts
	{
    		// Default offline texts
		public LANG.LANGUAGE lang;
		public TextAsset xml;		
	}	
	
	/// <summary>
	/// Set by the first instance to Awake; later instances destroy themselves, so every caller
	/// reaches the same object.
	/// </summary>
	public static GarlezoManager manager;
	
	// Load the next level just after the start
	public bool loadNextLevelAfterStart;
	
	// Request URL
	public string urlGarlezoAccessRequest;
	/// <summary>
	/// Not read by any of this class's methods; requests use the URLs received from the config
	/// response.
	/// </summary>
	public string urlGarlezoDefaultScoreRequest;	// in case of server does not behave for all platform/game specificity
	public string urlGarlezoDefaultInfoRequest;	// in case of server does not behave for all platform/game specificity
	/// <summary>
	/// Composite format strings: {0}-{2} and {3}-{5} both receive platform, game and version, then
	/// language and unique identifier follow, and the hash is always the last argument.
	/// </summary>
	public string formatStringParametersAccessRequest;
	public string formatStringParametersConfigRequest;
	public string formatStringParametersScoreRequest;
	public string formatStringParametersLateScoreRequest;	// in case of server does not behave for all platform/game specificity
	public string formatStringParametersInfosRequest;
	public string plateformName;
	public string gameName;
	public string gameVersion;
	public string LateScoreKeyName;

    // Requests
    public GameObject activateGarlezoRequest;
    public GameObject retrieveConfigGarlezoRequest;
    public GameObject updateScoreGarlezoRequest;
    public GameObject retrieveInfosGarlezoRequest;
	
	// Manage late scores prefab
	public GameObject lateScoresManager;
	
	// Garlezo Controls Prefabs
    public GameObject garlezoMenuButtonPrefab;
    /// <summary>
    /// Live instance of the menu button prefab; Update recreates it whenever it is null.
    /// </summary>
    private GameObject garlezoMenuButton;
    public GameObject garlezoMenuPopup;
    public GameObject garlezoPlayPopup;
    public GameObject garlezoGameOverPopup;
	
	// Menu button texture
	static Texture2D imageMenuButton;
	/// <summary>
	/// Becomes true only after LoadImageMenuButton downloads a texture; MenuButtonContent then
	/// shows the image instead of text.
	/// </summary>
	private bool imageMenuButtonOK;
	
	// Parameter of stringParametersRequest
	public string hmacMd5Key;
	
	// prefab for the display of a temporary message
	public GameObject temporaryMessage;
	
	/// <summary>
	/// False until ActivateGarlezo runs; while false, every popup and the menu button use the
	/// offline texts and get no GARLEZO button.
	/// </summary>
	public bool activateGarlezo;
	
	// "subscriber" property returned by server
	private bool subscriber;
	/// <summary>
	/// Set once the config response is applied; Update then shows the menu button in the "Menu"
	/// scene.
	/// </summary>
	[HideInInspector]
	public bool canDisplayMenuButton;
	
	// Internal URL for each server-side request
	[HideInInspector]
	private string urlGarlezoConfigRequest = string.Empty;
	/// <summary>
	/// Fallback target for the urlGarlezoFrom... properties when their PlayerPrefs key is missing
	/// or empty.
	/// </summary>
	[HideInInspector]
	public string urlGarlezoLandingPage = string.Empty;
	/// <summary>
	/// Empty until the config response fills it; while empty, ThrowScoreRequest stores scores
	/// locally instead of sending them.
	/// </summary>
	[HideInInspector]
	public string urlGarlezoScoreRequest = string.Empty;
	[HideInInspector]
	public string urlGarlezoInfosRequest = string.Empty;
	
	/// <summary>
	/// Holds the URL between OpenWebGarlezo and the delayed ActuallyOpenWebView call, since Invoke
	/// passes no arguments.
	/// </summary>
	private string urlForActuallyOpenWebView = string.Empty;

	/// <summary>
	/// Start reads element 0 as a fallback, so the array needs at least one entry.
	/// </summary>
	public DefaultGarlezoTexts[] defaultGarlezoTexts;
	
	public bool debugGarlezo;
	[HideInInspector]
	private string debugString = string.Empty;
	
	public GUIStyle styleDebug;
	
	private Vector2 scrollDebug;
	
	/// <summary>
	/// Grows with each info response by one padded line per entry; InfosGarlezoPresent is derived
	/// from it.
	/// </summary>
	[HideInInspector]
	public string strInfosGarlezoFormated = string.Empty;
	/// <summary>
	/// Separate from the InfosGarlezoPresent property, which reads strInfosGarlezoFormated instead
	/// of this field.
	/// </summary>
	internal bool infosGarlezoPresent;
	
	public string urlGarlezoFromMenuPopup
	{
		get
		{
			// A stored empty string counts as missing, so the landing page is returned in both
			// cases.
			if (!PlayerPrefs.HasKey("UrlGarlezoFromMenuPopup") || string.IsNullOrEmpty(PlayerPrefs.GetString("UrlGarlezoFromMenuPopup")))
			{
				return urlGarlezoLandingPage;
			}
			else
			{
				return PlayerPrefs.GetString("UrlGarlezoFromMenuPopup");
			}
		}
	}
	
	public string urlGarlezoFromGameOverPopup
	{
		get
		{
			if (!PlayerPrefs.HasKey("UrlGarlezoFromGameOverPopup") || string.IsNullOrEmpty(PlayerPrefs.GetString("UrlGarlezoFromGameOverPopup")))
			{
				return urlGarlezoLandingPage;
			}
			else
			{
				return PlayerPrefs.GetString("UrlGarlezoFromGameOverPopup");
			}
		}
	}
	
	public string urlGarlezoFromPlayPopup
	{
		get
		{
			if (!PlayerPrefs.HasKey("UrlGarlezoFromPlayPopup") || string.IsNullOrEmpty(PlayerPrefs.GetString("UrlGarlezoFromPlayPopup")))
			{
				return urlGarlezoLandingPage;
			}
			else
			{
				return PlayerPrefs.GetString("UrlGarlezoFromPlayPopup");
			}
		}
	}
	
	public string urlGarlezoFromOptionsChallenge
	{
		get
		{
			if (!PlayerPrefs.HasKey("UrlGarlezoFromOptionsChallenge") || string.IsNullOrEmpty(PlayerPrefs.GetString("UrlGarlezoFromOptionsChallenge")))
			{
				return urlGarlezoLandingPage;
			}
			else
			{
				return PlayerPrefs.GetString("UrlGarlezoFromOptionsChallenge");
			}
		}
	}
	
	public string urlGarlezoFromLogo
	{
		get
		{
			if (!PlayerPrefs.HasKey("UrlGarlezoFromLogo") || string.IsNullOrEmpty(PlayerPrefs.GetString("UrlGarlezoFromLogo")))
			{
				return urlGarlezoLandingPage;
			}
			else
			{
				return PlayerPrefs.GetString("UrlGarlezoFromLogo");
			}
		}
	}
	
	/// <summary>
	/// True only when the stored string parses to exactly 1; a missing key, "yes" or "2" all give
	/// false.
	/// </summary>
	public bool squeezeMenuPopup
	{
		get
		{
		    if (!PlayerPrefs.HasKey("DirectButtonMenuToGarlezo"))
	        {
	            return false;
	        }
			int value;
			if (!int.TryParse(PlayerPrefs.GetString("DirectButtonMenuToGarlezo"), out value))
	        {
	            return false;
	        }
	        return value == 1;
   		}
	}
	
	private string stringParametersAccessRequest
	{
		get
		{
	        string uniqueIdentifier = iPhoneSettings.uniqueIdentifier;
	        // Format arguments: {6} language, {7} unique identifier, {8} hash of that identifier.
	        return string.Format(formatStringParametersAccessRequest, plateformName, gameName, gameVersion, plateformName, gameName, gameVersion, LANG.manager.lang, uniqueIdentifier, getMd5Hash(hmacMd5Key, uniqueIdentifier));
		}
	}
	
	private string stringParametersConfigRequest
	{
		get
		{
	        string uniqueIdentifier = iPhoneSettings.uniqueIdentifier;
	        // Same layout as the access parameters, except {8} is the player count and the hash
	        // moves to {9}.
	        return string.Format(formatStringParametersConfigRequest, plateformName, gameName, gameVersion, plateformName, gameName, gameVersion, LANG.manager.lang, uniqueIdentifier, PlayersManager.manager.nPlayers, getMd5Hash(hmacMd5Key, uniqueIdentifier));
		}
	}
	
	private string stringParametersInfosRequest
	{
		get
		{
	        string uniqueIdentifier = iPhoneSettings.uniqueIdentifier;
	        return string.Format(formatStringParametersInfosRequest, plateformName, gameName, gameVersion, plateformName, gameName, gameVersion, LANG.manager.lang, uniqueIdentifier, getMd5Hash(hmacMd5Key, uniqueIdentifier));
		}
	}
	
	private string stringParametersScoreRequest
	{
		get
		{
	        string uniqueIdentifier = iPhoneSettings.uniqueIdentifier;
	        // The cast truncates, so 95.7 seconds becomes 95, and the same truncated value goes
	        // into both the query and the hash.
	        int intElapsedTime = (int)GameManager.manager.elapsedTime;
	        // The hash covers identifier, mode, difficulty name, score and time joined with
	        // underscores, e.g. "id_mode_DIFF_1200_95", so all five must match the values sent in
	        // the query.
	        return string.Format(formatStringParametersScoreRequest, plateformName, gameName, gameVersion, plateformName, gameName, gameVersion, LANG.manager.lang, uniqueIdentifier, 
					GameManager.manager.mode, ((PlayersManager.GAMEDIFFICULTY)PlayerPrefs.GetInt("DIFFICULTY")).ToString(), PlayersManager.manager.currentPlayerLatestScore, intElapsedTime, 
					getMd5Hash(hmacMd5Key, string.Format("{0}_{1}_{2}_{3}_{4}", uniqueIdentifier, GameManager.manager.mode, 
					((PlayersManager.GAMEDIFFICULTY)PlayerPrefs.GetInt("DIFFICULTY")).ToString(), 
					PlayersManager.manager.currentPlayerLatestScore, intElapsedTime)));
		}
	}
	
	void Awake()
	{
		// Since this manager will be instantiated in the menu and the status will be kept across the whole game,
		// it is automatically created once.
		if (manager)
		{
			// A duplicate created by reloading a scene removes itself, leaving the original
			// singleton intact.
			Destroy(gameObject);
		}
		else
		{
			manager = this;
			// Persistent across scenes
			DontDestroyOnLoad(gameObject);
			
			// Blank 320x60 texture that stays in use until LoadImageMenuButton replaces it;
			// imageMenuButtonOK stays false meanwhile.
			imageMenuButton = new Texture2D(320, 60);
		}
	}
	
	// Used to display the "Garlezo" item in the menu screen
	void Update ()
	{
		// The button instance is not persistent, so leaving the menu destroys it and returning to
		// "Menu" instantiates a new one.
		if (Application.loadedLevelName.Equals("Menu") && canDisplayMenuButton && garlezoMenuButton == null)
		{
			DisplayMenuButton();
		}
	}
    
	private void DisplayMenuButton()
	{
		// Instantiate the prefab
		garlezoMenuButton = Instantiate(garlezoMenuButtonPrefab) as GameObject;
	}

	// ==================================================
	// ================ POPUP IN GAME ===================
	// ==================================================
	
	/// <summary>
	/// Sends the score and opens the game over popup, from which the player can open the Garlezo or return to the Menu.
	/// </summary>
	public GameObject OpenGameOverPopup()
	{
		// The score is sent or stored before the popup is built, whether or not the player then
		// uses the popup.
		ThrowScoreRequest();
		
		GameObject popup = Instantiate(garlezoGameOverPopup) as GameObject;
		GarlezoGameOverPopup garlezo = popup.GetComponent(typeof(GarlezoGameOverPopup)) as GarlezoGameOverPopup;
		garlezo.text = GameOverPopupContent();
		// Fields are set right after Instantiate, before the popup's Start runs; the empty display
		// name there makes the popup destroy its GARLEZO button.
		if (!activateGarlezo)
		{
			garlezo.urlGarlezo = string.Empty;
			garlezo.garlezoDisplayName = string.Empty;
		}
		else
		{
			garlezo.urlGarlezo = urlGarlezoFromGameOverPopup;
			garlezo.garlezoDisplayName = LANG.manager.TEXT("WIN");
		}
		return popup;
	}
	
	/// <summary>
	/// Unlike the other openers, the caller supplies the URL, e.g. urlGarlezoFromMenuPopup.
	/// </summary>
	public void OpenMenuPopup(string url)
	{
		GameObject popup = Instantiate(garlezoMenuPopup) as GameObject;
		GarlezoMenuPopup garlezo = popup.GetComponent(typeof(GarlezoMenuPopup)) as GarlezoMenuPopup;
		garlezo.text = MenuPopupContent();
		if (!activateGarlezo)
		{
			garlezo.urlGarlezo = string.Empty;
			garlezo.garlezoDisplayName = string.Empty;
		}
		else
		{
			garlezo.urlGarlezo = url;
			garlezo.garlezoDisplayName = LANG.manager.TEXT("WIN");
		}
	}
	
	public void OpenPlayPopup()
	{
		// No popup until some stored text has created this key; even an empty stored value lets it
		// open.
		if (!PlayerPrefs.HasKey("UrlGarlezoFromPlayPopup"))
		{
			return;
		}
			
		GameObject popup = Instantiate(garlezoPlayPopup) as GameObject;
		GarlezoPlayPopup garlezo = popup.GetComponent(typeof(GarlezoPlayPopup)) as GarlezoPlayPopup;
		garlezo.text = PlayPopupContent();
		if (!activateGarlezo)
		{
			garlezo.urlGarlezo = string.Empty;
			garlezo.garlezoDisplayName = string.Empty;
		}
		else
		{
			garlezo.urlGarlezo = urlGarlezoFromPlayPopup;
			garlezo.garlezoDisplayName = LANG.manager.TEXT("WIN");
		}
	}
	
	private string PlayPopupContent()
	{
		string text = string.Empty;
		if (!activateGarlezo)
		{
			// The three arguments replace placeholders {0}-{2} in the stored text with line
			// breaks; a placeholder above {2} makes string.Format throw.
			text = string.Format(PlayerPrefs.GetString("TextOfflinePopupPlay"), "\n", "\n", "\n");
		}
		else
		{
			if (subscriber)
			{
				text = PlayerPrefs.GetString("TextOnlineSubscriberPopupPlay");
			}
			else
			{
				text = PlayerPrefs.GetString("TextOnlineNonSubscriberPopupPlay");
			}
		}
		return text;
	}
	
	public string GameOverPopupContent()
	{
		// Starts with a score line such as "Game Over", then the localized label, difficulty and
		// score, then the mode-dependent text is appended.
		string text = "Game Over\n" + LANG.manager.TEXT("YOUR_SCORE") + " " + PlayersManager.manager.currentDifficultyString + ": " + PlayersManager.manager.currentPlayerLatestScore + "\n";
		if (!activateGarlezo)
		{
			text += PlayerPrefs.GetString("TextOfflineGameOver");
		}
		else
		{
			if (subscriber)
			{
				text += PlayerPrefs.GetString("TextOnlineSubscriberGameOver");
			}
			else
			{
				text += PlayerPrefs.GetString("TextOnlineNonSubscriberGameOver");
			}
		}
		return text;
	}
	
	public string MenuPopupContent()
	{
		string text = string.Empty;
		if (!activateGarlezo)
		{
			text = string.Format(PlayerPrefs.GetString("TextOfflinePopupMenu"), "\n", "\n", "\n");
		}
		else
		{
			if (subscriber)
			{
				text = PlayerPrefs.GetString("TextOnlineSubscriberPopupMenu");
			}
			else
			{
				text = PlayerPrefs.GetString("TextOnlineNonSubscriberPopupMenu");
			}
		}
		return text;
	}
	
	/// <summary>
	/// Called by name through Invoke, so renaming it breaks OpenWebGarlezo silently.
	/// </summary>
	private void ActuallyOpenWebView()
	{
		Application.OpenURL(urlForActuallyOpenWebView);
	}
	
	public void TemporaryMessage(string text, float duration)
	{
		GameObject popup = Instantiate(temporaryMessage) as GameObject;
		TemporaryMessage tm = popup.GetComponent(typeof(TemporaryMessage)) as TemporaryMessage;
		tm.text = text;
		tm.duration = duration;
	}
	
	public void OpenWebGarlezo(string url)
	{
		// The two-second message appears first; the URL opens 0.3 seconds later, giving the
		// message a frame to show before the app may lose focus.
		TemporaryMessage(LANG.manager.TEXT("OPENING_GARLEZO") + " " + LANG.manager.TEXT("PLEASE_WAIT"), 2.0f);
		urlForActuallyOpenWebView = url;
		Invoke("ActuallyOpenWebView", 0.3f);
	}
	
	/// <summary>
	/// Create a button containing the picture
	/// </summary>
	public GUIContent MenuButtonContent()
	{
		string text = string.Empty;
		Texture2D menuButton = null;
		if (!activateGarlezo)
		{
			text = PlayerPrefs.GetString("TextOfflineButtonMenu");
		}
		else
		{
			if (subscriber)
			{
				text = PlayerPrefs.GetString("TextOnlineSubscriberButtonMenu");
			}
			else
			{
				text = PlayerPrefs.GetString("TextOnlineNonSubscriberButtonMenu");
			}
		}
		// A downloaded image wins over text: the text is cleared so the button shows only the
		// picture.
		if (imageMenuButtonOK)
		{
			menuButton = imageMenuButton;
			text = string.Empty;
		}
		return new GUIContent(text, menuButton);
	}
	
	/// <summary>
	/// Uses always default offline texts, except if a key already exists in PlayerPrefs
	/// </summary>
	private void SetupDefaultOfflineTexts(string xml)
	{
		// Expects one root element whose children are named after PlayerPrefs keys, each holding
		// the text to store.
		TinyXmlParser.XmlDocument xmlDoc = new TinyXmlParser.XmlDocument();
        xmlDoc.LoadXml(xml);
		TinyXmlParser.XmlNode root = xmlDoc.FirstChild;
		
        // For each node
        foreach (TinyXmlParser.XmlNode node in root.ChildNodes)
        {
			// Existing keys win, so values written earlier by a server response survive restarts
			// and are not reset to defaults.
			if (!PlayerPrefs.HasKey(node.Name))
			{
            	PlayerPrefs.SetString(node.Name, LANG.manager.RemoveSpecialCharacters(node.Text.Trim()));
			}
        }
	}
	
	/// <summary>
	/// Scheduled by name from Start, so the method name must stay in step with the Invoke string.
	/// </summary>
	private void LoadNextLevel()
	{
		Application.LoadLevel(Application.loadedLevel + 1);
	}
	
    void Start()
    {
		// Flags are reset on every start, so a session always begins offline until the access and
		// config requests succeed.
		subscriber = false;
		activateGarlezo = false;
		canDisplayMenuButton = false;
		
		imageMenuButtonOK = false;
		
		ResetInfosGarlezo();
		
		// Needs to be started for the whole game
		Instantiate(lateScoresManager);
		
		// Falls back to the first entry when no entry matches the current language.
		DefaultGarlezoTexts texts = defaultGarlezoTexts[0];
		for (int i = 0; i < defaultGarlezoTexts.Length; i++)
		{
			if (defaultGarlezoTexts[i].lang == LANG.manager.lang)
			{
				texts = defaultGarlezoTexts[i];
				break;
			}
		}
		SetupDefaultOfflineTexts(texts.xml.text);
		
		// Instantiate the prefab
	    GameObject requestObject = Instantiate(activateGarlezoRequest) as GameObject;
		// Parenting to this persistent object keeps the request alive across the scene load
		// scheduled below.
		requestObject.transform.parent = transform;
		
	    ActivateGarlezoRequest request = requestObject.GetComponent(typeof(ActivateGarlezoRequest)) as ActivateGarlezoRequest;
	    request.url = urlGarlezoAccessRequest + stringParametersAccessRequest;

		if (loadNextLevelAfterStart)
		{
			Invoke("LoadNextLevel", 0.1f);
		}
    }
	
	/// <summary>
	/// Hashes input + "_" + key; e.g. input "abc" and key "k" hash the string "abc_k" and return 32
	/// upper-case hex digits.
	/// </summary>
	public string getMd5Hash(string key, string input)
	{
	    MD5.MD5 md5 = new MD5.MD5();
	
		md5.init();
		string keyedinput = input + "_" + key;
	    // Each char is truncated to its low byte, so non-ASCII identifiers hash differently from
	    // their UTF-8 bytes.
	    md5.update(keyedinput.ToCharArray(), (ulong)keyedinput.Length);
	    md5.md5final();
		
	    return md5.toHexString();
	}

	/// <summary>
	/// Marks the service active and launches the config request against the given base URL plus
	/// config parameters.
	/// </summary>
	private void ActivateGarlezo(string urlGarlezo)
	{
		urlGarlezoConfigRequest = urlGarlezo;
		
		activateGarlezo = true;

		// Instantiate the prefab
		GameObject requestObject = Instantiate(retrieveConfigGarlezoRequest) as GameObject;
		requestObject.transform.parent = transform;

    	RetrieveConfigGarlezoRequest request = requestObject.GetComponent(typeof(RetrieveConfigGarlezoRequest)) as RetrieveConfigGarlezoRequest;
    	request.url = urlGarlezoConfigRequest + stringParametersConfigRequest;
		// The DebugString setter drops this text unless debugGarlezo is true.
		DebugString = DebugString + "CONFIG URL: " + request.url + "\n";
	}
	
	private void StoreLateScoreGarlezo(ManageLateScores.LateScore lateScore)
	{
		ManageLateScores.manager.StoreScore(lateScore);
	}
	
	private void ThrowScoreRequest()
	{
		// Built before the branch so the same record is either attached to the request or stored
		// directly.
		ManageLateScores.LateScore lateScore = new ManageLateScores.LateScore(
			PlayersManager.manager.currentPlayerLatestScore, (int)GameManager.manager.elapsedTime, DateTime.UtcNow,
			GameManager.manager.mode, ((PlayersManager.GAMEDIFFICULTY)PlayerPrefs.GetInt("DIFFICULTY")).ToString());
		
		if (!string.IsNullOrEmpty(urlGarlezoScoreRequest))
		{
			// Instantiate the prefab
			GameObject requestObject = Instantiate(updateScoreGarlezoRequest) as GameObject;
			requestObject.transform.parent = transform;
			
		    UpdateScoreGarlezoRequest request = requestObject.GetComponent(typeof(UpdateScoreGarlezoRequest)) as UpdateScoreGarlezoRequest;
		    request.url = urlGarlezoScoreRequest + stringParametersScoreRequest;
			// The request carries the record so it is available if sending fails.
			request.lateScore = lateScore;
		}
		else
		{
			StoreLateScoreGarlezo(lateScore);
		}
	}

	/// <summary>
	/// Unlike SetupDefaultOfflineTexts, this overwrites every key named by a child node.
	/// </summary>
	private void UpdateScoreGarlezo(string xmlScoreText)
	{
		TinyXmlParser.XmlDocument xmlDoc = new TinyXmlParser.XmlDocument();
        xmlDoc.LoadXml(xmlScoreText);
		if (xmlDoc != null && xmlDoc.FirstChild != null)
		{
			TinyXmlParser.XmlNode root = xmlDoc.FirstChild;
	        // For each node
	        foreach (TinyXmlParser.XmlNode node in root.ChildNodes)
	        {
            	PlayerPrefs.SetString(node.Name, LANG.manager.RemoveSpecialCharacters(node.Text.Trim()));
			}
		}
	}
	
	/// <summary>
	/// Writes are ignored when debugGarlezo is false, so the text stays empty in normal builds.
	/// </summary>
	public string DebugString
	{
		get
		{
			return debugString;
		}
		set
		{
			if (debugGarlezo)
			{
				debugString = value;
			}
		}
	}

	// Use OnGUI for the debug
	void OnGUI()
	{
		if (debugGarlezo)
		{
			// Full-screen scrollable box showing the accumulated debug text.
			GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
			scrollDebug = GUILayout.BeginScrollView(scrollDebug);
			GUILayout.Box(new GUIContent(DebugString), styleDebug);
			GUILayout.EndScrollView();
			GUILayout.EndArea();
		}
	}
	
	/// <summary>
	/// Chooses the image URL by subscriber status; on error the texture and flag stay unchanged, so
	/// the text button remains.
	/// </summary>
	private IEnumerator LoadImageMenuButton()
	{
		WWW wwwImageMenuButton;
		if (subscriber)
		{
			wwwImageMenuButton = new WWW(PlayerPrefs.GetString("UrlImageOnlineSubscriberButtonMenu"));
		}
		else
		{
			wwwImageMenuButton = new WWW(PlayerPrefs.GetString("UrlImageOnlineNonSubscriberButtonMenu"));
		}
        yield return wwwImageMenuButton;
		if (string.IsNullOrEmpty(wwwImageMenuButton.error))
		{
			// A new texture sized to the download replaces the static one; DontDestroyOnLoad keeps
			// it alive across scene loads.
			imageMenuButton = new Texture2D(wwwImageMenuButton.texture.width, wwwImageMenuButton.texture.height);
			wwwImageMenuButton.LoadImageIntoTexture(imageMenuButton);
			DontDestroyOnLoad(imageMenuButton);
	   		imageMenuButtonOK = true;
		}
	}
	
	private void ResetInfosGarlezo()
	{
		// Deletes consecutive keys from index 0 and stops at the first missing one, checking at
		// most 1000; with keys 0-2 present it deletes those and stops at 3.
		for (int i = 0; i < 1000; i++)
		{
			if (PlayerPrefs.HasKey("INFOSKLOOB_" + i))
			{
				PlayerPrefs.DeleteKey("INFOSKLOOB_" + i);
			}
			else
			{
				break;
			}
		}
		infosGarlezoPresent = false;
	}
	
	public bool InfosGarlezoPresent
	{
		get
		{
			// True once any info line has been formatted.
			return !string.IsNullOrEmpty(strInfosGarlezoFormated);
		}
	}
	/// <summary>
	/// Returns "name|score" as stored by UpdateInfosGarlezo, or empty when that index has no entry.
	/// </summary>
	public string GetInfoGarlezo(int index)
	{
		if (PlayerPrefs.HasKey("INFOSKLOOB_" + index))
		{
			return PlayerPrefs.GetString("INFOSKLOOB_" + index);
		}
		return string.Empty;
	}
	
	// Update INFOSKLOOB_[index] in the PlayerPrefs
	private void UpdateInfosGarlezo(string xmlInfoText)
	{
		// Appends to the field directly, so this text is kept even when debugGarlezo is false.
		debugString += "INFOS GARLEZO\n" + xmlInfoText;
		TinyXmlParser.XmlDocument xmlDoc = new TinyXmlParser.XmlDocument();
        xmlDoc.LoadXml(xmlInfoText);
		if (xmlDoc != null)
		{
			TinyXmlParser.XmlNode root = xmlDoc.FirstChild;
	        for (int i = 0; i < root.ChildNodes.Count; i++)
	        {
				infosGarlezoPresent = true;
            	// A blank Name attribute becomes a numbered default: the first entry is "player1",
            	// the second "player2".
            	string playerName = string.IsNullOrEmpty(root.ChildNodes[i].Attributes["Name"]) ? 
						("player" + (i + 1)) : root.ChildNodes[i].Attributes["Name"];
            	string score = root.ChildNodes[i].Attributes["Score"];
            	PlayerPrefs.SetString("INFOSKLOOB_" + i, playerName + "|" + score);
				// PadRight(15) aligns scores: "Ann" is followed by 12 spaces before its score;
				// longer names are not cut.
				strInfosGarlezoFormated += playerName.PadRight(15) + score + "\n";
			}
		}
	}
	
	private void ThrowRetrieveInfosRequest()
	{
		// Instantiate the prefab
		GameObject requestObject = Instantiate(retrieveInfosGarlezoRequest) as GameObject;
		requestObject.transform.parent = transform;
		
	    RetrieveInfosGarlezoRequest request = requestObject.GetComponent(typeof(RetrieveInfosGarlezoRequest)) as RetrieveInfosGarlezoRequest;
	    request.url = urlGarlezoInfosRequest + stringParametersInfosRequest;
	}
	
	private void UpdateConfigGarlezo(string xmlInfoText)
	{
		debugString += "\n" + xmlInfoText;
		
		TinyXmlParser.XmlDocument xmlDoc = new TinyXmlParser.XmlDocument();
        xmlDoc.LoadXml(xmlInfoText);
		if (xmlDoc != null)
		{
			TinyXmlParser.XmlNode root = xmlDoc.FirstChild;
			// First, analyze URLS and Subscriber
			int intSubscriber;
	        // An unparseable subscriber value counts as 0, so only the text "1" makes the player a
	        // subscriber.
	        if (!int.TryParse(root.ChildNodes[0].Text, out intSubscriber))
            {
				intSubscriber = 0;
			}
            subscriber = intSubscriber == 1;
			// The three URLs are read by position, children 1-3, whatever their element names.
			urlGarlezoLandingPage = root.ChildNodes[1].Text;
			urlGarlezoScoreRequest = root.ChildNodes[2].Text;
			urlGarlezoInfosRequest = root.ChildNodes[3].Text;

	        // For each node / except Subscriber, UrlGarlezo, UrlScore and UrlInfos
	        foreach (TinyXmlParser.XmlNode node in root.ChildNodes)
	        {
				// The four nodes already read above are skipped by name; all other children
				// overwrite their PlayerPrefs keys.
				if (node.Name != "Subscriber" && node.Name != "UrlGarlezo" && node.Name != "UrlScore" && node.Name != "UrlInfos")
				{
					PlayerPrefs.SetString(node.Name, LANG.manager.RemoveSpecialCharacters(node.Text.Trim()));
				}
			}
			
			// Only after the config is applied: the menu button may appear, stored late scores are
			// sent and the infos request is launched.
			canDisplayMenuButton = true;
			ManageLateScores.manager.SendLateScores();
			ThrowRetrieveInfosRequest();
		}
	}
}
