// The engine's part that the scene files played: the five levels composed in code (objects,
// components, inspector values, prefabs, tags, layers, Resources entries), every URL setting
// pointed at the stub server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds each level from code, using the helpers below. Register lists the builders in
/// Engine.levels, and a builder's place in that list is its level number.
/// </summary>
public static class Levels
{
	/// <summary>
	/// Set by Register; Text and Art read files under this folder, so Register must run before any
	/// level is built.
	/// </summary>
	public static string assets;
	/// <summary>
	/// Every service URL in the levels is built from this base, so all requests reach the stub
	/// server.
	/// </summary>
	public static string server;

	public static string Find(string folder)
	{
		// Walks up from the executable's folder, parent by parent, and returns the first folder of
		// that name; with none up to the root it throws DirectoryNotFoundException.
		for (string dir = AppContext.BaseDirectory; dir != null; dir = Path.GetDirectoryName(dir))
			if (Directory.Exists(Path.Combine(dir, folder))) return Path.Combine(dir, folder);
		throw new DirectoryNotFoundException(folder);
	}

	public static void Register(string serverUrl)
	{
		server = serverUrl;
		assets = Find("assets");
		while (LayerMask.names.Count < 8) LayerMask.names.Add(string.Empty);
		// The check keeps a second Register from adding the layer twice.
		if (!LayerMask.names.Contains("ignore Collisions")) LayerMask.names.Add("ignore Collisions");
		// Requests to the ad host name are pointed at the stub server's host and port, taken from
		// serverUrl.
		WWW.hostMap["www.adserver.example"] = new Uri(server).Authority;
		// Clearing first keeps repeat calls from duplicating entries; the order below numbers the
		// levels, so ChooseLanguage is 0 and Tunnel is 4.
		Engine.levels.Clear();
		Engine.levels.Add(new KeyValuePair<string, Action>("ChooseLanguage", ChooseLanguageLevel));
		Engine.levels.Add(new KeyValuePair<string, Action>("Intersticiel", IntersticielLevel));
		Engine.levels.Add(new KeyValuePair<string, Action>("Loading", LoadingLevel));
		Engine.levels.Add(new KeyValuePair<string, Action>("Menu", MenuLevel));
		Engine.levels.Add(new KeyValuePair<string, Action>("Tunnel", TunnelLevel));
	}

	// A fresh player on level 0, its first frame drawn.
	public static void Start(string serverUrl, string dataFolder)
	{
		// Register comes first because Engine.Reset and level 0 need the levels list, the asset
		// folder and the server URL.
		Register(serverUrl);
		Engine.Reset(dataFolder);
		Engine.LoadLevel(0);
		Engine.Step();
	}

	// ---- composition helpers

	public static GameObject Obj(string name, GameObject parent = null)
	{
		GameObject go = new GameObject(name);
		// A child goes under the parent's transform; with no parent the object stays at the root.
		if (parent != null) go.transform.parent = parent.transform;
		return go;
	}

	public static T Add<T>(GameObject go, Action<T> set = null) where T : Component
	{
		T component = go.AddComponent<T>();
		// The setter runs right after AddComponent, so values are in place before the caller gets
		// the component back.
		if (set != null) set(component);
		return component;
	}

	public static GameObject Prefab(string name, Action<GameObject> build)
	{
		GameObject go = new GameObject(name);
		build(go);
		// The caller gets what Engine.Prefab returns, with build already applied.
		return Engine.Prefab(go);
	}

	public static SpriteText Label(GameObject parent, string name, string text = "")
	{
		// The label is a child object of the given name that holds the text.
		return Add<SpriteText>(Obj(name, parent), t => t.text = text);
	}

	public static UIButton Button(GameObject parent, string name, string label, MonoBehaviour script, string method)
	{
		GameObject go = Obj(name, parent);
		Label(go, "Label", label);
		// The button calls the method on the script by name when hit; its visible text sits in a
		// child named "Label".
		return Add<UIButton>(go, b => { b.scriptWithMethodToInvoke = script; b.methodToInvoke = method; });
	}

	static GameObject ListItem(string name, bool withPicture)
	{
		return Prefab(name, go =>
		{
			Label(go, "Label");
			Add<UIListItem>(go);
			// Only items with a picture get a "Picture" child renderer, which becomes the
			// GamePicture's pixRenderer.
			if (withPicture) Add<GamePicture>(go, p => p.pixRenderer = Add<MeshRenderer>(Obj("Picture", go), r => r.material = new Material("Picture")));
		});
	}

	public static TextAsset Text(string path)
	{
		// The asset is named after the file without its extension, so "lang/FR.xml" becomes "FR".
		return new TextAsset(Path.GetFileNameWithoutExtension(path), File.ReadAllText(Path.Combine(assets, path)));
	}

	public static Texture2D Art(string file)
	{
		Texture2D texture = new Texture2D(2, 2);
		// LoadImage replaces the 2×2 placeholder with the image's own size.
		texture.LoadImage(File.ReadAllBytes(Path.Combine(assets, "art", file)));
		// The file name is kept as the texture name, which Screen shows in brackets, such as
		// [flag_fr.png].
		texture.name = file;
		return texture;
	}

	static GameObject TemporaryMessagePrefab(string name)
	{
		// Each message shows its text in a "Text" child, for 3 with a height of 20.
		return Prefab(name, go => Add<TemporaryMessage>(go, m => { m.spriteText = Label(go, "Text"); m.duration = 3; m.height = 20; }));
	}

	static GameObject Request<T>(string name) where T : Component
	{
		// The prefab holds just the request component, with default values.
		return Prefab(name, go => Add<T>(go));
	}

	// A popup: its text, its buttons calling it, the promotion button's label given to wire.
	static GameObject Popup<T>(string name, Action<T, SpriteText, SpriteText> wire, params string[] buttons) where T : MonoBehaviour
	{
		return Prefab(name, go =>
		{
			T popup = Add<T>(go);
			SpriteText promotion = null;
			foreach (string method in buttons)
			{
				// "GarlezoButtonHasBeenHit" gives the object "GarlezoButton" with an empty label,
				// while "MenuButtonHasBeenHit" gives "MenuButton" labelled "Menu".
				string name = method.Replace("HasBeenHit", string.Empty);
				UIButton button = Button(go, name, name == "GarlezoButton" ? string.Empty : name.Replace("Button", string.Empty), popup, method);
				// The promotion label is the Garlezo button's first child text; it stays null when
				// no Garlezo button is listed.
				if (name == "GarlezoButton") promotion = button.GetComponentsInChildren<SpriteText>()[0];
			}
			// wire runs once the buttons exist and receives a new "Text" label for the popup's
			// message.
			wire(popup, Label(go, "Text"), promotion);
		});
	}

	// ---- level 0: the language is chosen

	static void ChooseLanguageLevel()
	{
		GameObject waitMessage = TemporaryMessagePrefab("OpeningGameWait");
		// The wait message prefab is handed to the chooser, which is itself built as a prefab.
		GameObject chooser = Prefab("ChooseLanguage", go => Add<ChooseLanguage>(go, c => { c.openingGameWaitPrefab = waitMessage; c.kArea = new Vector2(0.8f, 0.6f); }));
		// The flags follow LANG.LANGUAGE's order, as ChooseLanguage expects.
		Add<LANG>(Obj("LANG"), l =>
		{
			l.behavior = LANG.BEHAVIOR.langChosenByUser;
			l.chooseLanguage = chooser;
			l.languages = new[]
			{
				new LANG.language { lang = LANG.LANGUAGE.FR, displayName = "Français", flag = Art("flag_fr.png"), xml = Text("lang/FR.xml") },
				new LANG.language { lang = LANG.LANGUAGE.EN, displayName = "English", flag = Art("flag_en.png"), xml = Text("lang/EN.xml") },
			};
		});
		Add<FontManager>(Obj("FontManager"));
		Add<GameVersion>(Obj("GameVersion"));
		Add<SizesManager>(Obj("SizesManager"), s =>
		{
			// Every value of SizesManager.TYPE gets an entry: 200×60 in HD and 150×40 in LD.
			s.GUISizes_HD = Enum.GetValues<SizesManager.TYPE>().Select(t => new SizesManager.SizeGUI { type = t, Size = new Vector2(200, 60) }).ToArray();
			s.GUISizes_LD = Enum.GetValues<SizesManager.TYPE>().Select(t => new SizesManager.SizeGUI { type = t, Size = new Vector2(150, 40) }).ToArray();
		});
		Add<SlidingValues>(Obj("SlidingValues"), s => { s.menuSlideNValues = 10; s.menuSlideStart = 0; s.menuSlideEnd = 1; });
		Add<PrefabsManager>(Obj("PrefabsManager"), p => p.guiBckgSplashScreen2 = Art("splash_background.png"));
	}

	// ---- level 1: the splash ad

	static void SetAd(Ad ad, AdManager.PLACEID placeID, Rect preferredRelRect, Ad.PLACEMENT placement)
	{
		ad.placeID = placeID;
		ad.preferredRelRect = preferredRelRect;
		ad.placement = placement;
		// All three ads share these timings; only place, rectangle and placement differ.
		ad.defaultDisplayTime = 3;
		ad.defaultMaxScale = 1;
		ad.speedDisplayAd = 2;
	}

	static void IntersticielLevel()
	{
		// The key must equal waitTextureName below, which names this entry.
		Resources.entries["wait"] = Art("wait.png");
		// The rectangles are relative: the splash fills the screen, the menu ad takes the bottom
		// fifth, and the game-over ad takes 80% of the width.
		AdIntersticiel splash = Add<AdIntersticiel>(Obj("AdIntersticiel"), a => SetAd(a, AdManager.PLACEID.SplashScreen, new Rect(0, 0, 1, 1), Ad.PLACEMENT.CENTER));
		AdMenu menu = Add<AdMenu>(Obj("AdMenu"), a => SetAd(a, AdManager.PLACEID.Menu, new Rect(0, 0.8f, 1, 0.2f), Ad.PLACEMENT.BOTTOM_CENTER));
		AdGameOver gameOver = Add<AdGameOver>(Obj("AdGameOver"), a => SetAd(a, AdManager.PLACEID.GameOver, new Rect(0.1f, 0.05f, 0.8f, 0.4f), Ad.PLACEMENT.TOP_CENTER));
		Add<AdManager>(Obj("AdManager"), m =>
		{
			m.baseURL = server + "/ads/";
			// The numbered placeholders pick, by position, from the arguments AdManager fills in.
			m.formatStringParametersAdRequest = "{1}.xml?app={0}&version={2}&category={3}&udid={5}&screen={6}x{7}&size={8}x{9}&lang={12}&key={13}&format={14}";
			m.key = "tunnel-ads-key";
			m.applicationID = "tunnel";
			m.version = "1.0";
			m.adFormat = "png";
			m.nDaysPixFileIsObsolete = 7;
			m.timeNextAttemptWhenError = 30;
			m.limitTimeForIntersticielXMLRetrieval = 5;
			m.waitTextureName = "wait";
			m.adIntersticiel = splash;
			// The splash ad is wired on its own; the ads array holds only the menu and game-over
			// ads.
			m.ads = new Ad[] { menu, gameOver };
		});
	}

	// ---- level 2: the services start

	static void LoadingLevel()
	{
		// One message prefab is shared by GarlezoManager and SocialNetManager.
		GameObject temporaryMessage = TemporaryMessagePrefab("TemporaryMessage");
		Add<GarlezoManager>(Obj("GarlezoManager"), g =>
		{
			g.loadNextLevelAfterStart = true;
			g.urlGarlezoAccessRequest = server + "/garlezo/access.xml?";
			g.formatStringParametersAccessRequest = "platform={0}&game={1}&version={2}&lang={6}&udid={7}&hash={8}";
			g.formatStringParametersConfigRequest = "platform={0}&game={1}&version={2}&lang={6}&udid={7}&players={8}&hash={9}";
			g.formatStringParametersScoreRequest = "platform={0}&game={1}&version={2}&lang={6}&udid={7}&mode={8}&difficulty={9}&score={10}&time={11}&hash={12}";
			g.formatStringParametersLateScoreRequest = "platform={0}&game={1}&version={2}&lang={6}&udid={7}&mode={8}&difficulty={9}&score={10}&time={11}&date={12}&hash={13}";
			g.formatStringParametersInfosRequest = "platform={0}&game={1}&version={2}&lang={6}&udid={7}&hash={8}";
			g.plateformName = "iPhone";
			g.gameName = "Tunnel";
			g.gameVersion = "1.0";
			g.LateScoreKeyName = "LATESCORE_";
			g.hmacMd5Key = "garlezo-key";
			g.activateGarlezoRequest = Request<ActivateGarlezoRequest>("ActivateGarlezoRequest");
			g.retrieveConfigGarlezoRequest = Request<RetrieveConfigGarlezoRequest>("RetrieveConfigGarlezoRequest");
			g.updateScoreGarlezoRequest = Request<UpdateScoreGarlezoRequest>("UpdateScoreGarlezoRequest");
			g.retrieveInfosGarlezoRequest = Request<RetrieveInfosGarlezoRequest>("RetrieveInfosGarlezoRequest");
			// The late-score request is built first, so ManageLateScores can get it as a prefab,
			// with five slots.
			GameObject sendLateScore = Request<SendLateScoreGarlezoRequest>("SendLateScoreGarlezoRequest");
			g.lateScoresManager = Prefab("LateScoresManager", go => Add<ManageLateScores>(go, m => { m.SendLateScoreGarlezoRequestPrefab = sendLateScore; m.nSlots = 5; }));
			g.garlezoMenuButtonPrefab = Prefab("GarlezoMenuButton", go =>
			{
				ManageGarlezoMenuButton manage = Add<ManageGarlezoMenuButton>(go);
				manage.spriteText = Label(go, "Label");
				// The button calls the ManageGarlezoMenuButton on its own object.
				manage.button = Add<UIButton>(go, b => { b.scriptWithMethodToInvoke = manage; b.methodToInvoke = "MenuGarlezoMenuButtonHasBeenHit"; });
			});
			// Each popup's buttons call methods on that popup; the Garlezo button's label is
			// passed as textButtonGarlezo and filled at run time.
			g.garlezoMenuPopup = Popup<GarlezoMenuPopup>("GarlezoMenuPopup", (p, text, button) => { p.labelSpriteText = text; p.textButtonGarlezo = button; }, "MenuButtonHasBeenHit", "GarlezoButtonHasBeenHit");
			g.garlezoPlayPopup = Popup<GarlezoPlayPopup>("GarlezoPlayPopup", (p, text, button) => { p.labelSpriteText = text; p.textButtonGarlezo = button; }, "SkipButtonHasBeenHit", "GarlezoButtonHasBeenHit");
			g.garlezoGameOverPopup = Popup<GarlezoGameOverPopup>("GarlezoGameOverPopup", (p, text, button) => { p.labelSpriteText = text; p.textButtonGarlezo = button; }, "ReplayButtonHasBeenHit", "MenuButtonHasBeenHit", "GarlezoButtonHasBeenHit");
			g.temporaryMessage = temporaryMessage;
			// Here the default texts list EN before FR.
			g.defaultGarlezoTexts = new[]
			{
				new GarlezoManager.DefaultGarlezoTexts { lang = LANG.LANGUAGE.EN, xml = Text("garlezo/EN.xml") },
				new GarlezoManager.DefaultGarlezoTexts { lang = LANG.LANGUAGE.FR, xml = Text("garlezo/FR.xml") },
			};
		});
		GameObject createNewPlayer = Prefab("CreateNewPlayer", go =>
		{
			// The name field is a child, so the "type" command can fill it once the dialog is
			// active; names are capped at 10 characters.
			CreateNewPlayer dialog = Add<CreateNewPlayer>(go, c => { c.nMaxCharacters = 10; c.labelSpriteMsg = Label(go, "Message"); c.textField = Add<UITextField>(Obj("NameField", go)); });
			Button(go, "OKButton", "OK", dialog, "OKButtonHasBeenHit");
			Button(go, "CancelButton", "Cancel", dialog, "CancelButtonHasBeenHit");
		});
		Add<PlayersManager>(Obj("PlayersManager"), p => { p.createNewObject = createNewPlayer; p.hmacMd5Key = "scores-key"; });
		Add<CatalogManager>(Obj("CatalogManager"), c =>
		{
			c.goRetrieveCatalog = Request<RetrieveCatalog>("RetrieveCatalog");
			c.goFetchPicture = Request<FetchPicture>("FetchPicture");
			c.catalogPopup = Prefab("CatalogPopup", go => Add<CatalogPopup>(go, p => { p.logoGarlezo = Art("logo_garlezo.png"); p.LowPassKernelWidthInSeconds = 0.1f; }));
			c.urlCatalog = server + "/catalog/catalog.xml?";
			c.formatStringParametersCatalog = "platform={0}&game={1}&version={2}&lang={6}";
		});
		Add<SocialNetManager>(Obj("SocialNetManager"), s =>
		{
			s.urlSocialNetAccessRequest = server + "/social/config.xml?";
			s.formatStringParametersAccessRequest = "platform={0}&game={1}&version={2}&lang={6}";
			s.activateSocialNetRequest = Request<ActivateSocialNetRequest>("ActivateSocialNetRequest");
			// The Facebook button gets a label but no script or method to call.
			s.facebookMenuButtonPrefab = Prefab("FacebookButton", go => { Label(go, "Label", "Facebook"); Add<UIButton>(go); });
			s.facebookPopupPrefab = Prefab("FacebookPopup", go =>
			{
				FacebookPopup popup = Add<FacebookPopup>(go, p => { p.labelSpriteMsg = Label(go, "Message"); p.userNameSprite = Label(go, "UserName"); p.textField = Add<UITextField>(Obj("TextField", go)); });
				// Only the logout button is kept on the popup; send and cancel are reached through
				// their methods.
				popup.buttonLogOut = Button(go, "LogoutButton", "Logout", popup, "LogoutButtonHasBeenHit");
				Button(go, "SendButton", "Send", popup, "SendButtonHasBeenHit");
				Button(go, "CancelButton", "Cancel", popup, "CancelButtonHasBeenHit");
			});
			s.temporaryMessage = temporaryMessage;
			s.hmacMd5Key = "social-key";
		});
		Add<Appsteur>(Obj("Appsteur"), a => { a.appID = "tunnel"; a.AppSteur_TrackingURL = server + "/track/appsteur.txt?data={0}&sign={1}"; a.AppSteur_Key = "appsteur-key"; });
		Add<AdVip>(Obj("AdVip"), a =>
		{
			a.appID = "tunnel";
			a.referencer = "garlezo";
			a.AdVip_TrackingURL = server + "/track/advip.txt?app={0}&udid={1}&ref={2}";
			a.urlGarlezoPartnerRequest = server + "/garlezo/partner.xml?";
			a.formatStringParametersPartnerRequest = "platform={0}&game={1}&version={2}&lang={6}&udid={7}&partner={8}&reply={9}&hash={10}";
			a.hmacMd5Key = "advip-key";
		});
		Add<UrbanAirship>(Obj("UrbanAirship"), u => { u.appKeyDev = "dev-key"; u.appSecretDev = "dev-secret"; });
		Add<EtceteraManager>(Obj("EtceteraManager"));
		Add<URLObj>(Obj("URLObj"));
	}

	// ---- level 3: the menu

	static UIScrollList List(GameObject panel, string name)
	{
		// The list lives on its own child object of the panel.
		return Add<UIScrollList>(Obj(name, panel));
	}

	static void MenuLevel()
	{
		// The Resources key must match ballForGUIPrefabName set below.
		Resources.entries["BallForGUI"] = Prefab("BallForGUI", go => Add<RotateAroundAxis>(go, r => { r.axis = RotateAroundAxis.AXIS.Y; r.speed = 0.5f; }));
		Menu menu = Add<Menu>(Obj("Menu"), m =>
		{
			m.playersListItemPrefab = ListItem("PlayerItem", false);
			// Only game items carry a picture.
			m.moreGamesListItemPrefab = ListItem("GameItem", true);
			m.scoresListItemPrefab = ListItem("ScoreItem", false);
			m.ballForGUIPrefabName = "BallForGUI";
		});
		GameObject panels = Obj("Panels");
		// The manager sits on the panels' parent, so every panel built below is its child; Screen
		// reports its CurrentPanel.
		menu.panelManager = Add<UIPanelManager>(panels);
		GameObject main = Obj("MainPanel", panels);
		Button(main, "PlayButton", "Play", menu, "PlayHasBeenHit");
		Button(main, "ScoresButton", "Scores", menu, "ScoresButtonHasBeenHit");
		menu.moreGamesButton = Button(main, "MoreGamesButton", "More games", menu, "MoreGamesButtonHasBeenHit");
		GameObject players = Obj("PlayersPanel", panels);
		menu.listPlayers = List(players, "PlayersList");
		// The new-player button calls Menu.CreateNewPlayer, which matches the CreateNewPlayer
		// dialog built in level 2.
		Button(players, "NewPlayerButton", "New player", menu, "CreateNewPlayer");
		Button(players, "BackButton", "Back", menu, "BringMainPanelIn");
		GameObject scores = Obj("ScoresPanel", panels);
		menu.listScores = List(scores, "ScoresList");
		Button(scores, "BackButton", "Back", menu, "BringMainPanelIn");
		GameObject moreGames = Obj("MoreGamesPanel", panels);
		menu.listMoreGames = List(moreGames, "MoreGamesList");
		// The arrow handler sits on the list's own object and moves it by half a step per click.
		ManageArrowClick arrows = Add<ManageArrowClick>(menu.listMoreGames.gameObject, a => { a.scrollList = menu.listMoreGames; a.deltaRelMove = 0.5f; });
		Add<PositionArrows>(menu.listMoreGames.gameObject, p =>
		{
			p.leftArrow = Button(moreGames, "LeftArrow", "<", arrows, "LeftArrowHasBeenClicked").transform;
			p.rightArrow = Button(moreGames, "RightArrow", ">", arrows, "RightArrowHasBeenClicked").transform;
			// The right arrow starts 200 units to the right; the left one stays at the panel's
			// origin.
			p.rightArrow.localPosition = new Vector3(200, 0, 0);
			p.refScreenRatio = 1;
		});
		Button(moreGames, "BackButton", "Back", menu, "BringMainPanelIn");
		menu.tutorialPrefab = Prefab("Tutorial", go =>
		{
			Tutorial tutorial = Add<Tutorial>(go, t => t.labelSpriteText = Label(go, "Text"));
			Button(go, "PlayButton", "Play", tutorial, "PlayButtonHasBeenHit");
		});
	}

	// ---- level 4: the run

	static GameObject Door(string name, DoorsPattern.TYPE type)
	{
		return Prefab(name, go =>
		{
			// The tumble starts disabled and is turned on only by Door.DoorHasBeenHit;
			// Door.OnEnable turns it off again on reuse.
			DoorMovesAfterHit moves = Add<DoorMovesAfterHit>(go, m => { m.enabled = false; m.speed = 10; m.speedRot = 200; });
			Add<Door>(go, d => d.doorMovesAfterHit = moves);
			// In the door's frame x runs along the tunnel; a part blocks a square of the section.
			List<Vector3> parts = new List<Vector3>();
			// Squares use y and z in ±1.5: fermee blocks everything with one 6×6 part, quart one
			// 3×3 square, demi the two squares at y −1.5, and troisquart adds (1.5, 1.5), leaving
			// y 1.5, z −1.5 open.
			if (type == DoorsPattern.TYPE.fermee) parts.Add(Vector3.zero);
			if (type == DoorsPattern.TYPE.quart || type == DoorsPattern.TYPE.demi || type == DoorsPattern.TYPE.troisquart) parts.Add(new Vector3(0, -1.5f, -1.5f));
			if (type == DoorsPattern.TYPE.demi || type == DoorsPattern.TYPE.troisquart) parts.Add(new Vector3(0, -1.5f, 1.5f));
			if (type == DoorsPattern.TYPE.troisquart) parts.Add(new Vector3(0, 1.5f, 1.5f));
			if (type == DoorsPattern.TYPE.quatreColors)
				for (int c = 0; c < 4; c++)
				{
					GameObject part = Obj(((ColorsCombining.COLOR)c).ToString(), go);
					part.tag = "Door4Colors";
					// Each colour part is turned 90° further about x: c 0 sits at y −1.5, c 1 at z
					// −1.5, c 2 at y +1.5 and c 3 at z +1.5.
					part.transform.localPosition = Quaternion.AngleAxis(90 * c, Vector3.right) * new Vector3(0, -1.5f, 0);
					Add<BoxCollider>(part, b => b.size = new Vector3(0.2f, 2, 2));
					Add<ColorForDoor>(part, f => f.color = (ColorsCombining.COLOR)c);
				}
			foreach (Vector3 p in parts)
			{
				GameObject part = Obj("Part", go);
				part.tag = "Door";
				part.transform.localPosition = p;
				// Only the fermee centre part has y 0, so it alone gets the full 6×6 box.
				Add<BoxCollider>(part, b => b.size = p.y == 0 ? new Vector3(0.2f, 6, 6) : new Vector3(0.2f, 3, 3));
			}
		});
	}

	static GameObject Pickup<T>(string name, string tag, Action<T> set) where T : ExtraTime
	{
		return Prefab(name, go =>
		{
			go.tag = tag;
			Add<SphereCollider>(go);
			// The flight after a hit starts disabled; set runs after the flight is wired, so it
			// can still change it.
			JewelMovesAfterHit moves = Add<JewelMovesAfterHit>(go, m => { m.enabled = false; m.speed = 10; m.speedRot = 300; });
			Add<T>(go, t => { t.extraTimeMovesAfterHit = moves; set(t); });
		});
	}

	static ObjectRecycler Recycler(GameObject parent, GameObject prefab, int count)
	{
		// The recycler is named after its prefab, such as "CoinRecycler", and starts with count
		// objects.
		return Add<ObjectRecycler>(Obj(prefab.name + "Recycler", parent), r => { r.prefabName = prefab.name; r.prefabToRecycle = prefab; r.ntotalObjectsAtStart = count; });
	}

	static AudioSource Sound(GameObject parent, string clip)
	{
		// The object's name carries the clip name; no clip is set here.
		return Add<AudioSource>(Obj(clip, parent));
	}

	static void TunnelLevel()
	{
		GameObject cameraObject = Obj("Main Camera");
		// The MainCamera tag lets Camera.main find this camera, which Screen reports.
		cameraObject.tag = "MainCamera";
		Add<Camera>(cameraObject);
		CruiseOnPath cruise = Add<CruiseOnPath>(cameraObject, c => c.rollSpeed = 180);
		Add<SetViewPortRect>(cameraObject);
		GameObject ballObject = Obj("Ball", cameraObject);
		ballObject.tag = "Ball";
		// As the camera's child, the ball follows its cruise and roll, 1.5 below it and 2 ahead.
		ballObject.transform.localPosition = new Vector3(0, -1.5f, 2);
		Add<SphereCollider>(ballObject);
		GameObject particles = Obj("Particles", ballObject);
		Add<Ball>(ballObject, b =>
		{
			b.shakeTheBall = Add<ShakeTheBall>(ballObject, s => { s.enabled = false; s.duration = 0.3f; s.amplitude = 0.1f; });
			b.colorParticlesAnimator = Add<ParticleAnimator>(particles);
			Add<ParticleRenderer>(particles, r => r.material = new Material("Particles"));
			// Every colour gets an entry with a white tint and an empty animation.
			b.listBallColorAnimation = Enum.GetValues<ColorsCombining.COLOR>().Select(c => new Ball.BallColorAnimation { color = c, mainTintColor = Color.white, colorAnimation = new Color[0] }).ToList();
		});
		Add<ManageBallSound>(ballObject, m => { m.audioSource = Sound(ballObject, "BALLROLL"); m.audioSource.playOnAwake = true; m.audioSource.loop = true; m.minPitch = 0.8f; m.maxPitch = 1.5f; });

		GameObject hud = Obj("HUD");
		// The same prefab serves GameManager as textSinPrefab and ColorsCombining as
		// scoreCoefPrefab.
		GameObject scoreCoefPrefab = Prefab("ScoreCoef", go =>
		{
			Add<ScoreCoef>(go, s => { s.label = Label(go, "Text"); s.duration = 1; });
			Add<IncreaseGOScale>(go, i => { i.maxScaleCoef = 1; i.duration = 1; });
		});
		Add<GameManager>(Obj("GameManager"), g =>
		{
			g.maxGameDuration = 60;
			g.additionalTime = 5;
			g.timerSpriteText = Label(hud, "Timer");
			g.scoreSpriteText = Label(hud, "Score");
			g.textSinPrefab = scoreCoefPrefab;
			g.cruiseCamera = cruise;
			g.kScoreDistance = 100;
			g.menuInGamePrefab = Prefab("MenuInGame", go =>
			{
				MenuInGame menu = Add<MenuInGame>(go);
				Button(go, "ContinueButton", "Continue", menu, "ContinueButtonHasBeenHit");
				Button(go, "ReplayButton", "Replay", menu, "ReplayButtonHasBeenHit");
				// The music and sound buttons start without labels; their label texts go to the
				// menu to fill in.
				menu.musikText = Button(go, "MusicButton", string.Empty, menu, "MusikButtonHasBeenHit").GetComponentsInChildren<SpriteText>()[0];
				menu.soundText = Button(go, "SoundButton", string.Empty, menu, "SoundButtonHasBeenHit").GetComponentsInChildren<SpriteText>()[0];
				Button(go, "ChangeWorldButton", "Change world", menu, "ChangeWorldButtonHasBeenHit");
				Button(go, "MenuButton", "Menu", menu, "MenuButtonHasBeenHit");
			});
		});
		Add<DoorsPattern>(Obj("DoorsPattern"), d =>
		{
			// The patterns are files pattern1.xml to pattern4.xml under doors.
			d.xmlDoorsPatterns = Enumerable.Range(1, 4).Select(n => Text("doors/pattern" + n + ".xml")).ToArray();
			d.doorsPatternsDifficultyFile = Text("doors/difficulty.txt");
			d.nMaxDoors = 200;
			d.nMaxSgmtsBtw2Patterns = 10;
			d.nMinSgmtsBtw2Patterns = 4;
			d.nSgmtsBtw2PatternsDecRate = 0.02f;
			d.diffBaseIndexIncRate = 0.05f;
			d.diffIndexRangeincRate = 0.02f;
			d.diffMaxIndexRange = 3;
		});
		GameObject tunnelObject = Obj("Tunnel");
		// The tunnel turns −90° about y, and CruiseOnPath.start adds +90°, so the camera looks
		// along the elements' x axis.
		tunnelObject.transform.rotation = Quaternion.Euler(new Vector3(0, -90, 0));
		Add<Tunnel>(tunnelObject, t =>
		{
			t.nElementsAhead = 8;
			t.coinEvery = 2;
			t.bonusColorEvery = 9;
			t.extraTimeEvery = 25;
			t.fourColorsDoorEvery = 14;
			t.speedBonusEvery = 19;
			t.pickupPosition = new Vector3(0.5f, -1.5f, 0);
		});
		// One gem prefab per colour, such as "BonusRed" if that colour exists, scoring 0; the same
		// array feeds the recyclers and ColorsCombining.
		GameObject[] bonusColors = Enum.GetValues<ColorsCombining.COLOR>().Select(c => Pickup<BonusColor>("Bonus" + c, "BonusColor", b => { b.color = c; b.score = 0; })).ToArray();
		GameObject recyclers = Obj("ObjectRecyclerManagement");
		Add<ObjectRecyclerManagement>(recyclers, m =>
		{
			// The door types are cast from the values 1 to 5, with three doors of each.
			m.doorRecyclers = Enumerable.Range(1, 5).Select(t => Recycler(recyclers, Door("Door" + (DoorsPattern.TYPE)t, (DoorsPattern.TYPE)t), 3)).ToArray();
			// Twelve elements are pooled for the eight the tunnel keeps ahead.
			m.elementRecycler = Recycler(recyclers, Prefab("TunnelElement", go => Add<TunnelElement>(go, e => { e.length = 1; e.nSpinePoints = 6; })), 12);
			m.coinRecycler = Recycler(recyclers, Pickup<Coin>("Coin", "Coin", c => c.score = 10), 10);
			// This tag is "XtraTime", unlike the prefab's name.
			m.extraTimeRecycler = Recycler(recyclers, Pickup<ExtraTime>("ExtraTime", "XtraTime", x => x.score = 50), 2);
			m.accelerationRecycler = Recycler(recyclers, Prefab("Acceleration", go => { Add<SphereCollider>(go); Add<BonusAcceleration>(go); }), 2);
			m.decelerationRecycler = Recycler(recyclers, Prefab("Deceleration", go => { Add<SphereCollider>(go); Add<BonusDecceleration>(go); }), 2);
			m.bonusColorRecyclers = bonusColors.Select(b => Recycler(recyclers, b, 2)).ToArray();
		});
		Add<SpeedManager>(Obj("SpeedManager"), s => { s.minSpeed = 1.5f; s.maxSpeed = 2.5f; s.acceleration = 0.1f; s.speedStep = 0.3f; });
		// The gauge's transform is a child of the HUD.
		Add<ShieldJauge>(Obj("ShieldJauge"), s => { s.step = 0.25f; s.jauge = Obj("Jauge", hud).transform; });
		GameObject colors = Obj("ColorsCombining");
		Add<ColorsCombining>(colors, c =>
		{
			c.scoreCoefSpriteText = Label(hud, "ScoreCoef");
			c.scoreCoefPrefab = scoreCoefPrefab;
			// Each colour gets a toggle under ColorsCombining, listed by Screen as "toggle".
			c.buttons = Enum.GetValues<ColorsCombining.COLOR>().Select(color => Add<UIStateToggleBtn>(Obj(color.ToString(), colors))).ToArray();
			c.bonusColorPrefabs = bonusColors;
			c.scoreCoef = 1;
		});
		GameObject sounds = Obj("SoundsManager");
		Add<SoundsManager>(sounds, s =>
		{
			s.sounds = new[] { "BALLTAKECOIN", "BALLHITDOOR", "BALLTAKEGEM", "BALLTAKE4GEMS", "PEOPLEPANIC", "JAUGEFILLSUP", "WRONGCOLOR", "GAMEOVER" }
				.Select(n => new SoundsManager.Sound { name = n, source = Sound(sounds, n) }).ToArray();
			s.music = Sound(sounds, "MUSIC");
		});
		Add<AmbianceManager>(Obj("AmbianceManager"), a =>
		{
			a.tunnelMat = new Material("Tunnel");
			a.porteMat = new Material("Door");
			// Each skybox material is named after its prefab name.
			a.ambiances = new[] { "SkyboxSpace", "SkyboxSunset", "SkyboxNight" }.Select(n => new AmbianceManager.Ambiance { skyboxMatPrefabName = n, skyboxMat = new Material(n) }).ToArray();
		});
		GameObject cameraPub = Obj("CameraPub");
		Add<Camera>(cameraPub);
		GameObject publicity = Obj("Publicity");
		// Every value of CreateQuadMesh.POSITION gets its own band, with a filter and a renderer
		// for the quad.
		foreach (CreateQuadMesh.POSITION position in Enum.GetValues<CreateQuadMesh.POSITION>())
		{
			GameObject band = Obj("Band" + position, publicity);
			Add<MeshFilter>(band);
			Add<MeshRenderer>(band);
			Add<CreateQuadMesh>(band, q => q.position = position);
		}
		Add<Publicity>(publicity, p =>
		{
			p.type = Publicity.TYPE.around;
			p.size = new Publicity.SIZE { relSize = 0.06f, minPix = 10, maxPix = 30 };
			p.delayDuration = 2;
			p.showDuration = 10;
			p.hideDuration = 10;
			p.materialPub = new Material("Publicity");
			p.pixSizeRatio = 1;
			p.texturePub = Art("publicity.png");
			p.repeatBanner = true;
			p.clickableBanner = true;
			// A banner click leads to the stub server's landing page.
			p.url = server + "/garlezo/landing.html?from=band";
		});
		Add<PublicityManager>(Obj("PublicityManager"), p =>
		{
			p.cyclePublicity = true;
			// Each list holds one empty prefab.
			p.ads = new[] { Prefab("pubAd1", go => { }) };
			p.balls = new[] { Prefab("pubBall1", go => { }) };
			p.tunnels = new[] { Prefab("pubTunnel1", go => { }) };
		});
	}
}
