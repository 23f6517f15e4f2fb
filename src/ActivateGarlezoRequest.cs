/*
 * Reads an XML document (the xmlDebug asset when debugMode is set, otherwise a download from url)
 * and, when the root's first child gives version 1, sends the second child's text upward as
 * "ActivateGarlezo". A failed download, a reply without "<GARLEZO>" or a version that isn't a
 * number sets GarlezoManager.manager.canDisplayMenuButton instead. The object survives scene loads
 * until the coroutine ends, then destroys itself.
 */
using UnityEngine;
using System.Collections;

public class ActivateGarlezoRequest : MonoBehaviour
{

    [HideInInspector]
    public string url;

    public bool debugMode;

    public TextAsset xmlDebug;



    // Use this for initialization
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }


    void AnalyzeFile(string xml)
    {
        TinyXmlParser.XmlDocument doc = new TinyXmlParser.XmlDocument();
        doc.LoadXml(xml);

        int version = 0;

        // The version must be the whole text of the root's first child; non-numeric text fails the
        // parse, while any other number just sends nothing.
        bool res = int.TryParse(doc.FirstChild.ChildNodes[0].Text, out version);
        if (!res)
        {
            version = 0;
            GarlezoManager.manager.canDisplayMenuButton = true;

        }
        if (version == 1)
        {
            SendMessageUpwards("ActivateGarlezo", doc.FirstChild.ChildNodes[1].Text, SendMessageOptions.DontRequireReceiver);
        }
    }
	IEnumerator ConnectToGarlezo() {

        if (debugMode)
        {
            AnalyzeFile(xmlDebug.text);
        }
        else 
            {
           
            Debug.Log(url);
            WWW wwwMain = new WWW(url);
            
            yield return wwwMain;


            if (string.IsNullOrEmpty(wwwMain.error) && wwwMain.text.Contains("<GARLEZO>"))
            {
                AnalyzeFile(wwwMain.text);
            }
            else
            {
                GarlezoManager.manager.canDisplayMenuButton = true;
            }
				

		}
        Destroy(gameObject);
	}
	
	void Start () {

        
		StartCoroutine(ConnectToGarlezo());
	}
}
