/*
 * Reports an install to a tracking URL, then sends the result on to a partner URL with a keyed MD5
 * hash of the device id and the first reply. AdVipRequest builds the first URL and starts
 * throwRequest. throwRequest must store partnerReply before it builds the partner URL, because
 * stringParametersPartnerRequest reads that field. The object survives scene loads and destroys
 * itself once the sequence ends.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;
public class AdVip : MonoBehaviour
{
	// token of the application
	public string appID;
	public string referencer;
	public string AdVip_TrackingURL;
	public string urlGarlezoPartnerRequest;
	public string formatStringParametersPartnerRequest;
	private string partnerReply;
	public string hmacMd5Key;
	
	
	/// <summary>
	/// Fills eleven placeholders in order: platform, game and version twice, then language, device
	/// id, the literal ADVIP, partnerReply, and the hash of "id_reply_ADVIP". The format string may
	/// use indices 0 to 10.
	/// </summary>
	private string stringParametersPartnerRequest {
		get{
			string u_id=iPhoneSettings.uniqueIdentifier;
			return string.Format(formatStringParametersPartnerRequest,new object[]{GarlezoManager.manager.plateformName,GarlezoManager.manager.gameName,GarlezoManager.manager.gameVersion,
				GarlezoManager.manager.plateformName,GarlezoManager.manager.gameName,GarlezoManager.manager.gameVersion,
				LANG.manager.lang,u_id,"ADVIP",partnerReply,getMd5Hash(hmacMd5Key,string.Format("{0}_{1}_{2}",u_id,partnerReply,"ADVIP"))});
		}
	}
	
	// Use this for initialization
	void Awake ()
	{
		DontDestroyOnLoad(this.gameObject);
	}
	
	// Use this for initialization
	void Start ()
	{
		// Sent at each start until a success has been recorded.
		if (!PlayerPrefs.HasKey("ADVIP"))
			AdVipRequest();
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	/// <summary>
	/// The standard Base64 alphabet, indexed by 6-bit values.
	/// </summary>
	static char[] encodingTable = @"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/"
		.ToCharArray();
	
	private string encode (string input)
	{
		Encoding encoding = Encoding.UTF8;
		byte[] inputBytes = encoding.GetBytes(input.ToCharArray());
		// The output has 4 characters for each started 3-byte group, so 5 bytes give (5+2)/3*4 =
		// 8.
		byte[] encodedOutput = new byte[(inputBytes.Length+2)/3*4];
		for (int current = 0; current < inputBytes.Length; current += 3) {
			int bits24 = 0x00;
			// Packs up to three bytes into 24 bits, and missing bytes stay zero so the shifts
			// still line up.
			for (int offset = current; offset < current+3; offset++) {
				bits24 <<= 8;
				if (offset<inputBytes.Length)
					bits24 |= (0xff & inputBytes[offset]);
			}
			int target = (current/3)*4;
			encodedOutput[target+0] = (byte) encodingTable[bits24>>18 & 0x3f];
			encodedOutput[target+1] = (byte) encodingTable[bits24>>12 & 0x3f];
			// Positions past the end of the input become '=' padding, so "ab" encodes to "YWI=".
			encodedOutput[target+2] = (current+1<inputBytes.Length) ? (byte) encodingTable[bits24>>6 & 0x3f] : (byte) '=';
			encodedOutput[target+3] = (current+2<inputBytes.Length) ? (byte) encodingTable[bits24 & 0x3f] : (byte) '=';
		}
		return encoding.GetString(encodedOutput);
	}
	
	/// <summary>
	/// Percent-encodes only the listed reserved characters, so '%' and spaces pass through
	/// unchanged. It is applied to Base64 text, where '+', '/' and '=' appear.
	/// </summary>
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
	
	/// <summary>
	/// Hashes input + ":" + key and returns lowercase hex. The length passed to update is the
	/// character count.
	/// </summary>
	public  string getMd5Hash(string key,string input) { 
		MD5.MD5 md5 = new MD5.MD5();
		md5.init();
		string v=input+":"+key;
		md5.update(v.ToCharArray(), (ulong)v.Length);
		md5.md5final();
		return md5.toHexString().ToLower();
	}
	
	
	private IEnumerator throwRequest(string requestURL)
	{
		Debug.Log("ADVIP Throwing request: "+requestURL);
		WWW wwwMain = new WWW(requestURL);
		yield return wwwMain;
		
		// Only a successful tracking call goes on to the partner step. Any reply other than
		// exactly "true" or "false" sends an empty partnerReply.
		if (String.IsNullOrEmpty(wwwMain.error)){
			Debug.Log("ADVIP NO ERROR wwwMain.text: "+wwwMain.text);
			if(wwwMain.text.Equals("false")){ // exact string compare, not Contains()
				partnerReply="false";
			} else if(wwwMain.text.Equals("true")){
				partnerReply="true";
			} else {
				partnerReply=String.Empty;
			}
			
			WWW partner=new WWW(urlGarlezoPartnerRequest+stringParametersPartnerRequest);
			yield return partner;
			// The ADVIP PlayerPrefs flag is set only when the partner reply contains the
			// <GARLEZO> marker.
			if (string.IsNullOrEmpty(partner.error) && partner.text.Contains("<GARLEZO>")){
				Debug.Log("ADVIP PARTNER REPLY NO ERROR wwwPartner.text: "+partner.text);
				PlayerPrefs.SetInt("ADVIP",1);
			} else {
				Debug.Log("ADVIP PARTNER REPLY ERROR wwwPartner.text: "+partner.text);
				Debug.Log("ADVIP PARTNER REPLY ERROR wwwPartner.text error: "+partner.error);					
			}
		} else {
			Debug.Log("ADVIP ERROR wwwMain.text: "+wwwMain.text);
			Debug.Log("ADVIP ERROR wwwMain.text error: "+wwwMain.error);
		}
		// Runs on every path, so the object is gone after a single attempt.
		Destroy(gameObject);
	}
	
	private void AdVipRequest()
	{
		Debug.Log("AdVipRequest");
		string udi = iPhoneSettings.uniqueIdentifier;
		
		string requestURL=String.Format(AdVip_TrackingURL,appID,udi,referencer);
		StartCoroutine(throwRequest(requestURL));
	}
	
}
