/*
 * Handles the ball's trigger collisions by the other collider's tag: coins score, plain and
 * four-color doors are struck, color bonuses recolor the particles, and extra-time pickups add
 * time. Each event goes to GameManager, and most play a sound. Per-color particle animations are
 * set as an inspector list and copied into a dictionary at Start for lookup. A new ball replaces
 * any earlier one by destroying the old ball's whole GameObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Ball : MonoBehaviour
{
    public static Ball manager;

    ///////////////////////////////////////////
    public ShakeTheBall shakeTheBall;

    public Material materialBall;
    public Texture2D textureBall;

    public ParticleAnimator colorParticlesAnimator;
    public ParticleRenderer colorParticleRenderer;

    public List<BallColorAnimation> listBallColorAnimation = new List<BallColorAnimation>();
    /// <summary>
    /// Filled from listBallColorAnimation in Start, where Dictionary.Add throws if two list entries
    /// share a color.
    /// </summary>
    Dictionary<ColorsCombining.COLOR, BallColorAnimation> dicoBallColorAnimation = new Dictionary<ColorsCombining.COLOR, BallColorAnimation>();

    public ColorsCombining.COLOR ballColor;
    ///////////////////////////////////////////

    [System.Serializable]
    public class BallColorAnimation
    {
        public ColorsCombining.COLOR color;
        public Color mainTintColor;
        public Color[] colorAnimation;
    }

    /// <summary>
    /// A color with no configured animation is ignored, leaving the particles as they were.
    /// </summary>
    void SetParticlesColor(ColorsCombining.COLOR color)
    {
        if (dicoBallColorAnimation.ContainsKey(color))
        {
            colorParticlesAnimator.colorAnimation = dicoBallColorAnimation[color].colorAnimation;
            colorParticleRenderer.material.SetColor("_TintColor", dicoBallColorAnimation[color].mainTintColor);
        }
    }

    /////////////////////////////
    // SINGLETON :
    void Awake()
    {
        if (manager)
        {
            Destroy(manager.gameObject);
        }

        manager = this;
    }

    void Start()
    {
        foreach (BallColorAnimation ballColorAnim in listBallColorAnimation)
        {
            dicoBallColorAnimation.Add(ballColorAnim.color, ballColorAnim);
        }
        // Replaces any inspector-assigned renderer with the one on the animator's GameObject, so
        // the tint goes to that renderer.
        colorParticleRenderer = colorParticlesAnimator.GetComponent<ParticleRenderer>();

        // Applies the starting ballColor, which works only after the dictionary and renderer are
        // set up above.
        SetParticlesColor(ballColor);
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.tag.Equals("Coin"))
        {
            Debug.Log("COLLISION with " + col.collider.name);
            Coin coin = col.GetComponent<Coin>();
            GameManager.manager.HitACoin(coin.score);
            coin.CoinHasBeenHit();

            SoundsManager.manager.PlaySound("BALLTAKECOIN");
        }
        else
            if (col.tag.Equals("Door"))
            {
                // DontRequireReceiver means nothing is reported if GameManager has no matching
                // method.
                GameManager.manager.SendMessage("HitADoor", SendMessageOptions.DontRequireReceiver);

                float timeAnim = 0.35f;

                Door door = col.GetComponent<Door>();
                // The trigger may sit on a child of the door, so the Door component is looked up
                // on the parent when absent.
                if (!door) door = col.transform.parent.GetComponent<Door>();
                door.DoorHasBeenHit(timeAnim, true);

                shakeTheBall.enabled = true;

                // A plain door also turns every color button off and resets the score multiplier
                // to 1.
                ColorsCombining.manager.ResetColors();
                ColorsCombining.manager.SetScoreCoef(1);

                SoundsManager.manager.PlaySound("BALLHITDOOR");
            }
            else
                if (col.tag.Equals("Door4Colors"))
                {
                    GameManager.manager.SendMessage("HitA4ColorsDoor", col.GetComponent<ColorForDoor>(), SendMessageOptions.DontRequireReceiver);

                    Door door = col.GetComponent<Door>();
                    if (!door) door = col.transform.parent.GetComponent<Door>();
                    float timeAnim = 0.35f;
                    // Unlike a plain door, this passes false with the same 0.35 animation time.
                    door.DoorHasBeenHit(timeAnim, false);
                }
                else
                    if (col.tag.Equals("BonusColor"))
                    {
                        BonusColor bonusColor = col.GetComponent<BonusColor>();
                        SetParticlesColor(bonusColor.color);
                        // Both the particles and ballColor take the bonus color.
                        ballColor = bonusColor.color;
                        GameManager.manager.SendMessage("HitBonusColor", bonusColor.color, SendMessageOptions.DontRequireReceiver);
                        bonusColor.BonusColorHasBeenHit();

                        SoundsManager.manager.PlaySound("BALLTAKEGEM");
                    }
                    else
                        if (col.tag.Equals("XtraTime"))
                        {
                            Debug.Log("COLLISION with " + col.collider.name);
                            ExtraTime extraTime = col.GetComponent<ExtraTime>();
                            GameManager.manager.SendMessage("HitXtraTime", extraTime.score, SendMessageOptions.DontRequireReceiver);
                            extraTime.ExtraTimeHasBeenHit();

                            SoundsManager.manager.PlaySound("BALLTAKEGEM");
                        }
    }

    void Update()
    {

	}
}
