/*
 * A coin pickup. Its score and its flight after the hit come from ExtraTime.
 */
using UnityEngine;

public class Coin : ExtraTime
{
	public void CoinHasBeenHit()
	{
		ExtraTimeHasBeenHit();
	}
}
