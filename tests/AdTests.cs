// The ad slots: the picture's place in its area, the picture cache and its expiry, the ad server's
// error answers and its silence.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class AdTests
{
	/// <summary>
	/// Reaches Ad's non-public instance ComputeRect by reflection, passing the picture's width and
	/// height and the scale limit. If that method is renamed or its parameters change, GetMethod
	/// gives null and every test using this helper fails.
	/// </summary>
	static Rect ComputeRect(Ad ad, int width, int height, float maxScale)
	{
		return (Rect)typeof(Ad).GetMethod("ComputeRect", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(ad, new object[] { width, height, maxScale });
	}

	[Fact]
	public void PictureIsPlacedInItsAreaForEachPlacementWithinMaxScale()
	{
		Play.Start();
		AdMenu ad = null;
		// The relative rect (0.25, 0.5, 0.5, 0.25) becomes the area (120, 160, 240, 80) on a 480
		// by 320 screen, the width the full-width buttons in the later tests also show.
		Engine.Build(() => ad = Levels.Add<AdMenu>(Levels.Obj("AdMenu"), a => a.preferredRelRect = new Rect(0.25f, 0.5f, 0.5f, 0.25f)));
		Play.Do("run 0.1");
		// The area is (120, 160, 240, 80); a 60x20 picture at most doubled is 120x40.
		string[] expected = { "(180, 180", "(120, 180", "(240, 180", "(180, 160", "(120, 160", "(240, 160", "(180, 200", "(120, 200", "(240, 200" };
		// Each placement's enum value indexes the nine expected origins, so the values must run
		// from 0 to 8 in this order. With the 120 by 40 picture, x is 120 at the left, 120 + (240
		// - 120) / 2 = 180 when centred and 120 + 240 - 120 = 240 at the right; y is 160, 180 or
		// 200 in the same way.
		foreach (Ad.PLACEMENT placement in Enum.GetValues<Ad.PLACEMENT>())
		{
			ad.placement = placement;
			Assert.Equal(expected[(int)placement] + ", 120, 40)", ComputeRect(ad, 60, 20, 2f).ToString());
		}
		// Under a higher limit a 60x40 picture is scaled to fill the area's height.
		ad.placement = Ad.PLACEMENT.CENTER;
		// The 60 by 40 picture could grow 240 / 60 = 4 times across but only 80 / 40 = 2 times
		// down. The smaller factor, 2, is under the limit of 10 and gives 120 by 80, centred at x
		// = 120 + 60 = 180.
		Assert.Equal("(180, 160, 120, 80)", ComputeRect(ad, 60, 40, 10f).ToString());
	}

	[Fact]
	public void PartialRectShrinksAboutTheCentreWithThePartClamped()
	{
		// The centre of (100, 50, 200, 80) is (200, 90). A part of 0.25 gives 50 by 20 about it,
		// so x = 200 - 25 = 175 and y = 90 - 10 = 80. A part of 2 is held to the whole rect, and
		// -1 to an empty rect at the centre.
		Ad.AdInfo info = new Ad.AdInfo(3, 1, Ad.PLACEMENT.CENTER) { pixRect = new Rect(100, 50, 200, 80) };
		Assert.Equal("(175, 80, 50, 20)", info.GetPartialRect(0.25f).ToString());
		Assert.Equal("(100, 50, 200, 80)", info.GetPartialRect(2).ToString());
		Assert.Equal("(200, 90, 0, 0)", info.GetPartialRect(-1).ToString());
	}

	[Fact]
	public void CachedPictureIsNamedAfterTheLastDottedSegmentOfItsUrl()
	{
		Play.ToMenu();
		AdManager manager = AdManager.manager;
		// The expected name drops both ".v2" and ".jpg", and the cached path ends in ".png"
		// whatever the URL's extension. A URL with no dot gives an empty path.
		Assert.Equal("banner", manager.fileNameWithoutExtensionFromOriginalFullPath("http://host/ads/banner.v2.jpg"));
		Assert.Equal(Application.persistentDataPath + "/banner.png", manager.cachedFileFullPath("http://host/ads/banner.v2.jpg"));
		Assert.Equal(string.Empty, manager.cachedFileFullPath("http://host/ads/banner"));
		// A URL without an extension is expected to count as cached. banner.jpg does not, since no
		// banner.png was written; menu.jpg does, since reaching the menu leaves menu.png in the
		// cache.
		Assert.True(manager.fileExistsInCache("http://host/ads/banner"));
		Assert.False(manager.fileExistsInCache("http://host/ads/banner.jpg"));
		Assert.True(manager.fileExistsInCache("http://host/ads/menu.jpg"));
	}

	[Fact]
	public void CachedPictureOlderThanItsDaysIsErasedWithItsDate()
	{
		Play.ToMenu();
		// Writes a one-byte picture. Unless daysAgo is negative, it also stores the picture's date
		// under the same name, as a UTC date in yyyyMMdd form.
		string Cached(string name, int daysAgo)
		{
			string path = Path.Combine(Application.persistentDataPath, name + ".png");
			File.WriteAllBytes(path, new byte[1]);
			if (daysAgo >= 0) PlayerPrefs.SetString(name, DateTime.UtcNow.AddDays(-daysAgo).ToString("yyyyMMdd"));
			return path;
		}
		// Against a limit of 7 days, the 8-day picture is past it and the 7-day one sits exactly
		// on it yet must be kept, so the age test is strict. The undated picture must be kept too.
		string old = Cached("old", 8), lastDay = Cached("lastday", 7), withoutDate = Cached("nodate", -1);
		// The private coroutine is fetched by name through Play.Call and run on the manager; half
		// a second of simulated time lets it finish before the files are checked.
		AdManager.manager.StartCoroutine((IEnumerator)Play.Call(AdManager.manager, "ErasePictureFileIfOldEnough", 7));
		Play.Do("run 0.5");
		Assert.False(File.Exists(old) || PlayerPrefs.HasKey("old"));
		Assert.True(File.Exists(lastDay) && PlayerPrefs.HasKey("lastday"));
		Assert.True(File.Exists(withoutDate));
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "menu.png")));
	}

	// A folder as ad server: the splash answers an error, game over no ad, the menu an ad of text
	// only, then one whose picture fails; each text is a button in the ad's preferred rect.
	[Fact]
	public void ErrorAnswersSkipTheSplashAndTextOnlyAdIsAButton()
	{
		// CreateTempSubdirectory gives a new, uniquely named folder, so answers written by another
		// test can't be read here.
		string folder = Directory.CreateTempSubdirectory("ads").FullName;
		Directory.CreateDirectory(folder + "/ads");
		File.WriteAllText(folder + "/ads/SplashScreen.xml", "<Ad>\n<Error>No ad</Error>\n<Text>Splash</Text>\n</Ad>");
		File.WriteAllText(folder + "/ads/GameOver.xml", "<html>busy</html>");
		File.WriteAllText(folder + "/ads/Menu.xml", "<Ad>\n<ClickURL>http://example.org/more</ClickURL>\n<Text>Play more games</Text>\n</Ad>");
		Play.Start("file://" + folder);
		Play.Do("click English", "run 0.2");
		// Reaching level 2 within 0.2 s means the splash was left at once instead of being held
		// for its display time.
		Assert.True(Application.loadedLevel >= 2);
		Play.Do("run 1");
		Assert.False(GameObject.Find("AdGameOver").GetComponent<AdGameOver>().currAdInfo.isOK);
		// The ad's text is drawn upper-cased on a button spanning (0, 256, 480, 64), so the click
		// at (240, 290) falls inside it and opens the ClickURL.
		Assert.Contains("draw button \"PLAY MORE GAMES\" (0, 256, 480, 64)", Play.Screen);
		Play.Do("click 240 290");
		Assert.Equal("http://example.org/more", Application.openedURLs.Last());
		File.WriteAllText(folder + "/ads/Menu.xml", "<Ad>\n<CreaURL>file://" + folder + "/ads/missing.png</CreaURL>\n<Text>Try caves</Text>\n</Ad>");
		Play.Do("run 31");
		Assert.Contains("draw button \"TRY CAVES\" (0, 256, 480, 64)", Play.Screen);
		Assert.DoesNotContain("draw texture", Play.Screen);
	}

	[Fact]
	public void UnreachableAdServerSkipsTheSplashAndRetriesTheGameAdsLater()
	{
		Play.Start(Play.Unreachable);
		Play.Do("click English", "run 0.2");
		Assert.True(Application.loadedLevel >= 2);
		Assert.NotNull(Play.Requested("/ads/Menu.xml"));
		Assert.NotNull(Play.Requested("/ads/GameOver.xml"));
		// Clearing the list leaves only new requests to check. None by 29.5 s and both by 30.5 s
		// place the retry between those two times.
		WWW.requested.Clear();
		Play.Do("run 29.5");
		Assert.Null(Play.Requested("/ads/"));
		Play.Do("run 1");
		Assert.NotNull(Play.Requested("/ads/Menu.xml"));
		Assert.NotNull(Play.Requested("/ads/GameOver.xml"));
	}

	[Fact]
	public void SilentAdServerHoldsTheSplashUntilItsTimeLimit()
	{
		Play.Start(Play.Silent);
		Play.Do("click English", "run 4.9");
		Assert.Equal(1, Application.loadedLevel);
		Play.Do("run 0.2");
		Assert.True(Application.loadedLevel >= 2);
	}
}
