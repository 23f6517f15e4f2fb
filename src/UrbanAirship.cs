/*
 * Records the outcome of push-notification registration and of Urban Airship registration as
 * STATUS values. OnEnable subscribes four handlers to EtceteraManager events and OnDisable removes
 * them. Each handler logs the event and sets resultRegistration or resultUA to success or fail.
 * Both results start as waiting, the enum's first value.
 */
using UnityEngine;

public class UrbanAirship : MonoBehaviour {
	
	public enum STATUS { waiting, success, fail }
	
	[HideInInspector]
	public STATUS resultUA;
	
	[HideInInspector]
	public STATUS resultRegistration;		

	public enum ENVIRONNEMENT { dev, prod };
	
	public ENVIRONNEMENT environnement;
	
	public static UrbanAirship manager;
	
	public string appKeyDev;
	public string appSecretDev;
	
	public string appKeyProd;
	public string appSecretProd;
	
	/// <summary>
	/// Always returns true, whatever the two results hold.
	/// </summary>
	public bool done { 
		get {
			return true;
		}		
	}
	
	/// <summary>
	/// As in SocialNetManager, a second instance destroys its own object.
	/// </summary>
	private void Awake () { 
		// LifeCycle
		if(!manager) {
			// The first instance is exposed as manager so other scripts can read the results.
			manager = this;
		} else {
			Destroy(gameObject);
		}
		
		DontDestroyOnLoad(gameObject);
	}
	
	// Register for notifications
	private void OnEnable() {
	    EtceteraManager.remoteRegistrationSucceeded += remoteRegistrationSucceeded;
	    EtceteraManager.remoteRegistrationFailed += remoteRegistrationFailed;

	    EtceteraManager.urbanAirshipRegistrationSucceeded += urbanAirshipRegistrationSucceeded;
	    EtceteraManager.urbanAirshipRegistrationFailed += urbanAirshipRegistrationFailed;
	}

	// Remove all the event handlers
	private void OnDisable() {
	    EtceteraManager.remoteRegistrationSucceeded -= remoteRegistrationSucceeded;
	    EtceteraManager.remoteRegistrationFailed -= remoteRegistrationFailed;
	    
	    EtceteraManager.urbanAirshipRegistrationSucceeded -= urbanAirshipRegistrationSucceeded;
	    EtceteraManager.urbanAirshipRegistrationFailed -= urbanAirshipRegistrationFailed;
	}

	// Use this for initialization
	void Start () {
	}	
	
	private void remoteRegistrationSucceeded(string deviceToken) {
		Debug.Log("remoteRegistrationSucceeded with deviceToken: " + deviceToken);
		// Only the last event received counts, so a later success overwrites an earlier fail and
		// the reverse.
		resultRegistration = STATUS.success;
	}

	private void remoteRegistrationFailed(string error) {
		Debug.Log("remoteRegistrationFailed : " + error);
		resultRegistration = STATUS.fail;		
	}
	
	private void urbanAirshipRegistrationSucceeded() {
		Debug.Log("urbanAirshipRegistrationSucceeded");
		resultUA = STATUS.success;		
	}
	
	private void urbanAirshipRegistrationFailed(string error) {
		Debug.Log("urbanAirshipRegistrationFailed : " + error);
		resultUA = STATUS.fail;		
	}
}
