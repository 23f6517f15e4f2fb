/*
 * Validates a typed player name and, if it passes, appends it to the semicolon-separated PLAYERS
 * list in PlayerPrefs. It then asks PlayersManager to refresh the menu list and destroys this
 * dialog. Each check property writes its own localized error to labelSpriteMsg as a side effect,
 * so reading one is never neutral.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class CreateNewPlayer : MonoBehaviour 
{
	public SpriteText labelSpriteMsg;
	public UITextField textField;
	public int nMaxCharacters;
	
	private string playerName;
	private string message = string.Empty;

	// Use this for initialization
	void Start () 
	{
		playerName = string.Empty;
		message = string.Empty;
	}
		
	private bool playerIsEmpty
	{
		get
		{
			bool b = playerName.Length == 0;

			if(b)
				labelSpriteMsg.Text = LANG.manager.TEXT("EMPTY_NAME")+", "+LANG.manager.TEXT("TRY_AGAIN");
				
			return b;
		}
	}
	
	private bool playerIsTooLong
	{
		get
		{
			bool b = playerName.Length > nMaxCharacters;
			
			// With nMaxCharacters at 10, an 11-character name fails here.
			if(b)
				labelSpriteMsg.Text = string.Format(LANG.manager.TEXT("MAX_N_CHARACTERS"), this.nMaxCharacters)+", "+LANG.manager.TEXT("TRY_AGAIN");
				
			return b;
		}
	}
	
	private void OKButtonHasBeenHit()
	{
		playerName = textField.Text;
		
		// The && chain stops at the first failing check, so only that check's message shows; an
		// empty name reports EMPTY_NAME even though the regex would also reject it.
		if(!playerIsEmpty && !playerHasSpecialCharacters && !playerIsTooLong && !playerAlreadyExists)
		{
			AddNewPlayer(playerName);
			PlayersManager.manager.InitializeMenuPlayersList();
			Destroy(this.gameObject);
		}
	}
	
	private void CancelButtonHasBeenHit()
	{
		Destroy(this.gameObject);
	}
	
	
	private bool playerHasSpecialCharacters
	{
		get
		{
			bool b = !System.Text.RegularExpressions.Regex.IsMatch(playerName, "^[a-zA-Z0-9]+$");
			if(b)
				labelSpriteMsg.Text = LANG.manager.TEXT("NO_SPECIAL_CHARACTERS")+", "+LANG.manager.TEXT("TRY_AGAIN");
				
			return b;
		}
	}
	
	private bool playerAlreadyExists
	{
		get
		{
			// The stored list starts with a separator, so Split yields a leading empty entry,
			// which the earlier empty check keeps from matching.
			bool b = System.Array.IndexOf(PlayerPrefs.GetString("PLAYERS").Split(';'), playerName) >= 0;
			
			if(b)
				labelSpriteMsg.Text = LANG.manager.TEXT("NAME_ALREADY_TAKEN")+", "+LANG.manager.TEXT("TRY_AGAIN");
				
			return b;
		}
	}
	
	private void AddNewPlayer(string playerName)
	{
		// Prefixing ';' builds the shape players expects, e.g. "" becomes ";Bob" and then
		// ";Bob;Ann".
		PlayerPrefs.SetString("PLAYERS", PlayerPrefs.GetString("PLAYERS")+";"+LANG.manager.RemoveSpecialCharacters(playerName));
	}
	
	void OnGUI()
	{
	}
}
