/*
 * The first instance to wake becomes the static manager, holding one texture.
 */
using UnityEngine;

public class PrefabsManager : MonoBehaviour
{
	public static PrefabsManager manager;

	public Texture guiBckgSplashScreen2;

	void Awake()
	{
		if (!manager) manager = this;
	}
}
