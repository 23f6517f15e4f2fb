/*
 * Spins the attached object around its forward axis at `speed` degrees per second, and the spin
 * can be paused.
 */
using UnityEngine;

public class CubeRotator : MonoBehaviour{
    Transform cube;
    public float speed = 15f;
    bool shouldRotate = true;

    void Start()
    {
        cube = GetComponent<Transform>();
    }

    void Update()
    {
        if (shouldRotate) cube.Rotate(Vector3.forward, Time.deltaTime * speed);   
    }

    /// <summary>
    /// Flips the flag that Update checks every frame.
    /// </summary>
    public void togglePauseRotation() {
        Debug.Log("toggle pause");
        shouldRotate = !shouldRotate;
    }

}
