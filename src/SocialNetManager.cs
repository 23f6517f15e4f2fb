/*
 * Keeps one persistent object that sets up social sharing at startup and drives the Facebook flow.
 * Start subscribes to the Facebook login, username and post events, then spawns a request object
 * whose URL is the configured base plus formatted game parameters. ActivateSocialNet turns an XML
 * reply into the activate flags and the facebookInfos and twitterInfos fields. Once Facebook is
 * active, Update places a menu button on scene 3 whose press opens a popup, and the event handlers
 * report results to that popup or as short on-screen messages.
 */
using UnityEngine;
using System.Collections.Generic;
using MD5;

public class SocialNetManager : MonoBehaviour {
	
	public static SocialNetManager manager;
	
	public string urlSocialNetAccessRequest;
	
	public string formatStringParametersAccessRequest;
	
	public GameObject activateSocialNetRequest;
	
	public GameObject facebookMenuButtonPrefab;
	private GameObject facebookMenuButton;
	
	public GameObject facebookPopupPrefab;
	private GameObject facebookPopup;
	
	static private Texture2D imageMenuButton;
	private bool imageMenuButtonOK;
	
	public string hmacMd5Key;
	

	public GameObject temporaryMessage;
	
	/// <summary>
	/// Fills formatStringParametersAccessRequest with seven arguments: platform, game name and
	/// version at indices 0 to 2, the same three again at 3 to 5, and the language at 6.
	/// </summary>
	private string stringParametersAccessRequest
	{	
		get
		{			
			return string.Format(formatStringParametersAccessRequest, 
					GarlezoManager.manager.plateformName, GarlezoManager.manager.gameName, GarlezoManager.manager.gameVersion, 
					GarlezoManager.manager.plateformName, GarlezoManager.manager.gameName, GarlezoManager.manager.gameVersion, LANG.manager.lang
					);
		}
	}
	
	[System.Serializable]
	public class Facebook
	{
		public string FacebookAppID 		= string.Empty;			
		public string FacebookMessage 		= string.Empty;			
		public string FacebookLink 			= string.Empty;			
		public string FacebookLinkName 		= string.Empty;			
		public string FacebookImageLink 	= string.Empty;			
		public string FacebookImageCaption 	= string.Empty;			
	}
		
	[System.Serializable]
	public class Twitter
	{
		public string TwitterConsumerKey = string.Empty;
		public string TwitterConsumerSecret = string.Empty;
		public string TwitterMessage = string.Empty;
	}
	
	[HideInInspector] public bool activateFacebook;
	[HideInInspector] public bool activateTwitter;
	
	[HideInInspector] 	public 	Facebook 	facebookInfos = new Facebook(); 
	[HideInInspector] 	public 	Twitter 	twitterInfos = new Twitter(); 

	/// <summary>
	/// DebugString only replaces this text when debugSocialNet is on, but ActivateSocialNet appends
	/// to the field directly.
	/// </summary>
	[HideInInspector]	private string debugString = string.Empty; 
	
	public GUIStyle styleDebug;
	private Vector2 scrollDebug;
	
	public bool debugSocialNet;
	
	/// <summary>
	/// The first instance becomes manager and survives scene loads; any later copy destroys its own
	/// object.
	/// </summary>
	private void Awake () {
	
		// LifeCycle
		if(!manager) {
			manager = this;
			DontDestroyOnLoad(gameObject);
		} else {
			Destroy(gameObject);
		}		
	}
	
	private void Update() {
	
		// The button is only made on scene index 3, and the null check also passes after the
		// button object has been destroyed, so it is made again then.
		if(Application.loadedLevel == 3) {
	
			if(activateFacebook && facebookMenuButton == null) {
				facebookMenuButton = Instantiate(facebookMenuButtonPrefab) as GameObject;
				
				UIButton uiButton = facebookMenuButton.GetComponent<UIButton>();
				// The button gets the callback as a method name string, so it must match
				// FacebookMenuButtonHasBeenHit exactly.
				uiButton.scriptWithMethodToInvoke = this;
				uiButton.methodToInvoke = "FacebookMenuButtonHasBeenHit";
			} 
			
		} 
		
	}
	
	/// <summary>
	/// The prefab must carry a TemporaryMessage component, or the assignments below fail on a null
	/// reference.
	/// </summary>
	public void TemporaryMessage (string text, float duration) {
		GameObject tempMessage = Instantiate(temporaryMessage) as GameObject;		
		TemporaryMessage script = tempMessage.GetComponent(typeof (TemporaryMessage)) as TemporaryMessage;
		script.text = text;
		script.duration = duration;
	}
	
	// Facebook events
	private void OnApplicationQuit() {
	    // Remove all events
	    SocialNetworkingManager.facebookLogin -= facebookLogin;
	    SocialNetworkingManager.facebookLoginFailed -= facebookLoginFailed;
	    SocialNetworkingManager.facebookReceivedUsername -= facebookReceivedUsername;
	    SocialNetworkingManager.facebookUsernameRequestFailed -= facebookReceivedUsernameFailed;
	    SocialNetworkingManager.facebookPost -= facebookPost;
	    SocialNetworkingManager.facebookPostFailed -= facebookPostFailed;
	}

	/// <summary>
	/// Flags start off, and in this file only ActivateSocialNet turns them on, so Update makes no
	/// button before the configuration reply is parsed.
	/// </summary>
	private void Start() {
		activateFacebook = false;
		activateTwitter = false;
		facebookUsername = string.Empty;	
		imageMenuButtonOK = false;
		
		// Facebook events
		SocialNetworkingManager.facebookLogin += facebookLogin;
		SocialNetworkingManager.facebookLoginFailed += facebookLoginFailed;
		SocialNetworkingManager.facebookReceivedUsername += facebookReceivedUsername;
		SocialNetworkingManager.facebookUsernameRequestFailed += facebookReceivedUsernameFailed;
		SocialNetworkingManager.facebookPost += facebookPost;
		SocialNetworkingManager.facebookPostFailed += facebookPostFailed;
		
		// Instantiate the prefab
		GameObject requestObject = Instantiate(activateSocialNetRequest) as GameObject;
		// As a child of this persistent object, the request object also survives scene loads.
		requestObject.transform.parent = transform;
		ActivateSocialNetRequest request = requestObject.GetComponent(typeof(ActivateSocialNetRequest)) as ActivateSocialNetRequest;
		request.url = urlSocialNetAccessRequest + stringParametersAccessRequest;
	}
	
	/// <summary>
	/// Hashes the text input_key: input "42" with key "abc" gives the MD5 of "42_abc" as a hex
	/// string.
	/// </summary>
	public string getMd5Hash(string key, string input)
	{
		MD5.MD5 md5 = new MD5.MD5();
		
		md5.init();
		
		string _text = input + "_" + key;
		md5.update(_text.ToCharArray(), (ulong)_text.Length);
	    md5.md5final();
	    
	    return md5.toHexString();		    
	}
	
	/// <summary>
	/// Expects the root's children as name and text pairs, such as a FacebookActivate element
	/// holding 1; a duplicate name makes Add throw, and an absent key read below throws
	/// KeyNotFoundException.
	/// </summary>
	void ActivateSocialNet (string xmlInfoText)
	{		
		TinyXmlParser.XmlDocument xmlDocument = new TinyXmlParser.XmlDocument();
		xmlDocument.LoadXml(xmlInfoText);
		debugString += "\nActivateSocialNet: \n" + xmlInfoText;
		
		Dictionary<string, string> configDico = new Dictionary <string, string>();
		
		for (int i = 0; i < xmlDocument.FirstChild.ChildNodes.Count; i++) {
			configDico.Add(xmlDocument.FirstChild.ChildNodes[i].Name, xmlDocument.FirstChild.ChildNodes[i].Text);
		}
		
		int t = 0;
		// An empty value leaves flag and fields untouched; "1" turns the flag on, any other number
		// turns it off, and non-numeric text keeps the previous flag.
		if(!string.IsNullOrEmpty(configDico["FacebookActivate"])) {
			if (int.TryParse(configDico["FacebookActivate"], out t)) {
				activateFacebook = (t == 1) ? true : false;
			}
			if(activateFacebook) {			
				facebookInfos.FacebookAppID 		= configDico["FacebookAppID"];
				facebookInfos.FacebookMessage	    = configDico["FacebookMessage"];			
				facebookInfos.FacebookLink 			= configDico["FacebookLink"];					
				facebookInfos.FacebookLinkName 		= configDico["FacebookLinkName"];						
				facebookInfos.FacebookImageLink 	= configDico["FacebookImageLink"];
				facebookInfos.FacebookImageCaption 	= configDico["FacebookImageCaption"];
			}
		} 
			
		t = 0;
		if(!string.IsNullOrEmpty(configDico["TwitterActivate"])) {
			if (int.TryParse(configDico["TwitterActivate"], out t)) {
				activateTwitter = (t == 1) ? true : false;
			}
			if(activateTwitter) {
				twitterInfos.TwitterConsumerKey 	= configDico["TwitterConsumerKey"];
				twitterInfos.TwitterConsumerSecret 	= configDico["TwitterConsumerSecret"];
				twitterInfos.TwitterMessage	    	= configDico["TwitterMessage"];
			}
		} 
	}
	
	public string DebugString {
		get
		{
			return debugString;
		}
		set
		{
			if(debugSocialNet) {
				debugString = value;
			}
		}
	}
	
	void OnGUI() {
		
		// Shows the whole debug string in a full-screen scroll view; scrollDebug keeps the
		// position between frames.
		if(debugSocialNet) {
			GUILayout.BeginArea(new Rect(0,0, Screen.width, Screen.height));
				scrollDebug = GUILayout.BeginScrollView(scrollDebug);
				GUILayout.Box(new GUIContent(debugString), styleDebug);
				GUILayout.EndScrollView();
			GUILayout.EndArea();	
		}
	}
	
	// Facebook part	
	
	public bool isFacebookLoggedIn {
		get
		{
			return FacebookBinding.isLoggedIn();			
		}
	}
	
	/// <summary>
	/// FacebookMessage is a format string: {0} gets the current player's best score and {1} the
	/// latest score.
	/// </summary>
	public string stringScoresTextToFacebook {
		get
		{
			return string.Format(facebookInfos.FacebookMessage,
				PlayersManager.manager.currentPlayerBestScore,
				PlayersManager.manager.currentPlayerLatestScore
			);
		}		
	}
	
	public string facebookUsername;
	
	public void FacebookLogout() {
		FacebookBinding.logout();
	}

	public void IsLoggedIn() {
		Debug.Log("isFacebookLoggedIn: " + isFacebookLoggedIn);
	}
	
	/// <summary>
	/// Posts the score line, a newline and the given text, with the link and image fields from
	/// facebookInfos.
	/// </summary>
	public void FacebookSendInfosOnWall(string text) {
		FacebookBinding.postMessageWithLinkAndLinkToImage(stringScoresTextToFacebook + "\n" + text,
			facebookInfos.FacebookLink, facebookInfos.FacebookLinkName, 
			facebookInfos.FacebookImageLink, facebookInfos.FacebookImageCaption);
	}

	/// <summary>
	/// Each call makes a new popup and keeps only the latest one, which the login and username
	/// handlers message.
	/// </summary>
	public void OpenFacebookPopup (){		
		facebookPopup = Instantiate(facebookPopupPrefab) as GameObject;		
	}	

	// Notifications a user
	private void facebookLogin() {
		Debug.Log("logged in");
		
		// Switches an open popup to its logout button, then asks for the user's name, which
		// arrives through facebookReceivedUsername.
		if(facebookPopup) {
			facebookPopup.SendMessage("SetLogoutButton", SendMessageOptions.DontRequireReceiver);
		}
		
		// the login worked, lets get their username
		FacebookBinding.getLoggedinUsersName();
	}
	
	private void facebookReceivedUsernameFailed(string error) {
		Debug.Log("Username request failed: " + error);
	}
	
	
	private void facebookReceivedUsername(string user) {
		// The name is stored before the popup gets SetUserName, so facebookUsername already holds
		// it at that point.
		facebookUsername = user;
		
		if(facebookPopup) {
			facebookPopup.SendMessage("SetUserName", SendMessageOptions.DontRequireReceiver);
		}
			
		Debug.Log("Username: " + user);
	}

	
	private void facebookLoginFailed(string error) {
		this.TemporaryMessage(error, 3);
		
		Debug.Log("Facebook login failed: " + error);
	}
	
	private void facebookPost() {
		this.TemporaryMessage(LANG.manager.TEXT("FACEBOOK_POST_SUCCESFUL"), 3);
		
		Debug.Log("Successfully posted to Facebook");
	}
	
	private void facebookPostFailed(string error) {
		this.TemporaryMessage(LANG.manager.TEXT("FACEBOOK_POST_FAILED"), 3);
		
		Debug.Log("Facebook post failed: " + error);
		// A failed post also logs the user out.
		FacebookLogout();
	}
	
	private void FacebookMenuButtonHasBeenHit() {
		Debug.Log("FacebookMenuButtonHasBeenHit");
		OpenFacebookPopup();
	}
}
