/*
 * Each frame until it fires, checks whether the object is within distance of the main camera. Once
 * it is, it attaches a FadeAway component and removes itself. The fade speed is speedFadeAway
 * scaled by the current SpeedManager speed.
 */
using UnityEngine;

public class AddFadeAwayScriptWhenNearCamera : MonoBehaviour
{
    public float distance;
    public float speedFadeAway;

    ///////////////////////////////////////////
    // PRIVATE
    FadeAway fadeAway;
    ///////////////////////////////////////////
    // PRIVATE

    void FadeAway(float speed)
    {
        if (fadeAway == null)
        {
            // Add the FadeAway MonoBehaviour script
            fadeAway = gameObject.AddComponent<FadeAway>();
            fadeAway.speed = speed;

            // This component has become useless
            Destroy(this);
        }
    }

    void Update()
    {
        if (fadeAway == null)
        {
            if ((transform.position - Camera.main.transform.position).magnitude < distance)
            {
                // For example, speedFadeAway 2 at a game speed of 1.5 gives a fade speed of 3.
                FadeAway(speedFadeAway * SpeedManager.manager.Speed);
            }
        }
    }
}
