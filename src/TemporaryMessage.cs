/*
 * Shows its text and destroys itself after duration.
 */
using UnityEngine;

public class TemporaryMessage : MonoBehaviour
{
	public SpriteText spriteText;
	public float duration;
	public string text;
	public float height;
	
	TemporaryMessage[] tempMessages;

	// Use this for initialization
	void Start () {
		spriteText.Text = text;
		tempMessages = FindObjectsOfType(typeof(TemporaryMessage)) as TemporaryMessage[];
		Vector3 position = transform.position;
		// Each message rises by height for every other message that exists: with three on screen,
		// this one moves up 2*height.
		position.y += height * (tempMessages==null ? 0 : (tempMessages.Length - 1));
		transform.position = position;
		Destroy(gameObject, duration);
	}
}
