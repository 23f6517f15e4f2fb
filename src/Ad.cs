using UnityEngine;
using System;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;

using TinyXmlParser;

/// <summary>
/// Base for every ad slot: fetches the ad XML, then its image, into a spare slot and swaps it in
/// with a grow/shrink transition. Several methods are reached only by name through Invoke or
/// SendMessage, so renaming them breaks those calls silently.
/// </summary>
public abstract class Ad : MonoBehaviour
{
	[HideInInspector]
	public WWW wwwRetrieveInfos;	// objet pour la récupération du fichier XML contenant les infos des pix

	/// <summary>
	/// Index into adInfos of the slot on screen. The other slot is the one being loaded.
	/// </summary>
	private int currAdIndex;					// index courant de la pub affichée
	
	// contient les infos des pubs
	public class AdInfo
	{
		/// <summary>
		/// loadXML is set again each time a fetch starts. ok means the slot can be drawn.
		/// </summary>
		public enum STEP { loadXML, loadPIX, ok }
		[HideInInspector]
		public STEP step;							// étape du chargement des infos de la pub
		
		private PLACEMENT placement;
		
		public Dictionary<string, string> dicoAd;	// dictionnaire des infos de la pub
		public Texture2D pixAD;						// image correspondant à la pub
		public Rect pixRect;						// taille de la pub

		public int defaultDisplayTime;				// temps d'affichage par défaut de la pub en seconde
		public float defaultMaxScale;				// facteur d'agrandissement maximal par défaut de la pub
		public float timerForDisplay;				// timer dans le cas d'un effet d'affichage

		public AdInfo(int defaultDisplayTime, float defaultMaxScale, PLACEMENT placement)
		{
			step			= STEP.loadXML;
			dicoAd			= new Dictionary<string, string>();
			// Placeholder texture. RetrievePix loads the downloaded image into this same object.
			pixAD			= new Texture2D(2, 2);
			
			this.defaultDisplayTime = defaultDisplayTime;
			this.defaultMaxScale	= defaultMaxScale;
			this.placement			= placement;
			
			timerForDisplay			= 0f;
		}

		/// <summary>
		/// Rebuilds the dictionary from the root element's children, one entry per child name.
		/// Dictionary.Add throws if the XML repeats an element name.
		/// </summary>
		public void InitDicoAdWithXML(string xmlText)
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(xmlText);
			if (xmlDoc != null)
			{
				dicoAd.Clear();
				
				XmlNode rootNode = xmlDoc.FirstChild;
				foreach (XmlNode node in rootNode.ChildNodes)
					dicoAd.Add(node.Name, node.Text.Replace("&amp;",  "&"));
			}
			
			// vide le champ CreaURL si l'image n'est ni en PNG ni en JPG
			string ext = (adPixUrl ?? string.Empty).ToUpper();
			// Only the extension text anywhere in the URL is checked. Any other URL becomes empty,
			// so hasPix is false and the ad can only show as text.
			if (!ext.Contains(".PNG") && !ext.Contains(".JPG") && !ext.Contains(".JPEG"))
				adPixUrl = string.Empty;
		}

		/// <summary>
		/// Rect of the given fraction of pixRect, kept centred on it. With part 0.25 and a width of
		/// 200, w is 150: x moves right by 75 and the width becomes 50. part is clamped to 0..1.
		/// </summary>
		public Rect GetPartialRect(float part)
		{
			float partFinal = Mathf.Clamp01(part);
			Rect rect = pixRect;
			float w = (1f - partFinal) * pixRect.width;
			float h = (1f - partFinal) * pixRect.height;
			rect.x		= pixRect.x + w / 2;
			rect.width 	= pixRect.width - w;
			rect.y		= pixRect.y + h / 2;
			rect.height	= pixRect.height - h;
			return rect;
		}

		public bool isOK				{ get { return step == STEP.ok; } }

		public float adDisplayTime
		{
			get
			{ 
				float val = defaultDisplayTime;
				// The default is kept when the key is absent or its text does not parse.
				if (dicoAd.ContainsKey("DispTime") && !float.TryParse(dicoAd["DispTime"], NumberStyles.Float, CultureInfo.InvariantCulture, out val))
					val = defaultDisplayTime;
				
				return val;
			}
		}
		public float adNextTime
		{
			get
			{ 
				// -1 means the server gave no delay. AdManager then uses timeNextAttemptWhenError
				// instead.
				float val = -1;
				if (dicoAd.ContainsKey("NxtAdTime") && !float.TryParse(dicoAd["NxtAdTime"], NumberStyles.Float, CultureInfo.InvariantCulture, out val))
					val = -1;
				
				return val;
			}
		}
		public string adText
		{
			get
			{ 
				string val = string.Empty;
				// TryGetValue leaves val null when the key is absent, so callers should test with
				// IsNullOrEmpty.
				dicoAd.TryGetValue("Text", out val);
				return val;	
			}
		}
		public string adPixUrl
		{
			get
			{ 
				string val = string.Empty;
				dicoAd.TryGetValue("CreaURL", out val);
				return val;	
			}
			set
			{
				dicoAd["CreaURL"] = value;	
			}
		}
		public string adClickUrl
		{
			get
			{ 
				string val = string.Empty;
				dicoAd.TryGetValue("ClickURL", out val);
				return val;	
			}
		}
		public float adMaxScale
		{
			get
			{
				float val = defaultMaxScale;
				if (dicoAd.ContainsKey("MaxScale") && !float.TryParse(dicoAd["MaxScale"], NumberStyles.Float, CultureInfo.InvariantCulture, out val))
					val = defaultMaxScale;
				
				return val;
			}
		}
		public string adError
		{
			get
			{ 
				string val = string.Empty;
				dicoAd.TryGetValue("Error", out val);
				return val;
			}
		}
		public bool hasPix
		{
			// A pix ad needs both an accepted image URL and a texture object. Text is the fallback
			// when this is false.
			get	{ return !string.IsNullOrEmpty(adPixUrl) && (pixAD != null); }
		}
		public bool hasText
		{
			get	{ return !string.IsNullOrEmpty(adText); }
		}
	}

	// ---------------------- délégué ----------------------
	public delegate void AdNotification(Ad ad, float timeNext, string param);
	
	// ------- évènement sur lequel s'abonneront tous les classes utilisant des pubs -------
	public event AdNotification onAdSucceededToLoadAD;
	public event AdNotification onAdFailedToLoadAD;

	// ------------ énumération du placement des ad sur l'écran ------------
	public enum PLACEMENT
	{
		CENTER
  	, MIDDLE_LEFT
  	, MIDDLE_RIGHT
  	, TOP_CENTER
  	, TOP_LEFT
  	, TOP_RIGHT
  	, BOTTOM_CENTER
  	, BOTTOM_LEFT
  	, BOTTOM_RIGHT
  	}

	/// <summary>
	/// Chosen per scene object. AdManager treats SplashScreen differently from every other value.
	/// </summary>
	public AdManager.PLACEID placeID;
	/// <summary>
	/// Fractions of the screen, 0..1 on each axis. They are multiplied by Screen size both for the
	/// request and for ComputeRect.
	/// </summary>
	public Rect preferredRelRect;

	public PLACEMENT placement;
	
	public int defaultDisplayTime;						// temps d'affichage des pub en seconde
	public float defaultMaxScale;						// facteur d'agrandissement max par défaut de la pub
	
	public bool debugMode;								// si vrai, prend le fichier xml debugXML plutôt que de récupérer par le serveur ladite info dans _retrieveAdInfos()
	public TextAsset debugXML;							// xml éventuel contenant les infos de la pubs (pour les tests)
	
	public GUIStyle guistyleButtonPIX;					// style du bouton de pub pix qui va servir à déclencher le lien de la pub
	public GUIStyle guistyleButtonTEXT;					// style du bouton de pub text qui va servir à déclencher le lien de la pub

	/// <summary>
	/// Transition units per second. At 2, a full change takes half a second.
	/// </summary>
	public float speedDisplayAd;						// vitesse de passage de la pub affichée à la pub suivante
	
	public List<AdInfo> adInfos = new List<AdInfo>();	// liste des Ad
	
	/// <summary>
	/// Makes the freshly loaded slot current. Resetting its timer restarts the transition from zero
	/// size.
	/// </summary>
	void IncreaseCurrAdIndex()
	{
		currAdIndex = (currAdIndex + 1) % adInfos.Count;
		currAdInfo.timerForDisplay = 0f;
	}
	
	int nextAdIndex
	{
		get
		{
    		// With the two slots made in Start, this is always the slot that is not current.
    		return (currAdIndex + 1) % adInfos.Count;
		}
	}
	
	int prevAdIndex
	{
		get
		{
			// Wraps below zero. With two slots it gives the same slot as nextAdIndex.
			int val = currAdIndex - 1;
			if (val < 0)
				val += adInfos.Count;
				
			return val;
		}
	}
	
	/// <summary>
	/// These accessors throw until Start has filled adInfos, so OnGUI must not run first.
	/// </summary>
	public AdInfo currAdInfo	{ get { return adInfos[currAdIndex]; } }
	public AdInfo nextAdInfo	{ get { return adInfos[nextAdIndex];	} }
	public AdInfo prevAdInfo	{ get { return adInfos[prevAdIndex]; } }
	
	void Awake()
	{
	}
	
	void DEBUG(string str)
	{
		Debug.Log(name + " " + str);

		AdManager.manager.DebugString += "\n" + name + " " + str;
	}
	
	void Start()
	{
		// Exactly two slots: one on screen and one being loaded. The modulo arithmetic above
		// relies on the count never being zero.
		for (int i = 0; i < 2; ++i)
			adInfos.Add(new AdInfo(defaultDisplayTime, defaultMaxScale, placement));

		currAdIndex = 0;
	}
	
	void Update()
	{
		foreach (AdInfo adInfo in adInfos)
			adInfo.timerForDisplay = Mathf.Clamp01(adInfo.timerForDisplay + speedDisplayAd * Time.deltaTime);
	}
	
	internal void DisplayAd()
	{
		// met à jour le fade progressif
		Rect pixRect;
		// During the transition the current ad grows while the previous one shrinks. At timer 0.3
		// the new ad is drawn at 30% size and the old one at 70%.
		if (currAdInfo.timerForDisplay < 1f)
		{
			// calcul le rect de la nouvelle pub
			pixRect = currAdInfo.GetPartialRect(currAdInfo.timerForDisplay);
			
			if (prevAdInfo.hasPix || prevAdInfo.hasText)
			{
				// calcul le rect de la pub précédente
				Rect prevPixRect = prevAdInfo.GetPartialRect(1f - currAdInfo.timerForDisplay);
				                 
				if (prevAdInfo.hasPix)
				{
					GUI.DrawTexture(prevPixRect, prevAdInfo.pixAD);
					
					GUIContent content = new GUIContent(string.Empty);
					if (GUI.Button(prevPixRect, content, guistyleButtonPIX))
						if (prevAdInfo.dicoAd.ContainsKey("ClickURL"))
						{
							// On iPhone the link opens through Etcetera's web view. Other
							// platforms use the system browser.
							if (Application.platform == RuntimePlatform.IPhonePlayer)
								EtceteraBinding.showWebPage(prevAdInfo.dicoAd["ClickURL"]);
							else
								Application.OpenURL(prevAdInfo.dicoAd["ClickURL"]);
						}
				}
				else if (prevAdInfo.hasText)
				{
					GUIContent content = new GUIContent(prevAdInfo.adText.ToUpper());
					if (GUI.Button(prevPixRect, content, guistyleButtonTEXT))
						if (prevAdInfo.dicoAd.ContainsKey("ClickURL"))
						{
							if (Application.platform == RuntimePlatform.IPhonePlayer)
								EtceteraBinding.showWebPage(prevAdInfo.dicoAd["ClickURL"]);
							else
								Application.OpenURL(prevAdInfo.dicoAd["ClickURL"]);
						}
				}
			}
		}
		else
			pixRect = currAdInfo.pixRect;
		
		// affiche la texture de la pub
		if (currAdInfo.hasPix)
		{
			GUI.DrawTexture(pixRect, currAdInfo.pixAD);
			
			// observe si un clic sur le bouton correspondant à la texture a été effectué
			GUIContent content = new GUIContent(string.Empty);
			if (GUI.Button(pixRect, content, guistyleButtonPIX))
				if (currAdInfo.dicoAd.ContainsKey("ClickURL"))
				{
					if (Application.platform == RuntimePlatform.IPhonePlayer)
						EtceteraBinding.showWebPage(currAdInfo.dicoAd["ClickURL"]);
					else
						Application.OpenURL(currAdInfo.dicoAd["ClickURL"]);
				}
		}
		else if (currAdInfo.hasText)
		{
			// observe si un clic sur le bouton correspondant à la texture a été effectué
			GUIContent content = new GUIContent(currAdInfo.adText.ToUpper());
			if (GUI.Button(pixRect, content, guistyleButtonTEXT))
				if (currAdInfo.dicoAd.ContainsKey("ClickURL"))
				{
					if (Application.platform == RuntimePlatform.IPhonePlayer)
						EtceteraBinding.showWebPage(currAdInfo.dicoAd["ClickURL"]);
					else
						Application.OpenURL(currAdInfo.dicoAd["ClickURL"]);
				}
		}
	}

	/// <summary>
	/// Fits the image inside preferredRelRect without distortion, limited by maxScale. For a
	/// 320x100 area, a 640x100 image and maxScale 2, the ratios are 0.5 and 1, so the scale is 0.5.
	/// The result is 320x50, and CENTER moves it down by 25.
	/// </summary>
	Rect ComputeRect(int pixWidth, int pixHeight, float maxScale)
	{
		Rect	absRect = new Rect(
			preferredRelRect.x * Screen.width,
			preferredRelRect.y * Screen.height,
			preferredRelRect.width * Screen.width,
			preferredRelRect.height * Screen.height);
		
		float	finalScaleFactor;
		// A zero pixel width or height would divide by zero here.
		finalScaleFactor = Mathf.Min(maxScale, Mathf.Min(absRect.width / pixWidth, absRect.height / pixHeight));

		Rect	rect = new Rect();
		switch (placement)
		{
			case PLACEMENT.CENTER:
				rect = new Rect(absRect.x + (absRect.width - finalScaleFactor * pixWidth) / 2, absRect.y + (absRect.height - finalScaleFactor * pixHeight) / 2, pixWidth * finalScaleFactor, pixHeight * finalScaleFactor);
				break;
			case PLACEMENT.MIDDLE_LEFT:
				rect = new Rect(absRect.x, absRect.y + (absRect.height - finalScaleFactor * pixHeight) / 2, pixWidth * finalScaleFactor, pixHeight * finalScaleFactor);
				break;
			case PLACEMENT.MIDDLE_RIGHT:
				rect = new Rect(absRect.x + (absRect.width - finalScaleFactor * pixWidth), absRect.y + (absRect.height - finalScaleFactor * pixHeight) / 2, pixWidth * finalScaleFactor, pixHeight * finalScaleFactor);
				break;
			case PLACEMENT.BOTTOM_CENTER:
				rect = new Rect(absRect.x + (absRect.width - finalScaleFactor * pixWidth) / 2, absRect.y + (absRect.height - finalScaleFactor * pixHeight), pixWidth * finalScaleFactor, pixHeight * finalScaleFactor);
				break;
			case PLACEMENT.BOTTOM_LEFT:
				rect = new Rect(absRect.x, absRect.y + (absRect.height - finalScaleFactor * pixHeight), pixWidth * finalScaleFactor, pixHeight * finalScaleFactor);
				break;
			case PLACEMENT.BOTTOM_RIGHT:
				rect = new Rect(absRect.x + (absRect.width - finalScaleFactor * pixWidth), absRect.y + (absRect.height - finalScaleFactor * pixHeight), pixWidth * finalScaleFactor, pixHeight * finalScaleFactor);
				break;
			case PLACEMENT.TOP_CENTER:
				rect = new Rect(absRect.x + (absRect.width - finalScaleFactor * pixWidth) / 2, absRect.y, pixWidth * finalScaleFactor, pixHeight * finalScaleFactor);
				break;
			case PLACEMENT.TOP_LEFT:
				rect = new Rect(absRect.x, absRect.y, pixWidth * finalScaleFactor, pixHeight * finalScaleFactor);
				break;
			case PLACEMENT.TOP_RIGHT:
				rect = new Rect(absRect.x + (absRect.width - finalScaleFactor * pixWidth), absRect.y, pixWidth * finalScaleFactor, pixHeight * finalScaleFactor);
				break;
		}
		return rect;
	}
	
	void SetWWWThreadPriority(WWW www)
	{
		www.threadPriority = ThreadPriority.High;
	}
	
	IEnumerator RetrievePix(string url)
	{
		DEBUG("Ad Pix url:" + url);
		WWW wwwMain = new WWW(url);
		SetWWWThreadPriority(wwwMain);
		yield return wwwMain;
		
		// bloc traitant le chargement pour les images
		if (string.IsNullOrEmpty(wwwMain.error) && (wwwMain.texture != null) && (wwwMain.texture.width > 8) && (wwwMain.texture.height > 8))
		{
			DEBUG("Ad Pix NO ERROR: width = " + wwwMain.texture.width + " height = " + wwwMain.texture.height);
			
			// The image goes into the spare slot. The current slot stays on screen until
			// IncreaseCurrAdIndex below.
			wwwMain.LoadImageIntoTexture(nextAdInfo.pixAD);
			
			// When the image was read from the cache this writes nothing, because the file already
			// exists. The date is still refreshed, which keeps the file from expiring.
			AdManager.manager.SavePictureInCache(nextAdInfo.adPixUrl, nextAdInfo.pixAD);
			AdManager.manager.StorePixSavingDate(nextAdInfo.adPixUrl);
			
			nextAdInfo.step = AdInfo.STEP.ok;

			// The rect is computed only once the real image size is known.
			nextAdInfo.pixRect = ComputeRect(nextAdInfo.pixAD.width, nextAdInfo.pixAD.height, nextAdInfo.adMaxScale);
			// Listeners run before the index moves, so inside the handler nextAdInfo is still the
			// slot just loaded.
			if (onAdSucceededToLoadAD != null)
				onAdSucceededToLoadAD(this, nextAdInfo.adNextTime, "PIX OK");
			
			IncreaseCurrAdIndex();
		}
		else
		{
			DEBUG("Ad Pix ERROR: " + wwwMain.error);

			// If the image fails, the same ad still counts as loaded when it has text. The image is
			// dropped, so the text is drawn.
			if (nextAdInfo.hasText)
			{
				nextAdInfo.adPixUrl = string.Empty;
				nextAdInfo.step = AdInfo.STEP.ok;
				if (onAdSucceededToLoadAD != null)
					onAdSucceededToLoadAD(this, nextAdInfo.adNextTime, "PIX NOK BUT TEXT OK");

				IncreaseCurrAdIndex();
			}
			else
			{
				if (onAdFailedToLoadAD != null)
					onAdFailedToLoadAD(this, nextAdInfo.adNextTime, "PIX NOK & TEXT NOK");
			}
		}
	}
	
	IEnumerator RetrieveAdInfos()
	{
		// Debug mode only logs the debug XML. No request is made and no event is raised.
		if (debugMode)
			DEBUG("Ad debug XML File: " + debugXML.text);
		else
		{
			// récupère les informations de la publicité
			string url = AdManager.manager.URL(
				placeID,
				(int) (preferredRelRect.width * Screen.width),
				(int) (preferredRelRect.height * Screen.height));
	
			DEBUG("Ad request url (" + url.Length + ") : " + url);
			
			WWW wwwMain = new WWW(url);
			wwwRetrieveInfos = wwwMain;	// stock en référence pour d'un V.O.
			
			if (wwwMain == null)
				DEBUG("... WWW NULL ...");
			else
				DEBUG("... WWW NOT NULL ...");
				
			yield return wwwMain;
			
			// bloc traitant le chargement pour le xml
			if (string.IsNullOrEmpty(wwwMain.error) && wwwMain.text.Contains("<Ad>"))
			{
				DEBUG("Ad request NO ERROR: " + wwwMain.text);
				nextAdInfo.InitDicoAdWithXML(wwwMain.text);
				// A text ad takes the preferred rect. A picture's own size replaces it once loaded.
				nextAdInfo.pixRect = ComputeRect((int) (preferredRelRect.width * Screen.width), (int) (preferredRelRect.height * Screen.height), nextAdInfo.adMaxScale);
				
				if (!string.IsNullOrEmpty(nextAdInfo.adError))
				{
					DEBUG("Ad XML contains ERROR: " + nextAdInfo.adError);
					if (onAdFailedToLoadAD != null)
						onAdFailedToLoadAD(this, nextAdInfo.adNextTime, "XML contains Error field");
				}
				else
				{
					// An image is fetched only when a file name can be taken from its URL, because
					// that name is the cache key.
					if (!string.IsNullOrEmpty(nextAdInfo.adPixUrl) && !string.IsNullOrEmpty(AdManager.manager.fileNameWithoutExtensionFromOriginalFullPath(nextAdInfo.adPixUrl)))
					{
						// charge la texture de la pub
						// vérifie si le fichier est déjà sauvegardé dans la cache
						if (AdManager.manager.fileExistsInCache(nextAdInfo.adPixUrl))
							StartCoroutine(RetrievePix("file://" + AdManager.manager.cachedFileFullPath(nextAdInfo.adPixUrl)));
						else
							StartCoroutine(RetrievePix(nextAdInfo.adPixUrl));
					}
					else if (nextAdInfo.hasText)
					{
						nextAdInfo.step = AdInfo.STEP.ok;
						if (onAdSucceededToLoadAD != null)
							onAdSucceededToLoadAD(this, nextAdInfo.adNextTime, "PIX NOK in XML but TEXT OK");

						IncreaseCurrAdIndex();
					}
					else
					{
						if (onAdFailedToLoadAD != null)
							onAdFailedToLoadAD(this, nextAdInfo.adNextTime, "PIX & TEXT NOK in XML");
					}
				}
			}
			// bloc traitant le cas ou le site web off-line
			else
			{
				if (!string.IsNullOrEmpty(wwwMain.text))
					DEBUG("Ad request ERROR: text = " + wwwMain.text);

				DEBUG("Ad request ERROR: error = " + wwwMain.error);
	
				if (onAdFailedToLoadAD != null)
					onAdFailedToLoadAD(this, -1, "XML NOK not loaded");
			}
		}
	}

	void AddRefreshERROR()
	{
		// AdManager queues this ad and runs the fetch from its Update.
		AdManager.manager.SendMessage("AddADToRefreshERROR", this);
	}
	void AddRefresh()
	{
		AdManager.manager.SendMessage("AddADToRefresh", this);
	}
	
	/// <summary>
	/// Called by name from FetchNextAD through Invoke.
	/// </summary>
	void retrieveAdInfos()
	{
		nextAdInfo.step = AdInfo.STEP.loadXML;
		StartCoroutine(RetrieveAdInfos());
	}
	
	void FetchNextAD(float time)
	{
		// Delay in seconds before the next fetch starts.
		Invoke("retrieveAdInfos", time);
	}
}
