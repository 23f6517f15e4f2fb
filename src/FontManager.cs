/*
 * Keeps HD and LD variants of five font sizes and serves each size through a property that returns
 * the HD font when GameVersion.manager.isHD holds and the LD font otherwise. Because every
 * property reads GameVersion.manager, that object must already exist when a font is requested.
 * Awake keeps the first instance as the static manager across scene loads and destroys any later
 * copy.
 */
using UnityEngine;

public class FontManager : MonoBehaviour {

    public static FontManager manager;

    public Font fontSmall_HD;
    public Font fontSmallPlus_HD;
    public Font fontMedium_HD;
    public Font fontMediumPlus_HD;
    public Font fontBig_HD;


    public Font fontSmall_LD;
    public Font fontSmallPlus_LD;
    public Font fontMedium_LD;
    public Font fontMediumPlus_LD;
    public Font fontBig_LD;


    bool isHD
    {
        get
        {
            return GameVersion.manager.isHD;
        }
    }

    bool isLD
    {
        get
        {
            return GameVersion.manager.isLD;
        }
    }

    public Font fontSmall
    {
        get
        {
            // Any state other than HD, including LD, falls back to the LD font.
            return isHD ? fontSmall_HD : fontSmall_LD;
        }
    }
    public Font fontSmallPlus
    {
        get
        {
            return isHD ? fontSmallPlus_HD : fontSmallPlus_LD;
        }
    }
   	public Font fontMedium
    {
        get
        {
            return isHD ? fontMedium_HD : fontMedium_LD;
        }
    }
    public Font fontMediumPlus
    {
        get
        {
            return isHD ? fontMediumPlus_HD : fontMediumPlus_LD;
        }
    }
    public Font fontBig
    {
        get
        {
            return isHD ? fontBig_HD : fontBig_LD;
        }
    }

    public string HD = "------------------------------------------------";
    public string LD = "------------------------------------------------";

    // Use this for initialization
    void Awake()
    {
        // Only the first instance registers; a copy arriving with a new scene removes its whole
        // GameObject.
        if (!FontManager.manager)
        {
            FontManager.manager = this;
            DontDestroyOnLoad(gameObject);

        }
        else
        {
            Destroy(gameObject);
        }
    }
}
