/*
 * Moves scrollList by deltaRelMove in its 0–1 scroll range on arrow messages, ignoring empty lists
 * and clicks already at the end; at 0.95 with a step of 0.1 the right arrow lands on 1.
 */
using UnityEngine;

public class ManageArrowClick : MonoBehaviour
{
    public UIScrollList scrollList;
    public float deltaRelMove;

    void LeftArrowHasBeenClicked()
    {
        if (scrollList.Count > 0 && scrollList.ScrollPosition > 0)
        {
            scrollList.ScrollListTo(Mathf.Clamp01(scrollList.ScrollPosition - deltaRelMove));
        }
    }

    void RightArrowHasBeenClicked()
    {
        if (scrollList.Count > 0 && scrollList.ScrollPosition < 1)
        {
            scrollList.ScrollListTo(Mathf.Clamp01(scrollList.ScrollPosition + deltaRelMove));
        }
    }
}
