/*
 * Draws the current ad on every GUI pass once it has fully loaded, with no scene or menu check,
 * unlike the other Ad subclasses.
 */
using UnityEngine;



public class AdIntersticiel : Ad
{
	void Awake()
	{
	}

	void OnGUI()
	{
		if (currAdInfo.isOK)
			DisplayAd();
	}
}
