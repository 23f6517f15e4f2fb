using UnityEngine;

/// <summary>
/// Holds the run speed. During a run it grows back toward maxSpeed; bonuses move it by steps.
/// </summary>
public class SpeedManager : MonoBehaviour
{
    public static SpeedManager manager;

    public float minSpeed;
    public float maxSpeed;
    /// <summary>
    /// Speed regained per second toward maxSpeed while running.
    /// </summary>
    public float acceleration;
    /// <summary>
    /// Speed change of one IncreaseSpeed or DecreaseSpeed step.
    /// </summary>
    public float speedStep;

    float speed;

    public float Speed
    {
        get
        {
            return speed;
        }
    }

    /// <summary>
    /// 0 at minSpeed, 1 at maxSpeed.
    /// </summary>
    public float SpeedRatio
    {
        get
        {
            return Mathf.Clamp01((speed - minSpeed) / (maxSpeed - minSpeed));
        }
    }

    void Awake()
    {
        if (!manager) manager = this;
    }

    public void Init()
    {
        speed = minSpeed;
    }

    public void SetSpeed(float value)
    {
        speed = value;
    }

    public void SetSpeedToAFractionOfMinSpeed(float fraction)
    {
        // Not clamped: a hit door drops the speed below minSpeed for a moment.
        speed = minSpeed * fraction;
    }

    public void IncreaseSpeed(int nSteps)
    {
        speed = Mathf.Clamp(speed + nSteps * speedStep, minSpeed, maxSpeed);
    }

    public void DecreaseSpeed(int nSteps)
    {
        // Never raises a speed that a hit door dropped below minSpeed.
        speed = Mathf.Min(speed, Mathf.Clamp(speed - nSteps * speedStep, minSpeed, maxSpeed));
    }

    void Update()
    {
        if (GameManager.manager.step == GameManager.STEPS.run && !GameManager.manager.isMenuDisplayed)
        {
            speed = Mathf.Min(speed + acceleration * Time.deltaTime, maxSpeed);
        }
    }
}
