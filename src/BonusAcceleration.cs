/*
 * When an object tagged Ball enters the trigger, sends IncreaseSpeed with argument 1 to
 * SpeedManager.
 */
using System;
using UnityEngine;

public class BonusAcceleration : Bonus
{
    void OnTriggerEnter(Collider col)
    {
        if (col.tag.Equals("Ball"))
        {
            SpeedManager.manager.SendMessage("IncreaseSpeed", 1, SendMessageOptions.DontRequireReceiver);
        }
    }
}
