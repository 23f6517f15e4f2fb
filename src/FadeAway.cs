/*
 * Lowers the material's alpha by speed per second and raises onFadeAwayOver once it reaches zero.
 * Call ResetMaterialAlpha first, because alpha otherwise starts at zero and the event fires on the
 * first frame.
 */
using UnityEngine;

public class FadeAway : MonoBehaviour
{

	public delegate void FadeAwayOverEventHandler();

	public event FadeAwayOverEventHandler onFadeAwayOver;

	[HideInInspector]
	public float speed;

	#region Internal variables
	float alpha;
	#endregion



	public void ResetMaterialAlpha()
	{
		alpha = 1f;
		enabled = true;

		SetMaterial(alpha);
	}

	public void SetMaterial(float alpha)
	{
		if (renderer != null && renderer.material != null)
			renderer.material.color = new Color(renderer.material.color.r, renderer.material.color.g, renderer.material.color.b, alpha);
	}

	void Update()
	{
		// With speed 2, alpha goes from 1 to 0 in half a second.
		alpha = Mathf.Clamp01(alpha - speed*Time.deltaTime);

		SetMaterial(alpha);

		if (alpha == 0)
		{
			enabled = false;
			if (onFadeAwayOver != null)
				onFadeAwayOver();				// Trigger "fade over" event
		}
	}

}
