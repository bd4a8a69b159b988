/*
 * A facade over GameManager's bet state. Every property reads straight through to the manager. The
 * two level setters return the manager's result and then raise LevelChanged, so listeners refresh
 * after the change has already happened.
 */
using System;

public class Bet
{
	private readonly GameLogic.GameManager manager;

	public Bet(GameLogic.GameManager manager)
	{
		this.manager = manager;
	}

	public event Action LevelChanged;

	public long MaxBet
	{
		get { return manager.get_MaxBetlevelOfLevel(); }
	}

	public long BetLevel
	{
		get { return manager.getBetLevel(); }
	}

	public long CrystalPrice
	{
		get { return manager.getCurrentCrystalPriceExp(); }
	}

	public bool IsAllowNextBetLevel
	{
		get { return manager.is_allow_NextBetLevel(); }
	}

	public bool IsAllowPrevBetLevel
	{
		get { return manager.is_allow_PrevBetLevel(); }
	}

	public long Value
	{
		get { return manager.getBetValue(); }
	}

	public long SetNextLevel()
	{
		var value = manager.setNextBetLevel();
		OnLevelChanged();
		return value;
	}

	public long SetPrevLevel()
	{
		var value = manager.setPrevBetLevel();
		OnLevelChanged();
		return value;
	}

	private void OnLevelChanged()
	{
		// Copying the delegate to a local first keeps an unsubscribe between the null check and
		// the call from causing a null invocation.
		var handler = LevelChanged;
		if (handler != null)
			handler();
	}
}
