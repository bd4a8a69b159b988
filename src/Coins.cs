/*
 * Wraps GameManager and GameFeeAsync to track the coin balance. Each balance change opens a fee
 * operation with a start call, closes it at once with stop(id), updates the manager and saves.
 * StartCoinsWin instead returns an open id, which the caller must later pass to FinishOperation.
 * Value reads the fee side, not the manager.
 */
using GameLogic;

public class Coins
{
	private readonly GameFeeAsync fee;
	private readonly GameManager manager;

	public Coins(GameManager gameManager, GameFeeAsync fee)
	{
		manager = gameManager;
		this.fee = fee;
	}

	public long CurrentWin
	{
		get { return manager.getCurrentWin(); }
	}

	/// <summary>
	/// Set by StartDoublerGame and cleared by ProcessTurn.
	/// </summary>
	public bool DoubleGamePlayed { get; private set; }

	public int GiftTime
	{
		get { return manager.getGiftTimeSec(); }
	}

	public string GiftTimeString
	{
		get { return manager.getGiftTimeStr(); }
	}

	public bool IsGiftCoins
	{
		get { return manager.isGiftCoins(); }
	}

	public long Value
	{
		get
		{
			var value = fee.getCoins();
			// A negative fee balance is reported as 0.
			if (value < 0)
				value = 0;
			return value;
		}
	}

	public void Buy(long coins)
	{
		fee.stop(fee.startCoins(coins));
		manager.buyCoins(coins);
		Save();
	}

	public void Add(long coins)
	{
		// A zero amount opens no fee operation and does not save.
		if (coins != 0)
		{
			fee.stop(fee.startCoins(coins));
			manager.addCoins(coins);
			Save();
		}
	}

	public void FinishDoublerGame(long coins)
	{
		Add(coins);
	}

	public void FinishOperation(int id)
	{
		fee.stop(id);
	}

	public void ProcessTurn()
	{
		DoubleGamePlayed = false;
		fee.stop(fee.startCoinsLoss());
	}

	public int StartCoinsWin()
	{
		return fee.startCoinsWin();
	}

	public void StartDoublerGame()
	{
		DoubleGamePlayed = true;
		// Takes the current win back out before the double game, for example CurrentWin 500
		// becomes Add(-500).
		Add(-CurrentWin);
	}

	public void Save()
	{
		manager.save();
	}

	public long TakeGiftCoins()
	{
		// The manager supplies the gift amount, the state is saved, and only then is the same
		// amount recorded on the fee side.
		var bonus = manager.takeGiftCoins();
		Save();
		fee.stop(fee.startCoins(bonus));
		return bonus;
	}
}
