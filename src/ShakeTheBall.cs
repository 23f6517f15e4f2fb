using UnityEngine;

/// <summary>
/// Once enabled, shakes its object around where it was for duration seconds, then puts it back and
/// disables itself.
/// </summary>
public class ShakeTheBall : MonoBehaviour
{
    public float duration;
    public float amplitude;

    Vector3 initLocalPosition;
    float timeStartShake;

    void OnEnable()
    {
        initLocalPosition = transform.localPosition;
        timeStartShake = Time.time;
    }

    void Update()
    {
        if (Time.time - timeStartShake < duration)
        {
            transform.localPosition = initLocalPosition + Random.insideUnitSphere * amplitude;
        }
        else
        {
            transform.localPosition = initLocalPosition;
            enabled = false;
        }
    }
}
