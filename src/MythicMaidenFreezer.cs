/*
 * Freezer variant whose FreezeCards returns 0 without touching the given cells or the controller.
 */
using System.Collections.Generic;
using GameLogic;

public class MythicMaidenFreezer : Freezer
{
	public MythicMaidenFreezer(SlotsController controller) : base(controller)
	{
	}

	public override float FreezeCards(IEnumerable<GameWinCellRecord> indexes)
	{
		return 0;
	}
}
