/*
 * Grows the object from its starting scale for duration seconds, then removes only this component,
 * so the last scale stays.
 */
using UnityEngine;

public class IncreaseGOScale : MonoBehaviour
{
	public float maxScaleCoef;
	public float duration;

	private float startTime;
	private float avancement;
	private Vector3 initScale;
	
	// Use this for initialization
	void Start ()
	{
		Destroy(this, duration);
		startTime = Time.time;
		initScale = transform.localScale;
		avancement = 0f;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The square root makes growth fast at first: a quarter of the way through duration, the
		// coefficient is already 0.5.
		avancement = Mathf.Sqrt((Time.time - startTime) / duration);
		transform.localScale = initScale * (1f + avancement * maxScaleCoef);
	}
}
