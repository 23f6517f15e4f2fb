using UnityEngine;


public class AdGameOver : Ad
{
	void Awake()
	{
		// Kept across scene loads so the loaded ad survives leaving the game scene.
		DontDestroyOnLoad(gameObject);
	}
	
	void OnGUI()
	{
		// Drawn only in the "Tunnel" scene, and only while the game-over popup or the menu is
		// open.
		if (currAdInfo.isOK && Application.loadedLevelName == "Tunnel" && GameManager.manager)
		{
			// affiche les pubs que quand on est en gameOver
			if (GameManager.manager.isGameOverPopupDisplayed || GameManager.manager.isMenuDisplayed)
				DisplayAd();
		}
	}
}
