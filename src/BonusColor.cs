/*
 * A colour gem pickup. It flies away after the hit as ExtraTime does.
 */
using UnityEngine;

public class BonusColor : ExtraTime
{
	public ColorsCombining.COLOR color;

	public void BonusColorHasBeenHit()
	{
		ExtraTimeHasBeenHit();
	}
}
