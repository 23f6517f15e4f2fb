/// <summary>
/// Displayed in the menu, offers to open the Garlezo.
/// </summary>
using UnityEngine;

public class GarlezoMenuPopup : MonoBehaviour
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
		
		Destroy(gameObject, 10.0f);
    }

    // --------------------------------------------------
    // ------------------- BUTTONS ----------------------
    // --------------------------------------------------

	/// <summary>
	/// The player wants to return to the Menu
	/// </summary>
    private void MenuButtonHasBeenHit ()
    {
        Destroy(gameObject);
    }
	
	/// <summary>
	/// The player wants to hit the GARLEZO button
	/// </summary>
	private void GarlezoButtonHasBeenHit()
    {
        GarlezoManager.manager.OpenWebGarlezo(urlGarlezo);
    }
}
