// The rules of a run: steering, coin combos, the colour multiplier, extra time, doors, shield,
// speed and timer.
using System.Linq;
using UnityEngine;
using Xunit;

public class RunTests
{
	// A run with its in-game menu shown: nothing moves, so hits are only the test's own.
	static void FrozenRun()
	{
		Play.ToRun();
		// The in-game menu stops the run, and the score is reset so the asserts count only the
		// hits the test makes.
		Play.Do("send GameManager BackButtonHasBeenHit", "run 0.5");
		GameManager.manager.score = 0;
	}

	/// <summary>
	/// Measuring from the camera keeps the asserts independent of how far the run has moved along.
	/// </summary>
	static Vector3 BallFromCamera { get { return Ball.manager.transform.position - Camera.main.transform.position; } }

	[Fact]
	public void TiltRollsTheBallAboutTheTunnelAndASteeredRunRunsOutOfTime()
	{
		Play.ToRun();
		Play.Do("tilt 0 1", "run 0.5");
		// After half a second of full tilt the ball sits 1.5 units to one side of the camera and
		// level with it.
		Assert.Equal(1.5f, Mathf.Abs(BallFromCamera.x), 3);
		Assert.Equal(0, BallFromCamera.y, 3);
		Play.Do("send GameManager BackButtonHasBeenHit", "run 0.5");
		Assert.Equal(0, BallFromCamera.y, 3);
		// A replay puts the ball back 1.5 units below the camera once the tilt is level again.
		Play.Do("tilt 0 0", "tap ReplayButton");
		Assert.Equal(-1.5f, BallFromCamera.y, 3);
		// Away from the pickups' row: no extra time, so the clock ends the run; the distance scores.
		Play.Do("tilt 0 1", "run 0.3", "tilt 0 0", "run 61");
		Assert.Equal(GameManager.STEPS.gameOver, GameManager.manager.step);
		Assert.Equal(0, GameManager.manager.gameTimer);
		Assert.False(ShieldJauge.manager.noMoreShield);
		Assert.True(GameManager.manager.score > 5000);
		// The score shown is rounded down to tens.
		Assert.Contains("Your score : " + GameManager.manager.score / 10 * 10 + " /", Play.Screen);
	}

	[Fact]
	public void ADemiDoorTouchedOnBothPartsTakesOneStepAndAHitPickupEasesAway()
	{
		FrozenRun();
		GameObject door = ObjectRecyclerManagement.manager.nextFreeDoor(DoorsPattern.TYPE.demi);
		// Placing the door 1.5 above the ball makes it touch both halves in the same frame.
		door.transform.position = Ball.manager.transform.position + new Vector3(0, 1.5f, 0);
		Play.Do("run 0.1");
		// The shield drops once, from 1 to 0.75, even though both halves were touched.
		Assert.Equal(0.75f, ShieldJauge.manager.ShieldValue);
		// The first coin found that has a parent transform is the one hit.
		Coin coin = Object.FindObjectsOfType(typeof(Coin)).Cast<Coin>().First(c => c.transform.parent);
		Ball.manager.SendMessage("OnTriggerEnter", coin.collider);
		Vector3 target = Play.Field<Vector3[]>(coin.extraTimeMovesAfterHit, "spineNextTunnelElmt")[5];
		float before = (coin.transform.position - target).magnitude;
		Play.Do("run 0.03");
		// After 0.03 seconds the coin is between 20% and 90% of its earlier distance to the sixth
		// spine point, so it has moved toward it without reaching it.
		Assert.InRange((coin.transform.position - target).magnitude, before * 0.2f, before * 0.9f);
	}

	[Fact]
	public void CoinsWithinHalfASecondMakeACombo()
	{
		FrozenRun();
		GameManager.manager.HitACoin(10);
		Play.Do("run 0.2");
		GameManager.manager.HitACoin(10);
		Play.Do("run 0.2");
		GameManager.manager.HitACoin(10);
		// Each coin inside the half-second window is worth 2 more than the one before: 10, then
		// 12, then 14, for a total of 36, with 2 combo coins.
		Assert.Equal(10 + 12 + 14, GameManager.manager.score);
		Assert.Equal(2, GameManager.manager.nComboCoins);
		Play.Do("run 0.6");
		GameManager.manager.HitACoin(10);
		// After a 0.6-second gap the combo restarts, so the coin is worth its base 10 (36 + 10 =
		// 46) and the count returns to 0.
		Assert.Equal(46, GameManager.manager.score);
		Assert.Equal(0, GameManager.manager.nComboCoins);
		GameManager.manager.step = GameManager.STEPS.gameOver;
		GameManager.manager.HitACoin(10);
		// Once the game is over, a hit adds nothing.
		Assert.Equal(46, GameManager.manager.score);
	}

	[Fact]
	public void FourColoursRaiseTheMultiplierUntilADoor()
	{
		FrozenRun();
		GameManager.manager.SendMessage("HitBonusColor", ColorsCombining.COLOR.red);
		// With the multiplier at 1, a red bonus gives 200.
		Assert.Equal(200, GameManager.manager.score);
		foreach (ColorsCombining.COLOR color in new[] { ColorsCombining.COLOR.yellow, ColorsCombining.COLOR.blue, ColorsCombining.COLOR.green })
			ColorsCombining.manager.SetColorToValue(color, true);
		Play.Do("run 0.1");
		Assert.Equal(2, ColorsCombining.manager.scoreCoef);
		Assert.Contains("text ScoreCoef \"x2\"", Play.Screen);
		Assert.Contains("text Text \"SCORE x2\"", Play.Screen);
		ColorsCombining.manager.SetColorToValue(ColorsCombining.COLOR.red, false);
		// After 3.1 seconds without red, the buttons are all off and the blinking component is
		// gone, but the multiplier stays at 2.
		Play.Do("run 3.1");
		Assert.All(ColorsCombining.manager.buttons, b => Assert.Equal("off", b.StateName));
		Assert.Null(ColorsCombining.manager.GetComponent<ToggleButtonBlink>());
		Assert.Equal(2, ColorsCombining.manager.scoreCoef);
		GameManager.manager.SendMessage("HitBonusColor", ColorsCombining.COLOR.red);
		// The same red bonus now adds 400, which is 200 times the multiplier of 2.
		Assert.Equal(600, GameManager.manager.score);
		// Touching the first collider of a closed door resets the multiplier to 1.
		Ball.manager.SendMessage("OnTriggerEnter", ObjectRecyclerManagement.manager.nextFreeDoor(DoorsPattern.TYPE.fermee).GetComponentsInChildren<Collider>()[0]);
		Assert.Equal(1, ColorsCombining.manager.scoreCoef);
		Assert.All(ColorsCombining.manager.buttons, b => Assert.Equal("off", b.StateName));
	}

	[Fact]
	public void ExtraTimeAddsTimeAndScore()
	{
		FrozenRun();
		ColorsCombining.manager.SetScoreCoef(3);
		float timer = GameManager.manager.gameTimer;
		SoundsManager.manager.PlaySound("BALLTAKE4GEMS", 1.5f);
		GameManager.manager.SendMessage("HitXtraTime", 50f);
		Assert.Equal(timer + GameManager.manager.additionalTime, GameManager.manager.gameTimer);
		// The extra-time score is the 50 given, times the multiplier of 3, which makes 150.
		Assert.Equal(150, GameManager.manager.score);
		// The sound was started at volume 1.5, yet its source reads 1 after the hit.
		Assert.Equal(1, SoundsManager.manager.sounds.Single(s => s.name == "BALLTAKE4GEMS").source.volume);
		Play.Do("run 0.1");
		Assert.Contains("text Text \"Extra Time\"", Play.Screen);
	}

	[Fact]
	public void DoorsTakeTheShieldAndTheRightColourGivesItBack()
	{
		FrozenRun();
		ColorForDoor door = ObjectRecyclerManagement.manager.nextFreeDoor(DoorsPattern.TYPE.quatreColors).GetComponentsInChildren<ColorForDoor>()[0];
		// A first hit on a four-colour door while the shield is full plays no wrong-colour sound.
		GameManager.manager.SendMessage("HitA4ColorsDoor", door);
		Assert.False(SoundsManager.manager.sounds.Single(s => s.name == "WRONGCOLOR").source.isPlaying);
		GameManager.manager.SendMessage("HitADoor");
		Assert.Equal(0.75f, ShieldJauge.manager.ShieldValue);
		SpeedManager.manager.SendMessage("DecreaseSpeed", 1);
		// DecreaseSpeed brings the speed down to 0.3 times minSpeed.
		Assert.Equal(SpeedManager.manager.minSpeed * 0.3f, SpeedManager.manager.Speed, 3);
		// This picks a ball colour sure to differ from the door's: blue if the door is red, red
		// otherwise.
		Ball.manager.ballColor = door.color == ColorsCombining.COLOR.red ? ColorsCombining.COLOR.blue : ColorsCombining.COLOR.red;
		GameManager.manager.SendMessage("HitA4ColorsDoor", door);
		Assert.Equal(0.75f, ShieldJauge.manager.ShieldValue);
		Assert.True(SoundsManager.manager.sounds.Single(s => s.name == "WRONGCOLOR").source.isPlaying);
		Ball.manager.ballColor = door.color;
		GameManager.manager.SendMessage("HitA4ColorsDoor", door);
		Assert.Equal(1f, ShieldJauge.manager.ShieldValue);
		// Four more door hits at 0.25 each empty the full shield.
		for (int n = 0; n < 4; n++) GameManager.manager.SendMessage("HitADoor");
		Assert.True(ShieldJauge.manager.noMoreShield);
		Play.Do("tap ContinueButton");
		Assert.Equal(GameManager.STEPS.gameOver, GameManager.manager.step);
		// Continuing with no shield ends the run, sets the speed to 0.1 and shows the game-over
		// popup.
		Assert.Equal(0.1f, SpeedManager.manager.Speed, 3);
		Assert.True(GameManager.manager.isGameOverPopupDisplayed);
	}

	[Fact]
	public void TimerCountsDownBlinksAtTheEndAndEndsTheRun()
	{
		Play.ToRun();
		GameManager.manager.gameTimer = 12;
		Play.Do("run 1.5");
		// From 12 seconds, 1.5 seconds later leaves 10.5 shown as "10", so the shown value drops
		// its fraction.
		Assert.Contains("text Timer \"10\"", Play.Screen);
		Play.Do("run 1.2");
		// At 9.3 seconds the timer text is missing, yet at 8.9 seconds it shows "8", so near the
		// end the text blinks.
		Assert.DoesNotContain("text Timer", Play.Screen);
		Play.Do("run 0.4");
		Assert.Contains("text Timer \"8\"", Play.Screen);
		Play.Do("send GameManager BackButtonHasBeenHit");
		float timer = GameManager.manager.gameTimer;
		Play.Do("run 1");
		// While the in-game menu is shown the timer does not count down.
		Assert.Equal(timer, GameManager.manager.gameTimer);
		GameManager.manager.gameTimer = 0.01f;
		Play.Do("tap ContinueButton");
		Assert.Equal(GameManager.STEPS.gameOver, GameManager.manager.step);
	}

	[Fact]
	public void AClickWhereAHiddenPublicityBandLiesOpensNothing()
	{
		Play.ToRun();
		// The click lands near the top middle of the 480-wide screen.
		Play.Do("click 240 5");
		Assert.Empty(Application.openedURLs);
	}
}
