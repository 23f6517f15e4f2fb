/*
 * The tutorial shown the first time a player plays. Its button marks the tutorial as seen for
 * that player and launches the game through the Menu.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour
{
	public SpriteText labelSpriteText;

	void Start ()
	{
		labelSpriteText.Text = LANG.manager.TEXT("TUTORIAL");
	}

	void PlayButtonHasBeenHit()
	{
		// Menu only checks that the key exists.
		PlayerPrefs.SetInt("TUTORIAL_" + PlayersManager.manager.currentPlayer, 1);
		GameObject.Find("Menu").SendMessage("LaunchGame");
		Destroy(gameObject);
	}
}
