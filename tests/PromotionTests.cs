// The promotion service: its requests' error answers, its texts per subscriber state, the direct
// menu button, late scores and the remote top scores.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class PromotionTests
{
	/// <summary>
	/// This is the menu button line as the screen prints it, with the button's "Win prizes" text.
	/// </summary>
	const string MenuButtonWithOfflineText = "button GarlezoMenuButton(Clone) \"Win prizes\"\n";

	// The stub server's answers copied to a folder, given as a file:// server.
	static string Folder()
	{
		string www = Levels.Find("stubs/server/www"), folder = Directory.CreateTempSubdirectory("server").FullName;
		foreach (string file in Directory.GetFiles(www, "*", SearchOption.AllDirectories))
		{
			string copy = Path.Combine(folder, Path.GetRelativePath(www, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			if (file.EndsWith(".png")) File.Copy(file, copy);
			else File.WriteAllText(copy, File.ReadAllText(file).Replace("{HOST}", "file://" + folder));
		}
		return folder;
	}

	/// <summary>
	/// Overwriting one answer before reaching the menu lets a test break a single reply while every
	/// other reply stays good.
	/// </summary>
	static void ToMenuAnswering(string folder, string file, string answer)
	{
		File.WriteAllText(Path.Combine(folder, file), answer);
		Play.ToMenu("file://" + folder);
	}

	[Fact]
	public void FailingAccessKeepsTheOfflineTextsAndStillShowsTheMenuButton()
	{
		// The three cases are an HTML page, a well-formed access reply carrying version 2, and
		// null, which stands for no server at all.
		string[] answers = { "<html>busy</html>", "<GARLEZO>\n<Version>2</Version>\n<UrlConfig>file:///config.xml?</UrlConfig>\n</GARLEZO>", null };
		string[] screens = answers.Select(answer =>
		{
			if (answer == null) Play.ToMenu(Play.Unreachable);
			else ToMenuAnswering(Folder(), "garlezo/access.xml", answer);
			Assert.False(GarlezoManager.manager.activateGarlezo);
			Assert.Null(Play.Requested("garlezo/config.xml"));
			// In each case the offline popup text is stored with its {0} to {2} slots unfilled.
			Assert.Equal("Big contest!{0}Your best scores can win prizes.{1}Connect to the internet{2}to take part.", PlayerPrefs.GetString("TextOfflinePopupMenu"));
			return Play.Screen;
		}).ToArray();
		Assert.Contains(MenuButtonWithOfflineText, screens[0]);
		// Only version 1 activates the service; another version leaves the button away.
		Assert.DoesNotContain("GarlezoMenuButton", screens[1]);
		Assert.Contains(MenuButtonWithOfflineText, screens[2]);
	}

	[Fact]
	public void FailingConfigInfosAndSocialAnswersStillLetTheMenuButtonShow()
	{
		string folder = Folder();
		// Two replies are broken at once: infos.xml is deleted and the social config is answered
		// with HTML.
		File.Delete(Path.Combine(folder, "garlezo/infos.xml"));
		ToMenuAnswering(folder, "social/config.xml", "<html>busy</html>");
		// infos.xml is still requested, but nothing from it is stored, since index 0 is never
		// written.
		Assert.NotNull(Play.Requested("infos.xml"));
		Assert.False(PlayerPrefs.HasKey("INFOSKLOOB_0"));
		Assert.Contains("button GarlezoMenuButton(Clone) \"Win prizes\"\n", Play.Screen);
		Assert.DoesNotContain("FacebookButton", Play.Screen);
		// A failing config after a good access falls back to the offline texts.
		ToMenuAnswering(Folder(), "garlezo/config.xml", "<html>busy</html>");
		Assert.False(GarlezoManager.manager.activateGarlezo);
		Assert.Null(Play.Requested("infos.xml"));
		Assert.Contains(MenuButtonWithOfflineText, Play.Screen);
	}

	[Fact]
	public void FailingScoreIsKeptSignedAndSentAtTheNextStart()
	{
		Play.ToRun();
		// Pointing the score URL at an address where nothing listens makes the score request of
		// this run fail.
		GarlezoManager.manager.urlGarlezoScoreRequest = Play.Unreachable + "/garlezo/score.xml?";
		Play.Do("run 60");
		string late = PlayerPrefs.GetString("LATESCORE_0"), udid = iPhoneSettings.uniqueIdentifier, mode = GameManager.manager.mode;
		// The score is rounded down to tens (5437 would give 5430), and the fields appear in this
		// fixed order before time.
		Assert.StartsWith("platform=iPhone&game=Tunnel&version=1.0&lang=EN&udid=" + udid + "&mode=" + mode + "&difficulty=none&score=" + GameManager.manager.score / 10 * 10 + "&time=", late);
		// Splitting on '&' and then '=' works only while no value contains either character.
		var values = late.Split('&').Select(pair => pair.Split('=')).ToDictionary(pair => pair[0], pair => pair[1]);
		Assert.StartsWith(DateTime.UtcNow.ToString("yyyyMMdd"), values["date"]);
		// The hash is the uppercase-hex MD5 of the device id, mode, difficulty, score, time, date
		// and key joined with '_'.
		Assert.Equal(Play.Md5(string.Join("_", udid, mode, "none", values["score"], values["time"], values["date"], "garlezo-key")), values["hash"]);
		Play.ToMenu(sameData: true);
		// At the next start the stored query is appended unchanged to the reachable server's score
		// URL, and the key is then removed.
		Assert.Equal(Play.Server.Url + "/garlezo/score.xml?" + late, Play.Requested("score.xml"));
		Assert.False(PlayerPrefs.HasKey("LATESCORE_0"));
	}

	[Fact]
	public void PromotionTextsFollowTheSubscriberState()
	{
		Play.ToMenu();
		GarlezoManager garlezo = GarlezoManager.manager;
		string Texts()
		{
			// The four texts are the menu popup, the last line of the game-over popup, the play
			// popup, which is not public and so is called by reflection, and the menu button's
			// text.
			return string.Join("|", garlezo.MenuPopupContent(), garlezo.GameOverPopupContent().Split('\n').Last(), Play.Call(garlezo, "PlayPopupContent"), garlezo.MenuButtonContent().text);
		}
		Assert.Equal("Join the contest and win prizes with your best scores.|Join the contest to win prizes with this score.|Join the contest before you play and win prizes.|Win prizes", Texts());
		// Setting the private subscriber field is the only step that switches the texts to their
		// subscriber forms.
		typeof(GarlezoManager).GetField("subscriber", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(garlezo, true);
		Assert.Equal("You take part in the contest. See your prizes on the promotion page.|Your score is entered in the contest.|Good luck in the contest!|My prizes", Texts());
		garlezo.activateGarlezo = false;
		// With the service off, the menu popup is the stored offline text with '\n' placed in its
		// {0} to {2} slots.
		Assert.Equal("Big contest!\nYour best scores can win prizes.\nConnect to the internet\nto take part.|Connect to the internet to enter your scores in the contest.|Win prizes while playing!\nConnect to the internet\nto take part in the contest.\nGood luck!|Win prizes", Texts());
	}

	[Fact]
	public void DirectButtonMenuToGarlezoOpensTheLandingPageFromTheMenuButton()
	{
		string folder = Folder(), config = Path.Combine(folder, "garlezo/config.xml");
		// The config is edited so DirectButtonMenuToGarlezo reads 1 instead of 0; everything else
		// in it stays the same.
		ToMenuAnswering(folder, "garlezo/config.xml", File.ReadAllText(config).Replace(">0</DirectButtonMenuToGarlezo>", ">1</DirectButtonMenuToGarlezo>"));
		Play.Do("tap GarlezoMenuButton(Clone)");
		Assert.Contains("text Text \"Opening the promotion page... Please wait\"", Play.Screen);
		// The tap shows the waiting text and skips the popup, then the landing page opens within
		// 0.3 seconds.
		Assert.DoesNotContain("Join the contest", Play.Screen);
		Play.Do("run 0.3");
		Assert.Equal("file://" + folder + "/garlezo/landing.html", Application.openedURLs.Last());
	}

	[Fact]
	public void RemotePlayerWithoutNameIsNumberedAndOldScoresAreClearedAtStart()
	{
		Play.ToMenu();
		// A stale entry is placed at index 3, beyond the range a new reply fills first.
		PlayerPrefs.SetString("INFOSKLOOB_3", "Old|1");
		Play.ToMenu(Play.Unreachable, sameData: true);
		// Every index from 0 to 3 is gone after the restart, even though the server was
		// unreachable, so the clearing does not wait for a reply.
		Assert.DoesNotContain(Enumerable.Range(0, 4), index => PlayerPrefs.HasKey("INFOSKLOOB_" + index));
		GarlezoManager.manager.SendMessage("UpdateInfosGarlezo", "<GARLEZO>\n<Player Name=\"Zoe\" Score=\"12000\"/>\n<Player Name=\"\" Score=\"500\"/>\n</GARLEZO>");
		// The nameless second player is stored at index 1 as "player2", which is its 1-based
		// position, followed by its score.
		Assert.Equal("player2|500", PlayerPrefs.GetString("INFOSKLOOB_1"));
	}
}
