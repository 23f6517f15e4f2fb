using UnityEngine;

/// <summary>
/// Blinks the colour buttons for duration seconds, then resets the colours and removes itself.
/// </summary>
public class ToggleButtonBlink : MonoBehaviour
{
    public float duration;

    float timeStartBlink;

    // duration is set right after AddComponent, so the start time is taken in Start.
    void Start()
    {
        timeStartBlink = Time.time;
    }

    void Update()
    {
        if (Time.time - timeStartBlink < duration)
        {
            // The buttons switch between off and on every 0.2 s.
            string state = ((int)(Time.time / 0.2f)) % 2 == 0 ? "off" : "on";
            foreach (UIStateToggleBtn btn in ColorsCombining.manager.buttons)
            {
                btn.SetToggleState(state);
            }
        }
        else
        {
            ColorsCombining.manager.ResetColors();
            Destroy(this);
        }
    }
}
