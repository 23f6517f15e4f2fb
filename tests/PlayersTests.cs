// The local players: the New player dialog's checks and the signed scores kept per player and
// difficulty.
using UnityEngine;
using Xunit;

public class PlayersTests
{
	/// <summary>
	/// This types into the already open dialog, confirms, and returns the screen so the caller can
	/// read the message it produced.
	/// </summary>
	static string Submit(string name)
	{
		Play.Do("type " + name, "tap OKButton");
		return Play.Screen;
	}

	[Fact]
	public void NewPlayerDialogRefusesBadNamesWithTheFirstFailingCheck()
	{
		Play.ToMenu();
		Play.AddPlayer("Ann");
		Play.Do("tap NewPlayerButton", "tap OKButton");
		Assert.Contains("text Message \"Empty name, try again\"", Play.Screen);
		// The refusals show the order of the checks: "Abcdefghijk" (11 letters) gets the length
		// message, but adding '!' gets the special-character message, so that check runs before
		// the length check.
		Assert.Contains("text Message \"No special characters, try again\"", Submit("Zoé"));
		Assert.Contains("text Message \"10 characters at most, try again\"", Submit("Abcdefghijk"));
		Assert.Contains("text Message \"No special characters, try again\"", Submit("Abcdefghijk!"));
		Assert.Contains("text Message \"Name already taken, try again\"", Submit("Ann"));
		// Exactly 10 letters pass, so the limit is inclusive.
		Play.Do("type Abcdefghij", "tap OKButton");
		Assert.DoesNotContain("text Message", Play.Screen);
		Assert.Contains("item PlayerItem(Clone) \"Abcdefghij\"", Play.Screen);
		// Each stored name is preceded by ';', so the list starts with a separator.
		Assert.Equal(";Ann;Abcdefghij", PlayerPrefs.GetString("PLAYERS"));
	}

	[Fact]
	public void ScoresAreSignedPerPlayerAndDifficultyAndATamperedBestReadsNegativeUntilTheNextScore()
	{
		Play.ToMenu();
		PlayersManager players = PlayersManager.manager;
		players.currentPlayer = "Ann";
		Assert.Equal(0, players.currentPlayerBestScore);
		// Reading a best score that was never set still stores a signature for it, under
		// BESTSCORE_HMAC_<player>_<difficulty>.
		Assert.Equal(Play.Md5("010_scores-key"), PlayerPrefs.GetString("BESTSCORE_HMAC_Ann_none"));
		players.currentPlayerBestScore = 500;
		// A lower best does not replace a higher one (500, then 300, leaves 500), whereas the
		// latest score simply takes the last value, so 700 then 200 reads 200.
		players.currentPlayerBestScore = 300;
		Assert.Equal(500, players.currentPlayerBestScore);
		Assert.Equal(Play.Md5("035130230_scores-key"), PlayerPrefs.GetString("BESTSCORE_HMAC_Ann_none"));
		players.currentPlayerLatestScore = 700;
		players.currentPlayerLatestScore = 200;
		Assert.Equal(200, players.currentPlayerLatestScore);
		// Writing the raw value directly leaves the old signature in place, so the best score
		// reads negated (900 becomes -900) until a new score is set and signed again; 300 is then
		// accepted although it is below the tampered 900.
		PlayerPrefs.SetInt("BESTSCORE_Ann_none", 900);
		Assert.Equal(-900, players.currentPlayerBestScore);
		players.currentPlayerBestScore = 300;
		Assert.Equal(300, players.currentPlayerBestScore);
		PlayerPrefs.SetInt("LATESTSCORE_Ann_none", 800);
		Assert.Equal(-800, players.currentPlayerLatestScore);
		// Scores are kept per difficulty and per player, so switching either one reads 0, while
		// the earlier entries stay under their own keys.
		players.currentDifficulty = (int)PlayersManager.GAMEDIFFICULTY.easy;
		Assert.Equal(0, players.currentPlayerBestScore);
		players.currentPlayerBestScore = 100;
		Assert.Equal(100, PlayerPrefs.GetInt("BESTSCORE_Ann_easy"));
		players.currentPlayer = "Bob";
		Assert.Equal(0, players.currentPlayerBestScore);
		Assert.Equal(300, PlayerPrefs.GetInt("BESTSCORE_Ann_none"));
	}
}
