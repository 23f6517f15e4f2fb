using UnityEngine;

/// <summary>
/// Holds the shield value, from 0 to 1, and shows it as the x scale of the jauge.
/// </summary>
public class ShieldJauge : MonoBehaviour
{
    public static ShieldJauge manager;

    /// <summary>
    /// Shield lost or regained by one DecreaseShield or IncreaseShield.
    /// </summary>
    public float step;
    public Transform jauge;

    float shieldValue;

    public float ShieldValue
    {
        get
        {
            return shieldValue;
        }
    }

    public bool noMoreShield
    {
        get
        {
            return shieldValue <= 0;
        }
    }

    void Awake()
    {
        if (!manager) manager = this;
    }

    public void Init()
    {
        SetShieldValue(1);
    }

    public void DecreaseShield()
    {
        SetShieldValue(Mathf.Clamp01(shieldValue - step));
    }

    public void IncreaseShield()
    {
        SetShieldValue(Mathf.Clamp01(shieldValue + step));
    }

    void SetShieldValue(float value)
    {
        shieldValue = value;
        jauge.localScale = new Vector3(shieldValue, jauge.localScale.y, jauge.localScale.z);
    }
}
