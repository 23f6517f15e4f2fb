/*
 * Tracks which of four colors are collected through toggle buttons indexed by COLOR and turns a
 * full set into a higher score multiplier. Each frame with all buttons on and no blink running,
 * the multiplier rises by one and a "SCORE xN" prefab is spawned. A sound also plays, and a
 * ToggleButtonBlink is added for 3 seconds. While that blink exists, ToggleColor and
 * SetColorToValue do nothing. Init sets the multiplier back to 1, removes any blink and turns
 * every button off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ColorsCombining : MonoBehaviour
{
    public static ColorsCombining manager;

    /// <summary>
    /// These values are used as indices into buttons, so buttons must follow this order and hold at
    /// least four entries.
    /// </summary>
    public enum COLOR { yellow = 0, red = 1, blue = 2, green = 3 };

    public SpriteText scoreCoefSpriteText;
    public GameObject scoreCoefPrefab;

    public UIStateToggleBtn[] buttons;

    public GameObject[] bonusColorPrefabs;

    public float scoreCoef;

    // PRIVATE
    ToggleButtonBlink buttonsBlink;

    void Awake()
    {
        if (!manager) manager = this;
    }

    public bool allColorsOn
    {
        get
        {
            foreach (UIStateToggleBtn btn in buttons)
            {
                if (btn.StateName.Equals("off")) return false;
            }
            return true;
        }
    }

    public COLOR colorBonusNotYetTaken
    {
        get
        {
            List<int> colorsIndexOff = new List<int>();
            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttons[i].StateName.Equals("off"))
                    colorsIndexOff.Add(i);
            }
            if (colorsIndexOff.Count == 0)
                return (COLOR)UnityEngine.Random.Range(0, 4);
            return (COLOR)colorsIndexOff[UnityEngine.Random.Range(0, colorsIndexOff.Count)];
        }
    }

	public void ToggleColor(COLOR color)
    {
        if (buttonsBlink == null)
        {
            buttons[(int)color].ToggleState();
        }
	}

    public void SetColorToValue(COLOR color, bool activated)
    {
        if (buttonsBlink == null)
        {
            buttons[(int)color].SetToggleState(activated ? "on" : "off");
        }
    }

    public void ResetColors()
    {
        foreach (UIStateToggleBtn btn in buttons)
        {
            btn.SetToggleState("off");
        }
    }

    void DisplayScoreCoef()
    {
        GameObject scoreCoefGO = Instantiate(scoreCoefPrefab) as GameObject;
        scoreCoefGO.transform.localEulerAngles = Vector3.zero;
        scoreCoefGO.GetComponent<ScoreCoef>().text = "SCORE x" + (int)scoreCoef;
    }

    public void Init()
    {
        scoreCoef = 1;
        scoreCoefSpriteText.Text = "x" + ((int)scoreCoef).ToString();
        if (buttonsBlink) Destroy(buttonsBlink);
        ResetColors();
    }

    public void SetScoreCoef(float value)
    {
        scoreCoef = value;
        scoreCoefSpriteText.Text = "x" + ((int)scoreCoef).ToString();
    }

	void Update()
    {
        if (buttonsBlink == null)
        {
            if (allColorsOn)
            {
                SetScoreCoef(scoreCoef + 1);
                DisplayScoreCoef();
                buttonsBlink = gameObject.AddComponent<ToggleButtonBlink>();
                buttonsBlink.duration = 3f;

                SoundsManager.manager.PlaySound("BALLTAKE4GEMS", 1.5f);
            }
        }
	}
}
