/*
 * Abstract base for bonus behaviours, each carrying an integer nPatternGroup.
 */
using UnityEngine;

public abstract class Bonus : MonoBehaviour
{
    public int nPatternGroup;
}
