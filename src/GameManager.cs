/*
 * Runs a timed round: Start starts the level systems and music, then Replay resets score, timer
 * and each manager for a new run. While step is run and the in-game menu is closed, Update counts
 * the timer down, adds distance score and ends the game when the shield is gone or time is up,
 * saving the score and opening the game-over popup. The collision handlers change score, shield,
 * speed or timer, and each does so only during run. Score is shown and saved rounded down to a
 * multiple of 10.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public enum STEPS
    {
        menu,
        instructions,
        garlezo,
        levels,
        players,
        options,
        moregames,
        launchball,
        run,
        loseball,
        losegame,
        winlevel,
        gameOver
    }

    /// <summary>
    /// Set by the first Awake; later instances neither replace it nor destroy themselves, and it is
    /// not kept across scene loads.
    /// </summary>
    public static GameManager manager;

    [HideInInspector]
    public STEPS step = STEPS.menu;

    [HideInInspector]
    public float timeStartGame;

    public float maxGameDuration;
    public float additionalTime;
    [HideInInspector]
    public float gameTimer;
    public SpriteText timerSpriteText;

    public GameObject textSinPrefab;

    [HideInInspector]
    public int score;
    public CruiseOnPath cruiseCamera;
    public SpriteText scoreSpriteText;

    public float kScoreDistance;

    /// <summary>
    /// Unity treats a destroyed object as null, so destroying the menu object ends this state.
    /// </summary>
    public bool isMenuDisplayed
    {
        get
        {
            return menuInGame != null;
        }
    }


    public GameObject menuInGamePrefab;
    private GameObject menuInGame;

    public bool isGameOverPopupDisplayed
    {
        get
        {
            return gameOverPopup != null;
        }
    }


    private GameObject gameOverPopup;

    public string mode
    {
        get
        {
            return "NA";
        }
    }

    /// <summary>
    /// Measured from the last Replay.
    /// </summary>
    public float elapsedTime
    {
        get
        {
            return Time.time - timeStartGame;
        }
    }


    void Awake()
    {
        if (!GameManager.manager)
        {
            GameManager.manager = this;
        }
    }


    // Use this for initialization
    void Start()
    {
       DoorsPattern.manager.start();
       Tunnel.manager.start();  
       CruiseOnPath.manager.start();

       SoundsManager.manager.PlayMusic();

       Replay();
    }
    public void Replay()
    {
        Debug.Log("REPLAY");
        step = STEPS.run;
        timeStartGame = Time.time;
        score = 0;

        ObjectRecyclerManagement.manager.Init();
        SpeedManager.manager.Init();
        DoorsPattern.manager.Init();
        Tunnel.manager.Init();
        CruiseOnPath.manager.Init();
        ColorsCombining.manager.Init();
        ShieldJauge.manager.Init();

        SoundsManager.manager.PlaySound("PEOPLEPANIC",1);

        nComboCoins = 0;
        lastTimeHitACoin = 0;

        // The extra second makes the first frame already show the full duration: with 60, the
        // timer starts at 61 and reads 60.98, shown as 60.
        gameTimer = maxGameDuration +1;
    }

    void HitADoor()
    {
        if (step == STEPS.run)
        {
            ShieldJauge.manager.DecreaseShield();
            SpeedManager.manager.SendMessage("SetSpeedToAFractionOfMinSpeed", .3f, SendMessageOptions.DontRequireReceiver);
        }
    }

    void HitA4ColorsDoor(ColorForDoor colorForDoor)
    {
        Debug.Log("HitA4ColorsDoor: " + colorForDoor.color + "     balll color: " + Ball.manager.ballColor); 

        // The door's color must match the ball's; a missing ColorForDoor counts as a wrong color.
        if (step == STEPS.run && colorForDoor && colorForDoor.color== Ball.manager.ballColor)
        {
            // The shield only grows while below 1; at full, a match gives no sound either.
            if (ShieldJauge.manager.ShieldValue < 1)
            {
                ShieldJauge.manager.IncreaseShield();
                SoundsManager.manager.PlaySound("JAUGEFILLSUP");
                
            }
        }
        else if (step == STEPS.run){
            // you hit the wrong color
            if (ShieldJauge.manager.ShieldValue < 1)
            {
                SoundsManager.manager.PlaySound("WRONGCOLOR");
            }
        }
    }


    [HideInInspector]
    public int nComboCoins;
    float lastTimeHitACoin;
    public void HitACoin(float score)
    {
         if (step == STEPS.run)
         {
             // Coins caught within 0.5 s of each other build a combo; a longer gap resets it to 0.
             if (Time.time - lastTimeHitACoin < .5)
             {
                 nComboCoins++;
             }
             else
             {
                 nComboCoins = 0;
             }

             lastTimeHitACoin = Time.time;

             // Each combo step multiplies by 1.2: a coin worth 10 with coefficient 1 and
             // nComboCoins 2 adds (int)(10 × 1.44) = 14.
             this.score += (int)(score*ColorsCombining.manager.scoreCoef*Mathf.Pow(1.2f, nComboCoins));
            Debug.Log("HITACOIN");
         }
    }

    void HitXtraTime(float score)
    {
         if (step == STEPS.run)
         {
             this.score += (int)(score*ColorsCombining.manager.scoreCoef);
             gameTimer += additionalTime;
             Debug.Log("HITXTRATIME");

             GameObject textSin = Instantiate(textSinPrefab) as GameObject;
             textSin.transform.localEulerAngles = Vector3.zero;
             textSin.GetComponent<ScoreCoef>().text = "Extra Time";

             SoundsManager.manager.PlaySound("BALLTAKE4GEMS");
         }   
    }
   void HitBonusColor(ColorsCombining.COLOR color)
    {
           if (step == STEPS.run)
           {
               ColorsCombining.manager.SetColorToValue(color, true);
               score += (int)(200 * ColorsCombining.manager.scoreCoef);
           }    
    }

    public void SaveScore()
    {
        // Both values get the rounded score, e.g. 1237 becomes 1230.
        PlayersManager.manager.currentPlayerBestScore = score / 10 * 10;
        PlayersManager.manager.currentPlayerLatestScore = score / 10 * 10;
    }
    
    // Update is called once per frame
    void Update()
    {
        if (step == STEPS.run && ! isMenuDisplayed){
            // Clamping at 0 lets the exact gameTimer == 0 test below end the game.
            gameTimer = Mathf.Max(gameTimer - Time.deltaTime, 0);
            // Above 10 s the whole seconds always show; from 10 s down they blink, shown only when
            // the tenths digit is above 4: 7.6 shows 7, 7.3 shows nothing.
            timerSpriteText.Text = gameTimer > 10 || (int)(gameTimer * 10) % 10 > 4 ? ((int)gameTimer).ToString() : string.Empty;

            // Distance score is truncated to an int each frame, so short per-frame distances can
            // add nothing.
            score += (int) (cruiseCamera.distanceParcourue * kScoreDistance*ColorsCombining.manager.scoreCoef);
            int scoreToDisplay = score / 10 * 10;
            scoreSpriteText.Text = scoreToDisplay.ToString();
      
         
            // Switching step to gameOver stops this block from running again next frame.
            if ( ShieldJauge.manager.noMoreShield || 
                (gameTimer == 0  ))
            {
                SpeedManager.manager.SetSpeed(.1f); 
                step = STEPS.gameOver;
                SaveScore();
                // Keeping the returned object lets isGameOverPopupDisplayed follow the popup's
                // lifetime.
                gameOverPopup = GarlezoManager.manager.OpenGameOverPopup();
                SoundsManager.manager.PlaySound("GAMEOVER");
            }
        }
    }



    #region android
    /// <summary>
    /// Opens the in-game menu only once; while it is open Update freezes the timer and score.
    /// </summary>
    void BackButtonHasBeenHit()
    {
        Debug.Log("Back Button has been hit");

        if (!isMenuDisplayed)
            menuInGame = Instantiate(menuInGamePrefab) as GameObject;
    }
    #endregion
}
