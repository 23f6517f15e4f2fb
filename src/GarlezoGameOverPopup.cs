/// <summary>
/// Displayed when the game is over.
/// </summary>
using UnityEngine;

public class GarlezoGameOverPopup : MonoBehaviour
{
	// The label
    public SpriteText labelSpriteText;
	// The "Garlezo" button
    public SpriteText textButtonGarlezo;
	
	// The URL of the Garlezo
    [HideInInspector]
    public string urlGarlezo;
	// The name to be displayed in the button
    [HideInInspector]
    public string garlezoDisplayName;
	// The text to be displayed
    [HideInInspector]
    public string text;

    void Start ()
    {
        // Fill in the texts
        labelSpriteText.Text = text;

        // If there is no GARLEZO enabled, destroy the button
        if (string.IsNullOrEmpty(garlezoDisplayName))
        {
            Destroy(textButtonGarlezo.transform.parent.gameObject);
        }
        else // Otherwise, set the "Garlezo" text
        {
            textButtonGarlezo.Text = garlezoDisplayName;
        }
    }

    // --------------------------------------------------
    // ------------------- BUTTONS ----------------------
    // --------------------------------------------------
	
	/// <summary>
	/// The player wants to play again
	/// </summary>
    private void ReplayButtonHasBeenHit()
    {
        GameManager.manager.Replay();
        Destroy(gameObject);
    }

	/// <summary>
	/// The player wants to return to the Menu
	/// </summary>
    private void MenuButtonHasBeenHit ()
    {
        SoundsManager.manager.StopMusic();
        Destroy(gameObject);
        Application.LoadLevel(Application.loadedLevel - 1);
    }
	
	/// <summary>
	/// The player wants to hit the GARLEZO button
	/// </summary>
	private void GarlezoButtonHasBeenHit()
    {
        GarlezoManager.manager.OpenWebGarlezo(urlGarlezo);
    }
}
