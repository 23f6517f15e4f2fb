// Stand-ins for the native plug-ins: the Facebook binding (a sign-in service: login always
// succeeds at once, posts are printed), its event manager, the Etcetera web view and push
// registration events (sent to the "EtceteraManager" object as the device would), and the
// GlowEffect image effect as a plain holder.
using System;
using UnityEngine;

public static class FacebookBinding
{
	static bool loggedIn;
	public static string userName = "Ann Example";

	public static bool isLoggedIn() { return loggedIn; }

	public static void login()
	{
		loggedIn = true;
		SocialNetworkingManager.Raise(SocialNetworkingManager.facebookLogin);
	}

	public static void logout() { loggedIn = false; }

	/// <summary>
	/// The handler runs at once with a fixed name, before this call returns, whereas the device
	/// binding answers later through its callback.
	/// </summary>
	public static void getLoggedinUsersName()
	{
		if (SocialNetworkingManager.facebookReceivedUsername != null) SocialNetworkingManager.facebookReceivedUsername(userName);
	}

	public static void postMessageWithLinkAndLinkToImage(string message, string link, string linkName, string linkToImage, string caption)
	{
		Debug.Log("FACEBOOK POST " + message + " | " + link + " | " + linkName + " | " + linkToImage + " | " + caption);
		SocialNetworkingManager.Raise(SocialNetworkingManager.facebookPost);
	}
}

public static class SocialNetworkingManager
{
	public static Action facebookLogin;
	public static Action<string> facebookLoginFailed;
	public static Action<string> facebookReceivedUsername;
	public static Action<string> facebookUsernameRequestFailed;
	public static Action facebookPost;
	public static Action<string> facebookPostFailed;

	internal static void Raise(Action handlers) { if (handlers != null) handlers(); }
}

public static class EtceteraBinding
{
	/// <summary>
	/// Goes through Application.OpenURL, which only logs and records the address, instead of
	/// showing an in-app web view.
	/// </summary>
	public static void showWebPage(string url) { Application.OpenURL(url); }
}

public class EtceteraManager : MonoBehaviour
{
	public static event Action<string> remoteRegistrationSucceeded;
	public static event Action<string> remoteRegistrationFailed;
	public static event Action urbanAirshipRegistrationSucceeded;
	public static event Action<string> urbanAirshipRegistrationFailed;

	void Awake() { DontDestroyOnLoad(gameObject); }

	void remoteRegistrationDidSucceed(string deviceToken) { if (remoteRegistrationSucceeded != null) remoteRegistrationSucceeded(deviceToken); }
	void remoteRegistrationDidFail(string error) { if (remoteRegistrationFailed != null) remoteRegistrationFailed(error); }
	void urbanAirshipRegistrationDidSucceed() { if (urbanAirshipRegistrationSucceeded != null) urbanAirshipRegistrationSucceeded(); }
	void urbanAirshipRegistrationDidFail(string error) { if (urbanAirshipRegistrationFailed != null) urbanAirshipRegistrationFailed(error); }
}

public class GlowEffect : MonoBehaviour
{
	public float glowIntensity;
}
