/*
 * Drives the main menu through EZ GUI panels and list items whose callbacks are private methods
 * named in strings. Renaming a method breaks its button without any compile error. Start fills the
 * players list and brings in the main panel after 0.1 s. Picking a player either loads the next
 * scene or shows the tutorial. The scores panel merges up to ten remote entries, which get a "
 * (K)" suffix, with local best scores and shows them highest first.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class Menu : MonoBehaviour
{

	public UIPanelManager panelManager = null;
	
	
	public UIScrollList listPlayers = null;
	public GameObject playersListItemPrefab = null;
	
	public UIScrollList listMoreGames = null;
	public GameObject moreGamesListItemPrefab = null;
	
	public UIScrollList listScores = null;
	public GameObject scoresListItemPrefab = null;
		
	public GameObject tutorialPrefab = null;
	public GameObject tutorialWebPrefab = null;
	
	public UIButton moreGamesButton = null;
	
	public string ballForGUIPrefabName;
	
	private void BringMainPanelIn()
	{
		panelManager.BringIn( "MainPanel", UIPanelManager.MENU_DIRECTION.Auto );
	}
	
	
	private void LoadNextLevel()
	{
		Application.LoadLevel( Application.loadedLevel + 1 );
	}
	
	private void LaunchGame()
	{
		GarlezoManager.manager.TemporaryMessage( LANG.manager.TEXT("OPENING_LEVEL") +"..." + 
											   LANG.manager.TEXT("PLEASE_WAIT"), 5 );
		// LoadNextLevel runs by name 0.1 s later, after the message call returns.
		Invoke( "LoadNextLevel", 0.1f );
	}
	
	private void PlayersListButtonHasBeenHit()
	{
		// The item's Data holds the player name set in InitPlayersList.
		PlayersManager.manager.currentPlayer = listPlayers.SelectedItem.Data as string;
		Debug.Log( PlayersManager.manager.currentPlayer );
		// Only the key's presence matters; once it exists for this player, the tutorial is
		// skipped.
		if( PlayerPrefs.HasKey( "TUTORIAL_" + PlayersManager.manager.currentPlayer ) == true ) 
		{
			LaunchGame();
		}
		else
		{
			Instantiate( tutorialPrefab );
		}
	}
	
	private void InitPlayersList()
	{
		listPlayers.ClearList( true );
		string[] playerList = PlayersManager.manager.players;
		foreach( string p in playerList )
		{
			UIListItem item = listPlayers.CreateItem( playersListItemPrefab, p ) as UIListItem;
			item.Data = p;
			// The list item calls this method by name on this component.
			item.scriptWithMethodToInvoke = this;
			item.methodToInvoke = "PlayersListButtonHasBeenHit";
		}
	}
	      
	private void CreateNewPlayer()
	{
		PlayersManager.manager.SendMessage("CreateNewPlayer", SendMessageOptions.DontRequireReceiver);  
	}
	
	private void InitMoreGamesList()
	{
		listMoreGames.ClearList( true );
		List<CatalogManager.CatalogItem> catalog = CatalogManager.manager.catalog;
		foreach( CatalogManager.CatalogItem itemC in catalog )
		{
			Debug.Log( "InitMoreGamesList: " + itemC.name );
			UIListItem item = listMoreGames.CreateItem( moreGamesListItemPrefab, itemC.description ) as UIListItem;
			// The whole catalog item is stored so MoreGamesListButtonHasBeenHit can read its
			// urlMarket.
			item.Data = itemC;
			item.scriptWithMethodToInvoke = this;
			item.methodToInvoke = "MoreGamesListButtonHasBeenHit";
			GamePicture gp = item.GetComponent<GamePicture>();
			// Items without a GamePicture still appear, only without an image.
			if( gp )
			{
				gp.picture = itemC.texture;
			}
		}
	}
	
	private void InitScoresList()
	{
		listScores.ClearList( true );
		
		List<PlayersManager.PlayerScore> scores = new List<PlayersManager.PlayerScore>();
		// Slots 0 to 9 are read; empty ones are skipped.
		for( int i =0; i<10; i++ )
		{
			string s = GarlezoManager.manager.GetInfoGarlezo(i);
			if( !string.IsNullOrEmpty(s) ){
				// Each entry is "name|score" and the score part must parse as an integer.
				string[] entry = s.Split('|');
				PlayersManager.PlayerScore ps = new PlayersManager.PlayerScore( entry[0] + " (K)", int.Parse(entry[1]) );
				scores.Add( ps ); 
			}
		}
	
		PlayersManager.PlayerScore[] bestScores = PlayersManager.manager.bestScoresStructs;
		foreach( PlayersManager.PlayerScore p in bestScores )
		{
			// Copied into new PlayerScore values before merging.
			PlayersManager.PlayerScore ps = new PlayersManager.PlayerScore( p.name, p.score );
			scores.Add( ps ); 
		}
		
		// A single descending sort merges both sources, so remote and local scores interleave.
		var sortedScores =  from item in scores
							orderby item.score descending
							select item;
		
		if( sortedScores != null ){		
			foreach( PlayersManager.PlayerScore s in sortedScores )
			{
				listScores.CreateItem( scoresListItemPrefab, s.name + " " + s.score.ToString() );
			}
		}
		listScores.ScrollListTo( 1 );
		listScores.ScrollListTo( 0 );
	}
	
	private void MoreGamesListButtonHasBeenHit()
	{
		Application.OpenURL( (listMoreGames.SelectedItem.Data as CatalogManager.CatalogItem).urlMarket );
	}
	
	private void MoreGamesButtonHasBeenHit()
	{
		Debug.Log( "MoreGamesButtonHasBeenHit" );
		// When the catalog cannot be displayed, the button does nothing.
		if( CatalogManager.manager.canDisplayCatalog == true  )
		{
			InitMoreGamesList();
			panelManager.BringIn( "MoreGamesPanel", UIPanelManager.MENU_DIRECTION.Auto );
		}
	}
	
	private void ScoresButtonHasBeenHit()
	{
		Debug.Log( "ScoresButtonHasBeenHit" );
		InitScoresList();
		panelManager.BringIn( "ScoresPanel", UIPanelManager.MENU_DIRECTION.Auto );
	}
	
	private void MenuHasBeenClickedFromPlayers()
	{
		Debug.Log( "MenuHasBeenClickedFromPlayers" );
	}
	
	void Start()
	{
		iPhoneSettings.screenCanDarken = false;
		Instantiate( Resources.Load(ballForGUIPrefabName) );
		
		InitPlayersList();
		Invoke( "BringMainPanelIn", 0.1f );
	}
	
	private void PlayHasBeenHit()
	{
		// The list is rebuilt only when empty, so a list already filled in Start is reused.
		if( listPlayers.Count == 0 ){
			InitPlayersList();
		}
		panelManager.BringIn( "PlayersPanel", UIPanelManager.MENU_DIRECTION.Auto );
	}

	// Update is called once per frame
	void Update ()
	{
		
	}
}
