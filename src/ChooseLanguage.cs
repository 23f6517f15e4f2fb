/*
 * Draws a splash background scaled to fit the screen and, over it, a panel where the player picks
 * a language by flag. Start must run before the first OnGUI, since it sets the fonts, reads the
 * system language and turns the panel on. A click stores the chosen language, spawns a "please
 * wait" message in that language, hides the panel and loads the next scene in build order 0.1 s
 * later.
 */
using UnityEngine;
using System.Globalization;

public class ChooseLanguage : MonoBehaviour {
	
	public GUIStyle guiStyleButtonFlag;
	public GUIStyle guiStyleArea;
	public GUIStyle guiStyleChooseYourLanguage;
	private string preferredLang;
	public Vector2 offset;
	public Vector2 kArea;
	
	public GameObject openingGameWaitPrefab;
	public GameObject checkPlatform_HD_LD_Prefab;
	
	private bool display;
	
	// Use this for initialization
	void Start () {
		guiStyleButtonFlag.font = FontManager.manager.fontMedium;
		
		guiStyleChooseYourLanguage.font = FontManager.manager.fontBig;
		
		// Only the language part of the culture counts: "fr-FR" gives "FR".
		preferredLang = CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToUpper();
		
		display = true;
	}
	
	void DestroyObject()
	{
		Destroy(gameObject);
	}

	void GoToNextLevel()
	{
		Application.LoadLevel(Application.loadedLevel+1);
	}
	
	void OnGUI()
	{
		float kButtonFlag = 0.2f;
		
		// background
		Texture background = PrefabsManager.manager.guiBckgSplashScreen2;
		// The smaller of the two ratios fits the whole texture on screen and keeps its aspect: a
		// 1024x768 texture on an 800x480 screen gives min(0.78, 0.625) = 0.625, so it is drawn at
		// 640x480 with 80 px bars left and right.
		float scrRatio = Mathf.Min(((float)Screen.width) / background.width ,((float)Screen.height) / background.height);
		GUI.DrawTexture(new Rect((Screen.width / 2) - scrRatio * background.width / 2f, (Screen.height/ 2) - scrRatio * background.height / 2f, scrRatio * background.width, scrRatio * background.height), background);
		
		if(display)
		{
			// kArea is the panel's size as a fraction of the screen, centred and then shifted by
			// offset: kArea.x = 0.8 and offset.x = 0 start the panel at 0.1 of the screen width.
			GUILayout.BeginArea(new Rect(Screen.width*((1f-kArea.x)/2f+offset.x), Screen.height*((1f-kArea.y)/2f+offset.y), Screen.width * kArea.x, Screen.height * kArea.y), guiStyleArea);
			GUILayout.BeginVertical();
			GUILayout.FlexibleSpace();
			// Only French or English is used for the heading; any other system language gets
			// English.
			if(preferredLang.CompareTo("FR") == 0)
				GUILayout.Label(new GUIContent(LANG.manager.TEXT("CHOOSE_YOUR_LANGUAGE", LANG.LANGUAGE.FR)), guiStyleChooseYourLanguage);	// centered through the background characteristics
			else
				GUILayout.Label(new GUIContent(LANG.manager.TEXT("CHOOSE_YOUR_LANGUAGE", LANG.LANGUAGE.EN)), guiStyleChooseYourLanguage);	// centered through the background characteristics
				GUILayout.FlexibleSpace();
			
			GUILayout.BeginHorizontal();
			// The button index is cast to LANG.LANGUAGE, so the languages array must be in the
			// same order as that enum.
			for(int i=0; i<LANG.manager.languages.Length; i++)
			{
				GUILayout.FlexibleSpace();
				// Both limits come from the screen width, so each flag button is at most 20% of
				// the width in each direction.
				if(GUILayout.Button(new GUIContent(LANG.manager.RemoveSpecialCharacters(LANG.manager.languages[i].displayName), LANG.manager.languages[i].flag), guiStyleButtonFlag, GUILayout.MaxWidth(Screen.width * kButtonFlag), GUILayout.MaxHeight(Screen.width * kButtonFlag)))
				{
					// Hiding the panel stops further buttons from being drawn, so a second click
					// cannot start another load.
					display = false;
					LANG.manager.SetLanguage((LANG.LANGUAGE) i);
					(Instantiate(openingGameWaitPrefab) as GameObject).GetComponent<TemporaryMessage>().text = LANG.manager.TEXT("OPENING_GAME")+" "+ LANG.manager.TEXT("PLEASE_WAIT");
					// Invoke finds the method by name, so this string must match GoToNextLevel.
					Invoke("GoToNextLevel", 0.1f);
				}
				GUILayout.FlexibleSpace();
			}
			GUILayout.EndHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.EndVertical();
			GUILayout.EndArea();
		}
	}
}
