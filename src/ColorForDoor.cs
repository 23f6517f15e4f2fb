/*
 * Holds a color that Ball forwards to GameManager when a four-color door is hit.
 */
using UnityEngine;

public class ColorForDoor : MonoBehaviour
{
    public ColorsCombining.COLOR color;
}
