/*
 * Returns GUI sizes per TYPE, indexing GUISizes_HD or GUISizes_LD by the enum's integer value
 * according to GameVersion.manager.isHD. Each array therefore has to be filled in enum order, so
 * bestScoresScroll reads element 3 and option5 needs ten elements. Awake keeps the first instance
 * as the static manager across scene loads and destroys later copies.
 */
using UnityEngine;

public class SizesManager : MonoBehaviour
{

    public enum TYPE
    {
        buttonMenu,
        buttonGarlezo,
        logoGarlezo,
        bestScoresScroll,
        facebookLogo,
        option1,
        option2,
        option3,
        option4,
        option5
    }

    [System.Serializable]
    public class SizeGUI
    {
        public TYPE type;
        public Vector2 Size;
    }

  

    public static SizesManager manager;


    public string INDEX = "buttonMenu,buttonGarlezo,logoGarlezo,bestScoresScroll,facebookLogo";
    public SizeGUI[] GUISizes_HD;
    public SizeGUI[] GUISizes_LD;

    bool isHD
    {
        get
        {
            return GameVersion.manager.isHD;
        }
    }

    public  float SizeY(TYPE type)
    {
        if (isHD)
        {
            // The cast ties the array position to the enum's declaration order.
            return GUISizes_HD[(int)type].Size.y;
        }
        else
        {
            return GUISizes_LD[(int)type].Size.y;
        }
    }
    public  float SizeX(TYPE type)
    {
        if (isHD)
        {
            return GUISizes_HD[(int)type].Size.x;
        }
        else
        {
            return GUISizes_LD[(int)type].Size.x;
        }
    }
    public  Vector2 Size(TYPE type)
    {
        if (isHD)
        {
            return GUISizes_HD[(int)type].Size;
        }
        else
        {
            return GUISizes_LD[(int)type].Size;
        }
    }


    // Use this for initialization
    void Awake()
    {

        if (!SizesManager.manager)
        {
            SizesManager.manager = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }	// Use this for initialization
	void Start () {
        // If manager is empty, whether never set or its object destroyed, this instance takes
        // over; Update repeats the check every frame.
        if (!manager) manager = this;
	
	}
	
	// Update is called once per frame
	void Update () {

        if (!manager) manager = this;
	}
}
