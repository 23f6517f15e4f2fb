// The game's own text handling: the XML parser, the web page's query, the language texts, and the
// tracking requests' failing and odd replies.
using System;
using System.Linq;
using TinyXmlParser;
using UnityEngine;
using Xunit;

public class ParsingTests
{
	[Fact]
	public void XmlParserReadsAttributesChildrenAndRawTextAndKeepsCommentsAsEmptyNodes()
	{
		XmlDocument document = new XmlDocument();
		document.LoadXml("<?xml version=\"1.0\"?>\n<ROOT a=\"1\" b=\"two\"><ITEM x=\"3\"/><!-- note --><GROUP><LEAF>text</LEAF></GROUP></ROOT>");
		XmlNode root = document.FirstChild;
		Assert.Single(document.ChildNodes);
		Assert.Equal("ROOT", root.Name);
		Assert.Equal("1", root.Attributes["a"]);
		Assert.Equal("two", root.Attributes["b"]);
		// Children keep their document order, so the comment between ITEM and GROUP appears as the
		// middle entry, with an empty name.
		Assert.Equal(new[] { "ITEM", "", "GROUP" }, root.ChildNodes.Select(node => node.Name));
		Assert.Equal("3", root["ITEM"].Attributes["x"]);
		Assert.Empty(root["ITEM"].ChildNodes);
		Assert.Null(root.ChildNodes[1].Text);
		Assert.Empty(root.ChildNodes[1].Attributes);
		// An element's Text is its raw inner markup, with child tags and comments kept verbatim,
		// rather than the joined text of its descendants; only a leaf such as LEAF yields plain
		// content.
		Assert.Equal("<ITEM x=\"3\"/><!-- note --><GROUP><LEAF>text</LEAF></GROUP>", root.Text);
		Assert.Equal("<LEAF>text</LEAF>", root["GROUP"].Text);
		Assert.Equal("text", root["GROUP"]["LEAF"].Text);
		// LoadXml throws a plain Exception when anything, even a single space, comes before the
		// first tag, so the markup must begin at the very first character.
		Assert.Throws<Exception>(() => new XmlDocument().LoadXml(" <ROOT/>"));
		// A value in single quotes is not read, and the parse goes on.
		XmlDocument quoted = new XmlDocument();
		// The parse runs on a background thread, so if it did not return, the five-second Join
		// would make the test fail instead of hang, and IsBackground keeps such a thread from
		// holding the process open.
		System.Threading.Thread parse = new System.Threading.Thread(() => quoted.LoadXml("<ROOT a='1'><LEAF>text</LEAF></ROOT>")) { IsBackground = true };
		parse.Start();
		Assert.True(parse.Join(5000));
		// Even with the single-quoted attribute skipped, the child element is still reached with
		// its text.
		Assert.Equal("text", quoted.FirstChild["LEAF"].Text);
	}

	[Fact]
	public void WebPageQueryKeepsWellFormedPairsOfTheLastAddressOnly()
	{
		Play.Start();
		URLObj page = null;
		// The page object is made inside the build callback and handed out through the captured
		// local, so it exists before the query is set.
		UnityEngine.Engine.Build(() => page = Levels.Add<URLObj>(Levels.Obj("Page")));
		// The query mixes every case: a plain pair, a bare name with no '=', level given twice,
		// and a pair with two '=' signs.
		page.SetMyURL("http://example.org/page?player=Ann&flag&level=2&a=b=c&level=3");
		Assert.Equal("Ann", Play.Call(page, "GetParameter", "player"));
		// When a name repeats, the last pair wins, so level=2 then level=3 reads 3.
		Assert.Equal("3", Play.Call(page, "GetParameter", "level"));
		// A bare name, a pair with more than one '=', and an absent name all read as an empty
		// string, never null.
		Assert.Equal(string.Empty, Play.Call(page, "GetParameter", "flag"));
		Assert.Equal(string.Empty, Play.Call(page, "GetParameter", "a"));
		Assert.Equal(string.Empty, Play.Call(page, "GetParameter", "missing"));
		// Setting an address with no query drops the pairs read from the earlier address.
		page.SetMyURL("http://example.org/page");
		Assert.Equal("http://example.org/page", page.webPageURL);
		Assert.Equal(string.Empty, Play.Call(page, "GetParameter", "player"));
	}

	[Fact]
	public void LanguageTextsFollowTheChosenLanguageWithoutAccents()
	{
		Play.Start();
		// Accents are stripped letter for letter: ë, é and è become e, à and â become a, ç becomes
		// c and ê becomes e, while spaces and punctuation stay.
		Assert.Equal("Noel a Orleans, garcon deja pret", LANG.manager.RemoveSpecialCharacters("Noël à Orléans, garçon déjà prêt"));
		LANG.manager.SetLanguage(LANG.LANGUAGE.FR);
		Assert.Equal(LANG.LANGUAGE.FR, LANG.manager.lang);
		Assert.Equal("Nom deja pris", LANG.manager.TEXT("NAME_ALREADY_TAKEN"));
		LANG.manager.SetLanguage(LANG.LANGUAGE.EN);
		Assert.Equal("Name already taken", LANG.manager.TEXT("NAME_ALREADY_TAKEN"));
		// Casting 7 to the enum sets the language back to EN, as the next two asserts show.
		LANG.manager.SetLanguage((LANG.LANGUAGE)7);
		Assert.Equal(LANG.LANGUAGE.EN, LANG.manager.lang);
		Assert.Equal("Empty name", LANG.manager.TEXT("EMPTY_NAME"));
		// An unknown key yields null, neither the key itself nor an empty string.
		Assert.Null(LANG.manager.TEXT("NO_SUCH_TEXT"));
	}

	[Fact]
	public void AppsteurThatFailsSetsNoFlagAndIsSentAgainAtTheNextStart()
	{
		Play.ToMenu();
		PlayerPrefs.DeleteKey("APPSTEUR");
		// The component gets its id, a tracking URL with two format slots and its key before it
		// wakes; the URL names missing.txt, a request this test expects to fail.
		UnityEngine.Engine.Build(() => Levels.Add<Appsteur>(Levels.Obj("Appsteur"), appsteur => { appsteur.appID = "tunnel"; appsteur.AppSteur_TrackingURL = Play.Server.Url + "/track/missing.txt?data={0}&sign={1}"; appsteur.AppSteur_Key = "appsteur-key"; }));
		Play.Do("run 0.5");
		Assert.NotNull(Play.Requested("/track/missing.txt?data="));
		// No APPSTEUR key after a failed request is what makes the report be sent again at the
		// next start.
		Assert.False(PlayerPrefs.HasKey("APPSTEUR"));
		// The object removes itself even though the request failed.
		Assert.Null(GameObject.Find("Appsteur"));
		// The next start sends again only the report that failed.
		Play.ToMenu(sameData: true);
		Assert.NotNull(Play.Requested("/track/appsteur.txt?data="));
		Assert.Null(Play.Requested("/track/advip.txt"));
	}

	[Fact]
	public void AdVipPassesAnOddTrackingReplyOnEmptyAndAFailingOneIsSentAgainAtTheNextStart()
	{
		Play.ToMenu();
		string udid = iPhoneSettings.uniqueIdentifier;
		PlayerPrefs.DeleteKey("ADVIP");
		// A tracking reply that is neither "true" nor "false" is passed on empty.
		UnityEngine.Engine.Build(() => Levels.Add<AdVip>(Levels.Obj("AdVipOther"), adVip =>
		{
			// The tracking URL reuses appsteur.txt, whose reply the test relies on being neither
			// "true" nor "false".
			adVip.AdVip_TrackingURL = Play.Server.Url + "/track/appsteur.txt?app={0}&udid={1}&ref={2}";
			adVip.urlGarlezoPartnerRequest = Play.Server.Url + "/garlezo/partner.xml?";
			// Only slots 7, 9 and 10 are used here, which place the device id, the tracking reply
			// and the hash in the partner request.
			adVip.formatStringParametersPartnerRequest = "udid={7}&reply={9}&hash={10}";
			adVip.hmacMd5Key = "advip-key";
		}));
		Play.Do("run 0.5");
		// Tracing the expected request: the reply slot stays empty, and the hash is the MD5 of the
		// device id followed by "__ADVIP:" and the key; Play.Md5 gives uppercase hex, hence
		// ToLower.
		Assert.EndsWith("partner.xml?udid=" + udid + "&reply=&hash=" + Play.Md5(udid + "__ADVIP:advip-key").ToLower(), Play.Requested("partner.xml"));
		Assert.Equal(1, PlayerPrefs.GetInt("ADVIP"));
		// Clearing the request log keeps the later Requested lookups from finding the first
		// object's partner request.
		WWW.requested.Clear();
		PlayerPrefs.DeleteKey("ADVIP");
		// The second object only overrides the tracking URL, pointing it at missing.txt, so its
		// tracking request fails and no partner request follows.
		UnityEngine.Engine.Build(() => Levels.Add<AdVip>(Levels.Obj("AdVipFailing"), adVip => adVip.AdVip_TrackingURL = Play.Server.Url + "/track/missing.txt?app={0}&udid={1}&ref={2}"));
		Play.Do("run 0.5");
		Assert.Null(Play.Requested("partner.xml"));
		Assert.False(PlayerPrefs.HasKey("ADVIP"));
		Assert.Null(GameObject.Find("AdVipFailing"));
		// Restarting with the same data folder is what lets the missing ADVIP key cause a resend.
		Play.ToMenu(sameData: true);
		Assert.NotNull(Play.Requested("/track/advip.txt"));
		Assert.Null(Play.Requested("/track/appsteur.txt"));
	}
}
