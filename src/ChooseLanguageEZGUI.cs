/*
 * Turns a language pick into the next scene. The chosen LANGUAGE goes to LANG.manager and a
 * localized wait label is spawned that survives the scene change. Then this object's child GUI is
 * destroyed, and the next build-index level loads after a 0.1 second Invoke.
 */
using UnityEngine;
using System.Globalization;

public class ChooseLanguageEZGUI : MonoBehaviour 
{
	private string preferredLang;
	public GameObject openingGameWaitPrefab;
	private bool display;
	
	// Use this for initialization
	void Start () 
	{
		// Upper-cased culture name, for example "fr-FR" becomes "FR-FR".
		this.preferredLang = CultureInfo.CurrentCulture.Name.ToUpper();
	}
	
	private void GoToNextLevel()
	{
		// Loads the level one build index past the current one, e.g. from 1 to 2.
		Application.LoadLevel(Application.loadedLevel + 1);
	}

	private void DestroyGUI()
	{
		// Destroy takes effect at the end of the frame, so removing children inside this loop does
		// not disturb the iteration.
		foreach(Transform t in this.transform)
			Destroy(t.gameObject);
	}

	private void DisplayWaitMsg()
	{
		GameObject label = Instantiate(this.openingGameWaitPrefab) as GameObject;
		SpriteText labelSpriteText = label.GetComponent<SpriteText>();
		// Read after SetLanguage has run in SelectLangageAndMoveOn, so the label uses the chosen
		// language.
		labelSpriteText.Text = LANG.manager.TEXT("OPENING_GAME")+" "+LANG.manager.TEXT("PLEASE_WAIT");
		
		DestroyGOWhenLevelLoaded destroyGOWhenLevelLoaded = label.AddComponent<DestroyGOWhenLevelLoaded>();
		destroyGOWhenLevelLoaded.loadedLevel = 2;
		this.Invoke("GoToNextLevel", 0.1f);
		DontDestroyOnLoad(label);
	}

	private void SelectLangageAndMoveOn(LANG.LANGUAGE lang)
	{
		LANG.manager.SetLanguage(lang);
		
		// Display "Please wait" message
		this.DisplayWaitMsg();
		
		// Only the children of this object are destroyed, so this script stays alive for the
		// pending Invoke call.
		this.DestroyGUI();
	}


	private void EnglishSelected()
	{
		this.SelectLangageAndMoveOn(LANG.LANGUAGE.EN);
	}


	private void FrenchSelected()
	{
		this.SelectLangageAndMoveOn(LANG.LANGUAGE.FR);
	}
}
