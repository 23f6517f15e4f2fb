/*
 * While enabled, tumbles the door with randomly signed rotations about its local axes. If the
 * parent is a TunnelElement, it also drags the door along the spine points of the next two tunnel
 * elements from Tunnel. Disabling drops that path, so on a later enable without such a parent the
 * door only rotates.
 */
using System;
using UnityEngine;

public class DoorMovesAfterHit : MonoBehaviour
{
    public float speed;
    public float speedRot;

    float signX, signY, signZ;
    Vector3[] spineNextTunnelElmt;
    int indexPath;

    void OnDisable()
    {
        Debug.Log("DoorMovesAfterHit OnDisable()");
        spineNextTunnelElmt = null;
    }

    void OnEnable()
    {
        Debug.Log("DoorMovesAfterHit OnEnable()");
        signX = Mathf.Sign(UnityEngine.Random.value - 0.5f);
        signY = Mathf.Sign(UnityEngine.Random.value - 0.5f);
        signZ = Mathf.Sign(UnityEngine.Random.value - 0.5f);

        if (transform.parent)
        {
            TunnelElement tunnelElmt = transform.parent.GetComponent<TunnelElement>();
            if (tunnelElmt)
            {
                spineNextTunnelElmt = Tunnel.manager.GetNextTunnelElementsSpine(tunnelElmt, 2);
                indexPath = 5;
            }
        }
    }

    void Update()
    {
        if (spineNextTunnelElmt != null)
        {
            transform.position = Vector3.Lerp(transform.position, spineNextTunnelElmt[indexPath], Time.deltaTime * 10f * SpeedManager.manager.Speed);
            // The target point advances every third frame and is clamped at the last point, where
            // the door settles. Each frame the position eases toward the target by
            // deltaTime·10·speed.
            indexPath = Mathf.Clamp((Time.frameCount % 3) == 0 ? indexPath + 1 : indexPath, 0, spineNextTunnelElmt.Length - 1);
        }

        transform.RotateAround(transform.position, transform.TransformDirection(Vector3.right), signX * speedRot * Time.deltaTime);
        transform.RotateAround(transform.position, transform.TransformDirection(Vector3.forward), signZ * 1.5f * speedRot * Time.deltaTime);
        transform.RotateAround(transform.position, transform.TransformDirection(Vector3.up), signY * 1.5f * 1.5f * speedRot * Time.deltaTime);
    }
}
