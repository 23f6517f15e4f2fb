/*
 * Keeps a menu button disabled with a wait text until the manager allows it and the content read
 * in Start has text. Then it shows that text and enables the button. A hit either opens the web
 * page directly or opens a popup, depending on the manager's squeezeMenuPopup flag.
 */
using UnityEngine;

public class ManageGarlezoMenuButton : MonoBehaviour
{
	public UIButton button;
	public SpriteText spriteText;
	private GUIContent garlezoMenuButtonContent;
	private bool canDisplayMenuButton;

	private void MenuGarlezoMenuButtonHasBeenHit()
	{
		if(GarlezoManager.manager.squeezeMenuPopup)
			GarlezoManager.manager.OpenWebGarlezo(GarlezoManager.manager.urlGarlezoFromMenuPopup);
		else
			GarlezoManager.manager.OpenMenuPopup(GarlezoManager.manager.urlGarlezoFromMenuPopup);
	}
	
	// Use this for initialization
	void Start () {
		
		garlezoMenuButtonContent = GarlezoManager.manager.MenuButtonContent();
		canDisplayMenuButton = false;
		button.controlIsEnabled = false;
		spriteText.Text = LANG.manager.TEXT("PLEASE_WAIT");
	}
	
	// Update is called once per frame
	void Update () {

		bool GarlezoManagerCanDisplayMenuButton = GarlezoManager.manager.canDisplayMenuButton;
		// The local flag latches to true, so this swap happens only once.
		if(GarlezoManagerCanDisplayMenuButton && !canDisplayMenuButton && garlezoMenuButtonContent.text.Length!=0)
		{
			canDisplayMenuButton = GarlezoManagerCanDisplayMenuButton;
			spriteText.Text = garlezoMenuButtonContent.text;
			button.controlIsEnabled = true;
		}
	}
}
