/*
 * Flashes the GlowEffect on this object for duration seconds, with intensity following
 * abs(sin(t·π/duration))·maxGlowIntensity. For example, with duration 2 and max 3, the intensity
 * peaks at 3 when t is 1 and falls back toward 0. EndGlow then disables the effect and removes
 * this component.
 */
using UnityEngine;

public class BlitzCameraGlow : MonoBehaviour
{
    GlowEffect glowEffect;

    /////////////////////////////////////////
    // EDITABLE
    public float duration;
    public float maxGlowIntensity;
    // EDITABLE
    /////////////////////////////////////////

    /////////////////////////////////////////
    // PRIVATE
    float timeStart;
    /////////////////////////////////////////
    // PRIVATE

    void EndGlow()
    {
        glowEffect.enabled = false;
        Destroy(this);
    }

    void Start()
    {
        glowEffect = GetComponent<GlowEffect>();
        glowEffect.enabled = true;
        glowEffect.glowIntensity = 0;

        timeStart = Time.time;

        Invoke("EndGlow", duration);
    }

    void Update()
    {
        glowEffect.glowIntensity = Mathf.Abs(Mathf.Sin((Time.time - timeStart) * Mathf.PI / duration) * maxGlowIntensity);
    }
}
