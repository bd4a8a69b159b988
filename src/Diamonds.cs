/*
 * Wraps GameManager and GameFeeAsync to expose experience progress, shown as diamonds. Level and
 * bet limits come from the manager, while the current value and progress come from the fee side.
 * StartExpFromCards and StartExpFromSpin return fee operation ids, which the caller must close
 * through FinishOperation. TakeBonus records the coin parts of the next-level bonus on the fee
 * side only.
 */
using System.Collections.Generic;
using GameLogic;

public class Diamonds
{
	private readonly GameFeeAsync fee;
	private readonly GameManager manager;

	public Diamonds(GameManager gameManager, GameFeeAsync fee)
	{
		manager = gameManager;
		this.fee = fee;
	}

	public int CurrentLevel
	{
		// The manager's level is zero-based, so level 0 is reported as 1.
		get { return manager.getCurrentLevel() + 1; }
	}

	public bool IsMoveToNextLevel
	{
		get { return manager.is_move_to_next_level(); }
	}

	public double LevelProgress
	{
		get { return fee.getPartLevel(); }
	}

	public long MaxBet
	{
		get { return manager.get_MaxBetlevelOfLevel(); }
	}

	public List<GameBonusRecord> NextLevelBonus
	{
		get { return manager.getBonus(); }
	}

	public long NextLevelValue
	{
		get
		{
			var exp = manager.exp;
			var level = fee.getLevel();
			// The level comes from the fee side. For example, an edge of 1000 plus a level amount
			// of 500 gives 1500.
			return exp.getEdgeExpOfLevel(level) + exp.getExpOfLevel(level);
		}
	}

	public float RateForDiamond
	{
		// Returns the same ratio as RateForSpin, narrowed from double to float.
		get { return (float)manager.getCurrentBetLevel2MaxBetLevel(); }
	}

	public float RateForSpin
	{
		get { return (float)manager.getCurrentBetLevel2MaxBetLevel(); }
	}

	public long Value
	{
		get { return fee.getExp(); }
	}

	public void FinishOperation(int id)
	{
		fee.stop(id);
		// After closing, a fee experience higher than the manager's is only logged, not corrected.
		if (fee.getExp() > manager.getExp())
		{
			Logger.LogErrorFormat("Problem manager/fee exp {0}:{1}", "GameLogic", manager.getExp(), fee.getExp());
		}
	}

	public int StartExpFromCards()
	{
		return fee.startExpDiamond();
	}

	public int StartExpFromSpin()
	{
		return fee.startExpSpin();
	}

	public void TakeBonus()
	{
		foreach (var record in NextLevelBonus)
		{
			// Only coin bonuses are recorded here; other bonus types are not touched by this
			// method.
			if (record.type == GameBonusType.GBT_COINS)
			{
				fee.stop(fee.startCoins(record.value));
			}
		}
	}
}
