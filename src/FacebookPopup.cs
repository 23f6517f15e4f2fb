/*
 * Popup that logs in to Facebook, or asks for the user's name when already logged in, and shows
 * the score message and the cached user name. The logout button shows only when logged in. The
 * send, cancel and logout handlers each close the popup; send posts the text field to the wall
 * through SocialNetManager.
 */
using UnityEngine;

public class FacebookPopup : MonoBehaviour
{
	public SpriteText labelSpriteMsg;
	public SpriteText userNameSprite;
	public UITextField textField;
	public UIButton buttonLogOut;
	
	public string text;
	
	private bool canSendInfos;
	
	//The FacebookBinding class is a wrapper for native calls to facebook api.
	// Use this for initialization
	void Start ()
	{
		if(!SocialNetManager.manager.isFacebookLoggedIn)
		{
			FacebookBinding.login();		
		}
		else
		{
			FacebookBinding.getLoggedinUsersName();	
		}
		canSendInfos = true;
		labelSpriteMsg.Text = SocialNetManager.manager.stringScoresTextToFacebook;
		SetUserName();
		SetLogoutButton();
	}
	
	void SetUserName()
	{
		// Reads whatever name the manager holds when called; this popup does not refresh it by
		// itself.
		userNameSprite.Text = SocialNetManager.manager.facebookUsername;
	}
	
	void SetLogoutButton()
	{
		if(SocialNetManager.manager.isFacebookLoggedIn)
		{
			buttonLogOut.gameObject.SetActiveRecursively(true);
		}
		else
		{
			buttonLogOut.gameObject.SetActiveRecursively(false);	
		}
	}
	
	void SendButtonHasBeenHit()
	{
		if(canSendInfos)
		{
			SocialNetManager.manager.FacebookSendInfosOnWall(textField.Text);
			canSendInfos = false;
			Destroy(gameObject);
		}
	}
	
	void CancelButtonHasBeenHit()
	{
		Destroy(gameObject);
	}
	
	void LogoutButtonHasBeenHit()
	{
		SocialNetManager.manager.FacebookLogout();
		Destroy(gameObject);
	}
}
