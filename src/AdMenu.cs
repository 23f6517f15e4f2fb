using UnityEngine;



/// <summary>
/// Kept across scene loads and drawn only in the "Menu" scene.
/// </summary>
public class AdMenu : Ad
{
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
	
	void OnGUI()
	{
		// affiche la pub sur l'écran de Menu
		if (currAdInfo.isOK && Application.loadedLevelName == "Menu")
			DisplayAd();
	}
}
