/*
 * Sends one tracking request to a configured URL template. The request carries the payload as
 * URL-safe Base64 plus a Base64 copy of a keyed MD5 signature. AppsteurRequest builds either a
 * device report or a stop-tracking command. throwRequest then sends it once, records success in
 * PlayerPrefs and destroys the persistent object.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;
public class Appsteur : MonoBehaviour
{
	// token of the application
	public string appID;
	public string AppSteur_TrackingURL;
	public string AppSteur_Key;
	
	
	// Use this for initialization
	void Awake ()
	{
		DontDestroyOnLoad(this.gameObject);
	}
	
	// Use this for initialization
	void Start ()
	{
		// Sent at each start until a success has been recorded.
		if (!PlayerPrefs.HasKey("APPSTEUR"))
			AppsteurRequest(false);
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	static char[] encodingTable = @"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/"
		.ToCharArray();
	
	private string encode (string input)
	{
		Encoding encoding = Encoding.UTF8;
		byte[] inputBytes = encoding.GetBytes(input.ToCharArray());
		byte[] encodedOutput = new byte[(inputBytes.Length+2)/3*4];
		for (int current = 0; current < inputBytes.Length; current += 3) {
			int bits24 = 0x00;
			for (int offset = current; offset < current+3; offset++) {
				bits24 <<= 8;
				if (offset<inputBytes.Length)
					bits24 |= (0xff & inputBytes[offset]);
			}
			int target = (current/3)*4;
			encodedOutput[target+0] = (byte) encodingTable[bits24>>18 & 0x3f];
			encodedOutput[target+1] = (byte) encodingTable[bits24>>12 & 0x3f];
			encodedOutput[target+2] = (current+1<inputBytes.Length) ? (byte) encodingTable[bits24>>6 & 0x3f] : (byte) '=';
			encodedOutput[target+3] = (current+2<inputBytes.Length) ? (byte) encodingTable[bits24 & 0x3f] : (byte) '=';
		}
		return encoding.GetString(encodedOutput);
	}
	
	private string urlencode (string input)
	{
		string[] _toEncode = new string[] {";", "/", "?", ":", "@", "&", "=", "+", "$", ",", "[", "]", "#", "!", "'", "(", ")", "*"}; // List of string to replace
		string[] _EncodeBy = new string[] {"%3B", "%2F", "%3F", "%3A", "%40", "%26", "%3D", "%2B", "%24", "%2C", "%5B", "%5D", "%23", "%21", "%27", "%28", "%29", "%2A"};
		for(int i = 0 ; i < _toEncode.Length; i++) // Convert URL adresse
		{
			input = input.Replace(_toEncode[i], _EncodeBy[i]);
		}
		return input;
	}
	
	public  string getMd5Hash(string key,string input) { 
		MD5.MD5 md5 = new MD5.MD5();
		md5.init();
		string v=input+":"+key;
		md5.update(v.ToCharArray(), (ulong)v.Length);
		md5.md5final();
		return md5.toHexString().ToLower();
	}
	
	
	/// <summary>
	/// Any response without a transport error counts as success and sets the APPSTEUR flag; the
	/// response body is only logged.
	/// </summary>
	private IEnumerator throwRequest(string requestURL)
	{
		WWW wwwMain = new WWW(requestURL);
		yield return wwwMain;
		
		if (String.IsNullOrEmpty(wwwMain.error)){
			Debug.Log("NO ERROR wwwMain.text: "+wwwMain.text);
			PlayerPrefs.SetInt("APPSTEUR",1);
		} else {
			Debug.Log("ERROR wwwMain.text: "+wwwMain.text);
			Debug.Log("ERROR wwwMain.text error: "+wwwMain.error);
		}
		Destroy(gameObject);
	}
	
	private void AppsteurRequest(bool disableAppsteur)
	{
		Debug.Log("AppsteurRequest");
		string data=String.Empty;
		string dataEncoded=String.Empty;
		
		
		// When true, builds the stop command with only appID. When false, builds a device report
		// whose string starts with '&'.
		if(disableAppsteur) {
			data="app_id={0}&action=statusTracking&status=stop";
			dataEncoded=String.Format(data,appID);
		} else {
			string udi = iPhoneSettings.uniqueIdentifier;
			string name = iPhoneSettings.model;
			string version = iPhoneSettings.systemVersion;
			
			
			data="&udid={0}&app_id={1}&model={2}&version={3}";
			dataEncoded=String.Format(data,udi,appID,name,version);
		}
		// Nothing is sent when the URL template is empty. Both branches above always leave data
		// and dataEncoded non-empty.
		if(!String.IsNullOrEmpty(AppSteur_TrackingURL) && !String.IsNullOrEmpty(data) && !String.IsNullOrEmpty(dataEncoded))
		{
			// The payload goes from UTF-8 to Base64 to percent-encoding, so "ab" becomes "YWI="
			// and then "YWI%3D".
			string appsteurBase64=encode(dataEncoded);
			string appsteurUrl=urlencode(appsteurBase64);
			// The signature hashes the plain formatted data, as dataEncoded + ":" + AppSteur_Key,
			// not the encoded form. Its hex string is then Base64- and URL-encoded the same way as
			// the payload.
			string appsteurMD5=getMd5Hash(AppSteur_Key,dataEncoded); 
			string appsteurMD5Base64=encode(appsteurMD5);
			string appsteurMD5Url=urlencode(appsteurMD5Base64);
			
			// The template needs {0} for the payload and {1} for the signature.
			string requestURL=String.Format(AppSteur_TrackingURL,appsteurUrl,appsteurMD5Url);
			StartCoroutine(throwRequest(requestURL));
		}
	}
	
}
