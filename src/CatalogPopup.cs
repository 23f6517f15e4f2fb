/*
 * Draws a centered GUILayout panel that lists CatalogManager.manager.catalog as buttons opening
 * each entry's urlMarket, with an optional Garlezo logo button above and a MENU button below that
 * destroys the popup. Device tilt, smoothed by a low-pass filter advanced in Update, nudges the
 * scroll view every frame, vertically in portrait and horizontally in landscape. GUI.skin is
 * switched to guiSkin for the frame and put back at the end.
 */
using UnityEngine;

public class CatalogPopup : MonoBehaviour {

    public string urlGarlezo;
    public Texture2D logoGarlezo;
    public GUIStyle guiStyleGame;
    public GUIStyle guiStyleButton;
    public GUIStyle guiStyleArea;
    public GUIStyle guiStyleText;
    public GUIStyle guiStyleEmpty;
    public GUIStyle guiStyleScrollView;
    public GUIStyle guiStyleScrollbar;
    public GUIStyle guiStyleScrollbarBckg;
    public GUISkin guiSkin;

    public int spaceBetweenGames;

    /// <summary>
    /// LowPassFilterFactor is the fraction of the gap to the new reading covered each frame: with
    /// an interval of 1/60 s and a kernel width of 0.5 s it is about 0.033.
    /// </summary>
    private float AccelerometerUpdateInterval;
    public float LowPassKernelWidthInSeconds;
    private float LowPassFilterFactor;
    private Vector3 lowPassValue;

    private Vector2 scrollPosition;
	
	/// <summary>
	/// Exponential smoothing: each call moves the stored value part of the way toward the current
	/// accelerometer reading, so brief jolts barely show.
	/// </summary>
	private Vector3 LowPassFilterAccelerometer()
    {
	    lowPassValue = Vector3.Lerp(lowPassValue, Input.acceleration, LowPassFilterFactor);
	    return lowPassValue;
    }
	
    // Use this for initialization
	void Start () {

        guiStyleGame.font = FontManager.manager.fontMedium ;
        guiStyleButton.font = FontManager.manager.fontBig;

        // The interval is fixed at 1/60 s, not measured from the real frame time.
        AccelerometerUpdateInterval = 1.0f / 60.0f;
        LowPassFilterFactor = AccelerometerUpdateInterval / LowPassKernelWidthInSeconds;

        // Seeding with the current reading means the filter starts from the present tilt, not from
        // zero.
        lowPassValue = Input.acceleration;



	}
	
	// Update is called once per frame
	void Update () {
        lowPassValue = LowPassFilterAccelerometer();	
	}

    void OnGUI()
    {

        GUISkin store = GUI.skin;
        GUI.skin = guiSkin;

        float wr = 1.0f, hr = 1.0f;
        // The panel takes the full screen width clamped to 320–500: a 1080-wide screen gets 500, a
        // 240-wide one 320 and overflows its edges.
        float winWidth = Mathf.Clamp(wr * Screen.width, 320, 500);
        // With hr at 1 the area starts at the top and spans the whole height.
        GUILayout.BeginArea(new Rect((Screen.width - winWidth) / 2, Screen.height * (1 - hr) / 2, winWidth, Screen.height * hr), guiStyleArea);
        GUILayout.BeginVertical();

        GUILayout.Space(5 * Screen.height / 480f);

        if (GarlezoManager.manager.activateGarlezo)
        {
            // The logo button is 50 (landscape) or 70 (portrait) units on a 480-high reference,
            // scaled to the real screen height.
            if (GUILayout.Button(new GUIContent(logoGarlezo), guiStyleArea, Screen.width>Screen.height ? GUILayout.Height(50 * Screen.height / 480f) : GUILayout.Height(70 * Screen.height / 480f)))
            {
                // squeezeMenuPopup decides whether the logo opens the web page directly or goes
                // through the menu popup first.
                if (GarlezoManager.manager.squeezeMenuPopup)
                {
                    GarlezoManager.manager.OpenWebGarlezo(urlGarlezo);
                }
                else
                {
                    GarlezoManager.manager.OpenMenuPopup(urlGarlezo);
                }
            }
            GUILayout.Space(5 * Screen.height / 480f);
        }

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
       
        if (Screen.height > Screen.width)
        {
            // Each frame the scroll moves part of the way toward an offset of tilt.y × 50, eased
            // by deltaTime × 8; in portrait the entries are stacked, so the list scrolls down.
            scrollPosition = GUILayout.BeginScrollView(Vector3.Lerp(scrollPosition, scrollPosition + new Vector2(0.0f, lowPassValue.y) * 50, Time.deltaTime * 8), GUILayout.Width(winWidth));
        }
        else
        {
            scrollPosition = GUILayout.BeginScrollView(Vector3.Lerp(scrollPosition, scrollPosition + new Vector2(lowPassValue.y, 0.0f) * 50, Time.deltaTime * 8), GUILayout.Width(winWidth));
            // In landscape an extra horizontal group lays the entries side by side; it is closed
            // again after the loop.
            GUILayout.BeginHorizontal();
        }
        GUILayout.FlexibleSpace();




        // The outer loop runs once.
        for (int j = 0; j < 1; j++)
        {
            for (int i = 0; i < CatalogManager.manager.catalog.Count; i++)
            {
                if (CatalogManager.manager.catalog[i].texture != null)
                {
                    // Wide images sit left of the text, square or tall ones above it.
                    if (CatalogManager.manager.catalog[i].texture.width > CatalogManager.manager.catalog[i].texture.height)
                    {
                        guiStyleGame.imagePosition = ImagePosition.ImageLeft;
                    }
                    else
                    {
                        guiStyleGame.imagePosition = ImagePosition.ImageAbove;                       
                    }
                    // Entries with a picture show only the description; those without also show
                    // the name as their first line.
                    if (GUILayout.Button(new GUIContent("\n" + CatalogManager.manager.catalog[i].description + "\n\n" + LANG.manager.TEXT("CLICK_HERE") + "\n", CatalogManager.manager.catalog[i].texture), guiStyleGame))
                    {
                        Application.OpenURL(CatalogManager.manager.catalog[i].urlMarket);
                    }
                }
                else
                {
                    if (GUILayout.Button(new GUIContent("\n" + CatalogManager.manager.catalog[i].name + "\n\n" + CatalogManager.manager.catalog[i].description + "\n\n" + LANG.manager.TEXT("CLICK_HERE")+ "\n"), guiStyleGame))
                    {
                        Application.OpenURL(CatalogManager.manager.catalog[i].urlMarket);
                    }
                }
            }
        }

        GUILayout.FlexibleSpace();

        // Closes the row opened above whenever the screen is not taller than wide.
        if (Screen.height <= Screen.width)
        {
            GUILayout.EndHorizontal();
        }

        GUILayout.FlexibleSpace();
        GUILayout.EndScrollView();
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.Space(10 * Screen.height / 480f);


        GUILayout.BeginHorizontal();

        GUILayout.FlexibleSpace();

        // The MENU button's minimum size is larger in HD: 200×60 against 150×40.
        if (GUILayout.Button(new GUIContent(LANG.manager.TEXT("MENU")), guiStyleButton, GUILayout.MinWidth(GameVersion.manager.isHD ? 200 : 150), GUILayout.MinHeight(GameVersion.manager.isHD ? 60 : 40)))
        {
            Destroy(gameObject);
        }

        GUILayout.FlexibleSpace();

        GUILayout.EndHorizontal();

        GUILayout.Space(10);
        GUILayout.EndVertical();
        GUILayout.EndArea();

        // Restoring the stored skin keeps guiSkin from leaking into other OnGUI code.
        GUI.skin = store;

    } // fin OnGUI
}
