// One test for each job of the game, driven through the player's levels as a person's input does.
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

public class JobTests
{
	[Fact]
	public void ChoosingEnglishShowsTheWaitMessageAndOpensTheSplash()
	{
		Play.Start();
		Assert.Contains("button \"English\" [flag_en.png]", Play.Screen);
		// Choosing English must set the language, show the wait text at once and load level 1
		// within 0.05 s.
		Play.Do("click English");
		Assert.Equal(LANG.LANGUAGE.EN, LANG.manager.lang);
		Assert.Contains("text Text \"Opening the game... Please wait\"", Play.Screen);
		Play.Do("run 0.05");
		Assert.Equal(1, Application.loadedLevel);
	}

	[Fact]
	public void SplashAdShowsForItsTimeThenTheGameAdsAreRequested()
	{
		Play.Start();
		// The 300 by 200 splash picture sits at (90, 60), centred on the 480 by 320 screen: (480 -
		// 300) / 2 = 90 and (320 - 200) / 2 = 60.
		Play.Do("click English", "run 1");
		Assert.Equal("Intersticiel", Application.loadedLevelName);
		Assert.Contains("draw texture \"\" [splash.png] (90, 60, 300, 200)", Play.Screen);
		// Both game ads are asked for while the splash shows, each with app=tunnel in its query.
		Assert.NotNull(Play.Requested("/ads/Menu.xml?app=tunnel"));
		Assert.NotNull(Play.Requested("/ads/GameOver.xml?app=tunnel"));
		// Another 1.3 s, 2.3 s in all, passes the splash's display time, and by then the menu ad's
		// picture is cached as menu.png.
		Play.Do("run 1.3");
		Assert.True(Application.loadedLevel >= 2, "gone on after DispTime");
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "menu.png")));
	}

	[Fact]
	public void PromotionServiceGivesItsConfigAndTopScores()
	{
		Play.ToMenu();
		// The same hash, the MD5 of the udid followed by "_garlezo-key", must sign both the access
		// and the config requests.
		string udid = iPhoneSettings.uniqueIdentifier, hash = Play.Md5(udid + "_garlezo-key");
		Assert.EndsWith("/garlezo/access.xml?platform=iPhone&game=Tunnel&version=1.0&lang=EN&udid=" + udid + "&hash=" + hash, Play.Requested("access.xml"));
		Assert.Contains("&players=0&hash=" + hash, Play.Requested("config.xml"));
		Assert.NotNull(Play.Requested("infos.xml"));
		// The offline text, the landing page and the top remote score (stored as name|score) come
		// from the promotion service's answers.
		Assert.Equal("Connect to the internet to enter your scores in the contest.", PlayerPrefs.GetString("TextOfflineGameOver"));
		Assert.Equal(Play.Server.Url + "/garlezo/landing.html", GarlezoManager.manager.urlGarlezoLandingPage);
		Assert.Equal("Zoe|12000", PlayerPrefs.GetString("INFOSKLOOB_0"));
		Assert.Contains("button GarlezoMenuButton(Clone) \"Win prizes\"\n", Play.Screen);
	}

	[Fact]
	public void NewPlayerIsListedAndSeesTheTutorialOnlyOnce()
	{
		Play.ToMenu();
		// The first tap on a new player shows the tutorial text before the run.
		Play.AddPlayer("Ann");
		Assert.Contains("item PlayerItem(Clone) \"Ann\"", Play.Screen);
		Play.Do("tap Ann");
		Assert.Contains("text Text \"Fly through the doors, take coins and colours\"", Play.Screen);
		Play.Do("tap PlayButton", "run 0.2");
		Assert.Equal("Tunnel", Application.loadedLevelName);
		// After the back button and the menu, Play and the same player must lead straight back to
		// the Tunnel level with no tutorial.
		Play.Do("send GameManager BackButtonHasBeenHit", "tap MenuButton", "run 0.2", "tap PlayButton", "tap Ann", "run 0.2");
		Assert.Equal("Tunnel", Application.loadedLevelName);
	}

	[Fact]
	public void ScoresPanelMergesRemoteAndLocalScoresHighestFirst()
	{
		Play.ToRun();
		Play.Do("run 60");
		// The shown score is rounded down to tens, so 12345 would read 12340.
		string ann = "Ann " + GameManager.manager.score / 10 * 10;
		Play.Do("tap MenuButton", "run 0.1", "tap ScoresButton");
		// Each score item's text is taken from between its first pair of quotes. Remote scores
		// carry (K), and all items must come highest first by their last number.
		string[] items = Play.Screen.Split('\n').Where(l => l.StartsWith("item ScoreItem")).Select(l => l.Split('"')[1]).ToArray();
		Assert.Equal(new[] { "Zoe (K) 12000", "Hugo (K) 9500", "Lina (K) 7200", ann }.OrderByDescending(item => int.Parse(item.Split(' ').Last())), items);
	}

	[Fact]
	public void MoreGamesListsTheGamesWithPicturesAndOpensTheirMarket()
	{
		Play.ToMenu();
		// Reaching the menu caches the catalogue pictures; the second menu on the same data then
		// lists the games with them.
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "caverunner.png")));
		Play.ToMenu(sameData: true);
		Play.Do("tap MoreGamesButton");
		Assert.Contains("item GameItem(Clone) \"Run through caves and dodge the rocks.\" [caverunner.png]", Play.Screen);
		Play.Do("tap caves");
		Assert.Equal("market://details?id=example.caverunner", Application.openedURLs.Last());
		// The popup shows one game as a button whose text ends in "  Click here", and clicking its
		// words opens that game's market link.
		CatalogManager.manager.OpenCatalogPopup();
		Play.Do("run 0.1", "click floating islands");
		Assert.Contains("draw button \"Roll marbles across floating islands.  Click here\" [skymarbles.png]", Play.Screen);
		Assert.Equal("market://details?id=example.skymarbles", Application.openedURLs.Last());
	}

	[Fact]
	public void PromotionButtonOpensItsPopupAndTheLandingPage()
	{
		Play.ToMenu();
		// The menu's promotion popup opens the landing page, while the popup opened before play
		// adds from=play to it.
		Play.Do("tap GarlezoMenuButton(Clone)");
		Assert.Contains("text Text \"Join the contest and win prizes with your best scores.\"", Play.Screen);
		Play.Do("tap GarlezoButton", "run 0.4");
		Assert.Equal(Play.Server.Url + "/garlezo/landing.html", Application.openedURLs.Last());
		GarlezoManager.manager.OpenPlayPopup();
		Play.Do("run 0.1", "tap MenuButton");
		Assert.Contains("text Text \"Join the contest before you play and win prizes.\"", Play.Screen);
		Play.Do("tap GarlezoButton", "run 0.4");
		Assert.Equal(Play.Server.Url + "/garlezo/landing.html?from=play", Application.openedURLs.Last());
	}

	[Fact]
	public void RunHitsCoinsDoorsColoursAndExtraTime()
	{
		Play.ToRun();
		// The run starts with 60 on the timer and the ball's sound playing.
		Assert.Contains("text Timer \"60\"", Play.Screen);
		int score = GameManager.manager.score;
		float timer = GameManager.manager.gameTimer;
		Assert.True(Ball.manager.GetComponent<ManageBallSound>().audioSource.isPlaying);
		Play.Do("run 12");
		// In 12 s the score must grow by over 200. The timer must have lost under 8 of those 12 s,
		// so at least 4 s of extra time was gained.
		Assert.True(GameManager.manager.score > score + 200);
		Assert.True(GameManager.manager.gameTimer > timer - 12 + 4, "an extra time was taken");
		Assert.Contains(ColorsCombining.manager.buttons, b => b.StateName == "on");
		Play.Do("run 14");
		// After 14 more seconds the shield must be below 1 (shown as 0.75), and the score text
		// shows the score rounded down to tens.
		Assert.True(ShieldJauge.manager.ShieldValue < 1);
		Assert.Contains("shield 0.75", Play.Screen);
		Assert.Contains("text Score \"" + GameManager.manager.score / 10 * 10 + "\"", Play.Screen);
	}

	[Fact]
	public void GameOverSavesTheSignedScoreAndSendsIt()
	{
		Play.ToRun();
		// A 60 s run uses up the timer and must end in game over.
		Play.Do("run 60");
		Assert.Equal(GameManager.STEPS.gameOver, GameManager.manager.step);
		int saved = GameManager.manager.score / 10 * 10;
		Assert.Contains("text Text \"Game Over / Your score : " + saved + " / Join the contest to win prizes with this score.\"", Play.Screen);
		Assert.Equal(saved, PlayerPrefs.GetInt("BESTSCORE_Ann_none"));
		Assert.Equal(saved, PlayersManager.manager.currentPlayerBestScore);
		// The score request carries the saved score, and its answer 0.1 s later sets the online
		// game-over text.
		Assert.Contains("&score=" + saved + "&", Play.Requested("score.xml"));
		Play.Do("run 0.1");
		Assert.Equal("Score sent. Join the contest to win prizes with it.", PlayerPrefs.GetString("TextOnlineNonSubscriberGameOver"));
		// Replay must start a new run. A second full run followed by the menu button must reach
		// the Menu level with no engine error logged on the way.
		Play.Do("tap ReplayButton");
		Assert.Equal(GameManager.STEPS.run, GameManager.manager.step);
		Play.Do("run 60", "tap MenuButton", "run 0.1");
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void InGameMenuTogglesMusicAndSoundAndChangesWorld()
	{
		Play.ToRun();
		// The back button pauses: the timer stays still over a 1 s run while the music and sound
		// buttons turn both off.
		Play.Do("send GameManager BackButtonHasBeenHit");
		float timer = GameManager.manager.gameTimer;
		Play.Do("tap MusicButton", "tap SoundButton", "run 1");
		Assert.Equal(timer, GameManager.manager.gameTimer);
		Assert.Contains("button MusicButton \"Music: off\"", Play.Screen);
		Assert.Contains("button SoundButton \"Sound: off\"", Play.Screen);
		Assert.False(SoundsManager.manager.music.isPlaying);
		// Turning music back on plays it again, and Change world must switch to the sunset skybox;
		// Continue then lets the timer run down again.
		Play.Do("tap MusicButton", "tap ChangeWorldButton");
		Assert.True(SoundsManager.manager.music.isPlaying);
		Assert.Contains("skybox SkyboxSunset\n", Play.Screen);
		Play.Do("tap ContinueButton", "run 1");
		Assert.True(GameManager.manager.gameTimer < timer);
		Play.Do("send GameManager BackButtonHasBeenHit", "tap MenuButton", "run 0.1");
		Assert.Equal("Menu", Application.loadedLevelName);
	}

	[Fact]
	public void MenuAdIsDrawnRefreshedAndOpensItsLink()
	{
		Play.ToMenu();
		// The menu ad's picture sits at (80, 270, 320, 50), so the click at (200, 290) lands
		// inside it. The "menu" key holds the 8-character yyyyMMdd date of the cached picture.
		Assert.Contains("draw texture \"\" [menu.png] (80, 270, 320, 50)", Play.Screen);
		Assert.Equal(8, PlayerPrefs.GetString("menu").Length);
		Play.Do("click 200 290");
		Assert.Equal(Play.Server.Url + "/ads/click-menu.html", Application.openedURLs.Last());
		WWW.requested.Clear();
		// A minute later the menu ad must have been asked for again.
		Play.Do("run 60");
		Assert.NotNull(Play.Requested("/ads/Menu.xml"));
	}

	[Fact]
	public void FacebookShareLogsInAndPostsTheScores()
	{
		Play.ToMenu();
		// The Facebook button logs in and fills in the user's name and a message with the best and
		// latest scores, both 0 on fresh data.
		Play.Do("tap FacebookButton(Clone)");
		Assert.Contains("text UserName \"Ann Example\"", Play.Screen);
		Assert.Contains("text Message \"My best score is 0, my latest score is 0.\"", Play.Screen);
		Assert.Contains("button LogoutButton", Play.Screen);
		// The typed text is posted with Send, and logging out must clear the logged-in flag.
		Play.Do("type Great run", "tap SendButton", "run 0.1");
		Assert.Contains("text Text \"Posted on your wall\"", Play.Screen);
		Play.Do("tap FacebookButton(Clone)", "tap LogoutButton");
		Assert.False(SocialNetManager.manager.isFacebookLoggedIn);
	}

	[Fact]
	public void InstallTrackingReportsOnceAndSetsItsFlags()
	{
		Play.ToMenu();
		Assert.Equal(1, PlayerPrefs.GetInt("APPSTEUR"));
		Assert.Equal(1, PlayerPrefs.GetInt("ADVIP"));
		// Appsteur's report and signature travel as URL-encoded base64.
		string report = WWW.requested.Single(url => url.Contains("/track/appsteur.txt?data="));
		Assert.Matches("data=[A-Za-z0-9%]+&sign=[A-Za-z0-9%]+$", report);
		// Each query value is URL-unescaped, then base64-decoded. data[0] is the report and
		// data[1] its signature, the lower-case MD5 of the report followed by ":appsteur-key".
		string[] data = report.Split('?')[1].Split('&').Select(pair => Encoding.UTF8.GetString(Convert.FromBase64String(Uri.UnescapeDataString(pair.Split('=', 2)[1])))).ToArray();
		string udid = iPhoneSettings.uniqueIdentifier;
		Assert.Equal("&udid=" + udid + "&app_id=tunnel&model=iPhone&version=4.3", data[0]);
		Assert.Equal(Play.Md5(data[0] + ":appsteur-key").ToLower(), data[1]);
		Assert.Equal(Play.Server.Url + "/track/advip.txt?app=tunnel&udid=" + udid + "&ref=garlezo", Play.Requested("/track/advip.txt"));
		// The partner request is signed with the lower-case MD5 of the udid, "_true_ADVIP" and
		// ":advip-key".
		Assert.EndsWith("/garlezo/partner.xml?platform=iPhone&game=Tunnel&version=1.0&lang=EN&udid=" + udid + "&partner=ADVIP&reply=true&hash=" + Play.Md5(udid + "_true_ADVIP:advip-key").ToLower(), Play.Requested("partner.xml"));
		Assert.Null(GameObject.Find("Appsteur"));
		// A second start on the same data must send no tracking request, so each install reports
		// only once.
		Play.ToMenu(sameData: true);
		Assert.Null(Play.Requested("/track/"));
	}

	[Fact]
	public void PublicityBandsLeaveRoomAndOpenTheirLink()
	{
		Play.ToRun();
		// The run asks for the band's text and places the pubTunnel1 band.
		Assert.NotNull(Play.Requested("/pub/pubAd1.txt"));
		Assert.NotNull(GameObject.Find("pubTunnel1(Clone)"));
		Play.Do("run 5");
		Rect rect = Camera.main.pixelRect;
		// After 5 s the camera's pixel rect starts over 10 px in and is more than 20 px narrower
		// than the screen, leaving room for the bands.
		Assert.True(rect.x > 10 && rect.width < Screen.width - 20);
		// A click close to the screen's edge hits a band and opens the landing page with
		// from=band.
		Play.Do("click 240 5");
		Assert.Equal(Play.Server.Url + "/garlezo/landing.html?from=band", Application.openedURLs.Last());
	}

	[Fact]
	public void PushRegistrationResultsAreRecorded()
	{
		Play.ToMenu();
		// Sent by name to EtceteraManager, the success and the failure must land in two separate
		// statuses.
		Play.Do("send EtceteraManager remoteRegistrationDidSucceed device-token", "send EtceteraManager urbanAirshipRegistrationDidFail offline");
		Assert.Equal(UrbanAirship.STATUS.success, UrbanAirship.manager.resultRegistration);
		Assert.Equal(UrbanAirship.STATUS.fail, UrbanAirship.manager.resultUA);
	}

	[Fact]
	public void WebPageParametersAreKeptAndShown()
	{
		Play.ToMenu();
		URLObj.manager.debugMode = true;
		// In debug mode the object draws its URL and UDID as labels, and the player parameter is
		// read from the query of the URL set here.
		Play.Do("send URLObj SetMyURL http://example.org/page?player=Ann&level=2", "send URLObj SetUDID abc");
		Assert.Equal("Ann", Play.Call(URLObj.manager, "GetParameter", "player"));
		Assert.Contains("draw label \"webPageURL: http://example.org/page?player=Ann&level=2\"", Play.Screen);
		Assert.Contains("draw label \"UDID: abc\"", Play.Screen);
	}
}
