/*
 * Persists the player roster, current player and difficulty in PlayerPrefs. It also stores each
 * player's latest and best score under keys built from the player name and the difficulty's enum
 * name. Every score has a companion string from GarlezoManager.manager.getMd5Hash over hmacMd5Key
 * and MeliMelo of the score. The checked getters return the score negated when that string no
 * longer matches, while highscore and the listing properties read the BESTSCORE keys directly
 * without the check.
 */
using UnityEngine;
using System.Linq;

public class PlayersManager : MonoBehaviour 
{
	public enum GAMEDIFFICULTY
	{
		none,
		easy,
		medium,
		hard
	}

	public static PlayersManager manager;
	
	public GameObject createNewObject;
	public string hmacMd5Key;


	// Use this for initialization
	void Start () 
	{
		if(! PlayerPrefs.HasKey("PLAYERS"))
			PlayerPrefs.SetString("PLAYERS", string.Empty);
		if(! PlayerPrefs.HasKey("CURRENTPLAYER"))
			PlayerPrefs.SetString("CURRENTPLAYER", string.Empty);
		if(! PlayerPrefs.HasKey("DIFFICULTY"))
			PlayerPrefs.SetInt("DIFFICULTY", (int)GAMEDIFFICULTY.none);
	}
	
	private void Awake()
	{
		if(manager)
			Destroy(this.gameObject);
		else
		{
			manager = this;
			DontDestroyOnLoad(this.gameObject);
		}
	}

	public void InitializeMenuPlayersList()
	{
		// Throws if no object named Menu exists; SendMessage with default options logs an error
		// when nothing there handles InitPlayersList.
		GameObject menu = GameObject.Find("Menu");
		menu.SendMessage("InitPlayersList");
	}
	
	public void CreateNewPlayer()
	{
		Instantiate(createNewObject);
	}
	
	public string currentDifficultyString
	{
		get
		{
			string str = string.Empty;
			// Stored values outside the enum match no case and give the empty string, as none
			// does.
			switch((GAMEDIFFICULTY)PlayerPrefs.GetInt("DIFFICULTY"))
			{
				case GAMEDIFFICULTY.none: str = string.Empty; break;
				case GAMEDIFFICULTY.easy: str = LANG.manager.TEXT("EASY"); break;
				case GAMEDIFFICULTY.medium: str = LANG.manager.TEXT("MEDIUM"); break;
				case GAMEDIFFICULTY.hard: str = LANG.manager.TEXT("HARD"); break;
			}
		
			return str;
		}
	}

	public int currentDifficulty
	{
		get { return PlayerPrefs.GetInt("DIFFICULTY"); }
		set { PlayerPrefs.SetInt("DIFFICULTY", value);}
	}


	public string currentPlayer
	{
		get { return PlayerPrefs.GetString("CURRENTPLAYER"); }
		set { PlayerPrefs.SetString("CURRENTPLAYER", value);}
	}
	
	public string MeliMelo ( string input) {
		string str = string.Empty;
		// Appends index, total length and character for each position, e.g. "42" gives "024" then
		// "122", so "024122".
		for(int i = 0; i < input.Length; ++i)
			str += i.ToString() + (input.Length).ToString() + input[i];
			
		return str;
	}

	public int currentPlayerLatestScore
	{
		get 
		{ 
			// Keys use the enum name, e.g. player Bob on easy uses LATESTSCORE_Bob_easy and
			// LATESTSCORE_HMAC_Bob_easy.
			string keyA = "LATESTSCORE_"+this.currentPlayer+"_"+((GAMEDIFFICULTY)this.currentDifficulty);
			string keyB = "LATESTSCORE_HMAC_"+this.currentPlayer+"_"+((GAMEDIFFICULTY)this.currentDifficulty);


			// Reading creates missing entries: a new player or difficulty gets 0 with a matching
			// companion, so the first read returns 0.
			if(! PlayerPrefs.HasKey(keyA))
				PlayerPrefs.SetInt(keyA, 0);
				
			if(! PlayerPrefs.HasKey(keyB))
				PlayerPrefs.SetString(keyB, GarlezoManager.manager.getMd5Hash(this.hmacMd5Key, MeliMelo(PlayerPrefs.GetInt(keyA).ToString())));
				
			int score = PlayerPrefs.GetInt(keyA);
			
			// A mismatch, e.g. a stored 500 changed without its companion string, returns -500; a
			// stored 0 still reads 0.
			if(GarlezoManager.manager.getMd5Hash(this.hmacMd5Key, MeliMelo(score.ToString())) == PlayerPrefs.GetString(keyB))
				return score;
			else
				return -Mathf.Abs(score);
		}
		
		set 
		{ 
			string keyA = "LATESTSCORE_"+this.currentPlayer+"_"+((GAMEDIFFICULTY)this.currentDifficulty);
			PlayerPrefs.SetInt(keyA, value);
			PlayerPrefs.SetString("LATESTSCORE_HMAC_"+this.currentPlayer+"_"+((GAMEDIFFICULTY)this.currentDifficulty), GarlezoManager.manager.getMd5Hash(this.hmacMd5Key, MeliMelo(PlayerPrefs.GetInt(keyA).ToString())));
		}
	}
	
	
	public int currentPlayerBestScore
	{
		get 
		{ 
			string keyA = "BESTSCORE_"+this.currentPlayer+"_"+((GAMEDIFFICULTY)this.currentDifficulty);
			string keyB = "BESTSCORE_HMAC_"+this.currentPlayer+"_"+((GAMEDIFFICULTY)this.currentDifficulty);

			if(! PlayerPrefs.HasKey(keyA))
				PlayerPrefs.SetInt(keyA, 0);
				
			if(! PlayerPrefs.HasKey(keyB))
				PlayerPrefs.SetString(keyB, GarlezoManager.manager.getMd5Hash(this.hmacMd5Key, MeliMelo(PlayerPrefs.GetInt(keyA).ToString())));
				
			int score = PlayerPrefs.GetInt(keyA);
			
			if(GarlezoManager.manager.getMd5Hash(this.hmacMd5Key, MeliMelo(score.ToString())) == PlayerPrefs.GetString(keyB))
				return score;
			else
				return -Mathf.Abs(score);
		}
		
		set 
		{ 
			// With a valid best of 300, setting 250 keeps 300; if the best reads back as -900,
			// setting 250 stores 250.
			string keyA = "BESTSCORE_"+this.currentPlayer+"_"+((GAMEDIFFICULTY)this.currentDifficulty);
			// Only a value larger than the checked best (negative when tampered) is kept; the hash is
			// rebuilt from the stored value either way.
			PlayerPrefs.SetInt(keyA, Mathf.Max(currentPlayerBestScore, value));
			PlayerPrefs.SetString("BESTSCORE_HMAC_"+this.currentPlayer+"_"+((GAMEDIFFICULTY)this.currentDifficulty), GarlezoManager.manager.getMd5Hash(this.hmacMd5Key, MeliMelo(PlayerPrefs.GetInt(keyA).ToString())));
		}
	}
	
	public int highscore
	{
		get
		{
			// Starting at 0 means negative bests never win and an empty roster gives 0; players
			// with no key count as 0 through GetInt's default.
			int max = 0;
			
			foreach(string player in players)
				max = Mathf.Max(max, PlayerPrefs.GetInt("BESTSCORE_"+player+"_"+((GAMEDIFFICULTY)this.currentDifficulty)));
				
			return max;
		}
	}
	
	public class PlayerScore
	{
		public string name;
		public int score;
		
		public PlayerScore(string name, int score)
		{
			this.name = name;
			this.score = score;
		}
	}

	public PlayerScore[] bestScoresStructs
	{
		get
		{
			string[] strs = this.players;
			PlayerScore[] scores = new PlayerScore[strs.Length];
			
			for(int i = 0; i < strs.Length; ++i)
				scores[i] = new PlayerScore(strs[i], PlayerPrefs.GetInt("BESTSCORE_"+strs[i]+"_"+((GAMEDIFFICULTY)this.currentDifficulty)));

			return scores;
		}
	}

	public string formatedBestScoresString
	{
		get
		{
			string[] strs = this.players;
			
			if(strs.Length == 0)
				return string.Empty;
				
			string str = string.Empty;

			// PadRight(15) pads "Bob" with 12 spaces but never truncates, so names of 15 or more
			// characters get no padding.
			for(int i = 0; i < strs.Length; ++i)
				str += strs[i].PadRight(15)+PlayerPrefs.GetInt("BESTSCORE_"+strs[i]+"_"+((GAMEDIFFICULTY)this.currentDifficulty))+"\n";
				
			return str;
		}
	}

	public string bestScoresString
	{
		get
		{
			string[] strs = this.players;
			
			if(strs.Length == 0)
				return string.Empty;
				
			// Builds one line: the BEST_SCORES text, the difficulty text and a dash, followed by
			// entries such as " Bob : 300 Ann : 120".
			string str = LANG.manager.TEXT("BEST_SCORES")+" "+this.currentDifficultyString+" -";

			for(int i = 0; i < strs.Length; ++i)
				str += " "+strs[i]+" : "+PlayerPrefs.GetInt("BESTSCORE_"+strs[i]+"_"+((GAMEDIFFICULTY)this.currentDifficulty));
				
			return str;
		}
	}
	
	public int nPlayers
	{
		get { return this.players.Length; }
	}
	
	public string[] players
	{
		get 
		{
			string[] strs = PlayerPrefs.GetString("PLAYERS").Split(';');
			// ";Bob;Ann" splits into "", "Bob", "Ann"; skipping index 0 returns Bob and Ann, and
			// an empty PLAYERS gives an empty array.
			string[] ret = new string[strs.Length - 1];
			
			for(int i = 1; i < strs.Length; ++i)
				ret[i-1] = strs[i];
			
			return ret; 
		}
	}
}
