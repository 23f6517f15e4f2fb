/*
 * Decides once, in Awake, between HD and LD, and the first instance becomes the static manager
 * kept across scene loads while later copies are destroyed.
 */
using UnityEngine;

public class GameVersion : MonoBehaviour {

    public enum VERSION
    {
        HD,
        LD
    }
    [HideInInspector]
    public VERSION version = VERSION.HD;

    public static GameVersion manager;

    public bool isHD
    {
        get
        {
            return version == VERSION.HD;
        }
    }
    public bool isLD
    {
        get
        {
            return version == VERSION.LD;
        }
    }


    void Awake()
    {

		// Only a screen exactly 320 wide is LD; 240 or 480 both give HD.
		if (Screen.width == 320)
		{
			version = VERSION.LD;
		}
		else 
		{
			version = VERSION.HD;
		}

       if (!GameVersion.manager)
       {
           GameVersion.manager = this;
           DontDestroyOnLoad(gameObject);
       }
       else
       {
           Destroy(gameObject);
       }
    }
}
