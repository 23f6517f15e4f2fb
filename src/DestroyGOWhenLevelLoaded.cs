/*
 * Destroys its GameObject on the first frame the loaded level index equals loadedLevel.
 */
using UnityEngine;

public class DestroyGOWhenLevelLoaded : MonoBehaviour
{
    public int loadedLevel;

    void Update()
    {
        if (Application.loadedLevel == loadedLevel)
        {
            Destroy(gameObject);
        }
    }
}
