/*
 * When an object tagged Ball enters the trigger, sends DecreaseSpeed with argument 1 to
 * SpeedManager.
 */
using System;
using UnityEngine;

public class BonusDecceleration : Bonus
{
    void OnTriggerEnter(Collider col)
    {
        if (col.tag.Equals("Ball"))
        {
            SpeedManager.manager.SendMessage("DecreaseSpeed", 1, SendMessageOptions.DontRequireReceiver);
        }
    }
}
