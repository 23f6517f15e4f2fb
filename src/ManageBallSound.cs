/*
 * Mutes the ball while sound is off or the menu or game-over popup is shown, otherwise restores
 * the volume read at Start, and maps SpeedRatio linearly onto pitch.
 */
using UnityEngine;

public class ManageBallSound : MonoBehaviour {
	public AudioSource audioSource;
	public float minPitch;
	public float maxPitch;

	private float initVolume;

	// Use this for initialization
	void Start () {
		initVolume = audioSource.volume;
	}
	
	// Update is called once per frame
	void Update () {
		audioSource.volume = (SoundsManager.manager.isSoundON & !GameManager.manager.isMenuDisplayed & !GameManager.manager.isGameOverPopupDisplayed) ? initVolume : 0f ;
		audioSource.pitch = minPitch + (maxPitch - minPitch) * SpeedManager.manager.SpeedRatio;
	}
}
