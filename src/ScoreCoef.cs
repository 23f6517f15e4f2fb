using UnityEngine;

public class ScoreCoef : MonoBehaviour
{
	public string text;
	public SpriteText label;
	public float duration;

	// text is set by the creator right after Instantiate, before Start runs.
	void Start ()
	{
		label.Text = text;
		Destroy(gameObject, duration);
	}
}
