/*
 * Logs a message whenever any collider enters this object's trigger.
 */
using System;
using UnityEngine;

public class DetectBallObstacleCollision : MonoBehaviour
{
    void OnTriggerEnter(Collider col)
    {
        Debug.Log("COLLISION");
        if (col.name.Equals("Ball"))
        {
        }
    }
}
