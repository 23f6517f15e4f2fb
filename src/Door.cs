using UnityEngine;

/// <summary>
/// Marks a door as hit by moving its colliders to the "ignore Collisions" layer, lets it tumble
/// away when asked, and frees it for its pool after the animation time.
/// </summary>
public class Door : MonoBehaviour
{
    public DoorMovesAfterHit doorMovesAfterHit;

    Collider[] colliders;

    void Awake()
    {
        // Read while the new instance is still active, so the children's colliders are found.
        colliders = GetComponentsInChildren<Collider>();
    }

    public void DoorHasBeenHit(float timeAnim, bool moveAway)
    {
        SetCollidersLayer(LayerMask.NameToLayer("ignore Collisions"));

        if (moveAway)
        {
            doorMovesAfterHit.enabled = true;
        }

        Invoke("FreeDoor", timeAnim);
    }

    void FreeDoor()
    {
        // Inactive means free for the door's ObjectRecycler.
        gameObject.SetActiveRecursively(false);
    }

    void SetCollidersLayer(int layer)
    {
        foreach (Collider collider in colliders)
        {
            collider.gameObject.layer = layer;
        }
    }

    /// <summary>
    /// Each reuse restores the Default layer and stops the tumble, so the door can be hit again.
    /// </summary>
    void OnEnable()
    {
        doorMovesAfterHit.enabled = false;
        SetCollidersLayer(LayerMask.NameToLayer("Default"));
        CancelInvoke("FreeDoor");
    }
}
