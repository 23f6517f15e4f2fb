/*
 * Handles the in-game menu buttons: music and sound toggles go through SoundsManager and then
 * rewrite their localized labels, continue simply destroys the menu, replay restarts the game, and
 * the menu button leaves the scene.
 */
using UnityEngine;

public class MenuInGame : MonoBehaviour {

	public SpriteText musikText;
	public SpriteText soundText;

	// Use this for initialization
	void Start () 
	{
		InitSoundButton();
		InitMusikButton();
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	void ChangeWorldButtonHasBeenHit()
	{
		AmbianceManager.manager.SendMessage("CycleAmbiances");
	}

	void ContinueButtonHasBeenHit()
	{
		// Resuming needs nothing more than removing the menu object.
		Destroy(gameObject);
	}

	void ReplayButtonHasBeenHit()
	{
		GameManager.manager.Replay();
		// Replay is called before the menu destroys itself.
		Destroy(gameObject);
	}

	void InitMusikButton()
	{
		// The label is read back from SoundsManager rather than toggled locally, so it always
		// matches the real state.
		musikText.Text = LANG.manager.TEXT(SoundsManager.manager.isMusicON ? "MUSIC_ON": "MUSIC_OFF");
	}

	void MusikButtonHasBeenHit()
	{
		SoundsManager.manager.SwitchMusic();
		InitMusikButton();
	}

	void InitSoundButton()
	{
		soundText.Text = LANG.manager.TEXT(SoundsManager.manager.isSoundON ? "SOUND_ON": "SOUND_OFF");
	}

	void SoundButtonHasBeenHit()
	{
		SoundsManager.manager.SwitchSound();
		InitSoundButton();
	}

	void MenuButtonHasBeenHit()
	{
		SoundsManager.manager.StopMusic();
		// Stops the music first, then loads the scene whose build index is one lower than the
		// current one.
		Application.LoadLevel(Application.loadedLevel -1);
	}
}
