/*
 * Precomputes menuSlideNValues evenly spaced values from menuSlideStart to menuSlideEnd in Awake
 * and serves them by a fraction k.
 */
using UnityEngine;

public class SlidingValues : MonoBehaviour {

    public static SlidingValues manager;

    private float[] menuSlideValues;

    public int menuSlideNValues;
    public float menuSlideStart;
    public float menuSlideEnd;

    public float getSlideValue(float k)
    {
        // k is scaled to an index and clamped: with five values 0, .25, .5, .75, 1, k = 0.5 gives
        // index 2, so 0.5, and any k of 1 or more gives the last value.
        return menuSlideValues[Mathf.Clamp((int)(k*menuSlideNValues),0, menuSlideNValues - 1)];
    }

    private void InitGUISlideValues()
    {
        menuSlideValues = new float[menuSlideNValues];
	    for (int i=0; i<menuSlideNValues; i++) {
		    // Dividing by n − 1 makes the first and last values exactly start and end.
		    menuSlideValues[i] = Mathf.Lerp(menuSlideStart, menuSlideEnd, (float) i / (float) (menuSlideNValues-1));
	    }
    }

    // Use this for initialization
    void Awake()
    {
        if (!manager)
        {
            manager = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

        InitGUISlideValues();
    }
}
