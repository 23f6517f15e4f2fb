/*
 * Spreads the two arrows apart to fit the screen's aspect ratio, once, then removes itself.
 */
using UnityEngine;

public class PositionArrows : MonoBehaviour {

    public Transform leftArrow;
    public Transform rightArrow;
    public float refScreenRatio ;
	
    void Start()
    {
        float distanceArrows = rightArrow.localPosition.x - leftArrow.localPosition.x;
        // Each arrow moves half the widened gap: distance 10 at ratio 1.78 against 1.5 gives 10 ×
        // (1.78/1.5 − 1)/2 ≈ 0.93 outward; a narrower screen moves them inward.
        float deltaPosition = distanceArrows * ((float)Screen.width / (float)Screen.height / refScreenRatio -1)/2;
        leftArrow.localPosition += new Vector3(- deltaPosition, 0,0);
        rightArrow.localPosition+= new Vector3(deltaPosition, 0,0);

        Destroy(this);
    }
}
