// The more-games catalogue: its four stored strings, their count check, the menu without a catalogue.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CatalogTests
{
	static string[] Stored()
	{
		// The four keys are read in a fixed order (names, pictures, market links, descriptions),
		// so the arrays below compare position by position.
		return new[] { "NAMES", "URLSPIX", "URLSMARKET", "DESCRIPTIONS" }.Select(key => PlayerPrefs.GetString("CATALOG_" + key)).ToArray();
	}

	[Fact]
	public void CatalogueIsStoredAsFourAlignedStringsAndAnswersWithoutRootAreIgnored()
	{
		Play.ToMenu();
		string pictures = Play.Server.Url + "/catalog/";
		// Each stored string joins its games with '|', and each game holds the same position in
		// all four strings.
		string[] stored = { "Sky Marbles|Cave Runner", pictures + "skymarbles.png|" + pictures + "caverunner.png", "market://details?id=example.skymarbles|market://details?id=example.caverunner", "Roll marbles across floating islands.|Run through caves and dodge the rocks." };
		Assert.Equal(stored, Stored());
		// An answer without the GARLEZO root changes none of the stored strings.
		Play.Call(CatalogManager.manager, "FeedCatalog", "<html>busy</html>");
		Assert.Equal(stored, Stored());
		// A one-game answer replaces all four strings and the in-memory list alike.
		Play.Call(CatalogManager.manager, "FeedCatalog", "<GARLEZO>\n<Game FriendlyName=\"Solo\" UrlPicture=\"" + pictures + "caverunner.png\" UrlMarket=\"market://solo\" Description=\"Alone.\"/>\n</GARLEZO>");
		Assert.Equal(new[] { "Solo", pictures + "caverunner.png", "market://solo", "Alone." }, Stored());
		Assert.Equal("market://solo", CatalogManager.manager.catalog.Single().urlMarket);
	}

	[Fact]
	public void MismatchedCatalogueCountsLeaveTheCurrentList()
	{
		Play.ToMenu();
		List<CatalogManager.CatalogItem> list = CatalogManager.manager.catalog;
		// Three names against two entries in the other strings make the counts disagree, and
		// BuildCatalog is expected to keep the very same list object.
		PlayerPrefs.SetString("CATALOG_NAMES", "A|B|C");
		CatalogManager.manager.SendMessage("BuildCatalog");
		Assert.Same(list, CatalogManager.manager.catalog);
	}

	[Fact]
	public void WithoutCatalogueMoreGamesDoesNothingUntilOneIsStored()
	{
		// With fresh data and no server, no catalogue is stored, so More games leaves the main
		// panel shown. The same-data menu with the server then stores one, which the unreachable
		// run after it reads back.
		Play.ToMenu(Play.Unreachable);
		Assert.False(CatalogManager.manager.canDisplayCatalog);
		Play.Do("tap MoreGamesButton");
		Assert.Contains("panel MainPanel", Play.Screen);
		Play.ToMenu(sameData: true);
		Play.ToMenu(Play.Unreachable, sameData: true);
		Play.Do("tap MoreGamesButton");
		Assert.Contains("panel MoreGamesPanel", Play.Screen);
		Assert.Contains("item GameItem(Clone) \"Roll marbles across floating islands.\"", Play.Screen);
	}
}
