using System;
using System.Collections.Generic;
using GameLogic;

/// <summary>
/// The game model as the screens use it: one GameManager, read back from the saved values, and one
/// GameFeeAsync for what is shown, with Coins, Diamonds and Bet over them, and the spin.
/// </summary>
public class GameLogicWrapper
{
    private const string MINIGAMES_MODE_KEY = "MinigamesMode";

    private readonly GameManager manager;
    private MinigamesMode minigamesMode;

    public GameLogicWrapper()
    {
        manager = new GameManager();
        var fee = new GameFeeAsync(manager);
        Coins = new Coins(manager, fee);
        Diamonds = new Diamonds(manager, fee);
        Bet = new Bet(manager);
        minigamesMode = (MinigamesMode)PersistenceManager.GetInt(MINIGAMES_MODE_KEY, (int)MinigamesMode.Coins);
    }

    public event Action MinigamesModeChanged;
    public event Action SpinFinished;

    public Bet Bet { get; private set; }

    /// <summary>
    /// All cells of the last spin with its winning cards marked, and the experience they earned.
    /// </summary>
    public GameWinRecord CardsWin
    {
        get { return manager.getCardsWin(); }
    }

    public Coins Coins { get; private set; }

    /// <summary>
    /// The reels of the last spin.
    /// </summary>
    public SlotColumn[] Columns
    {
        get
        {
            var reels = manager.getReels();
            var columns = new SlotColumn[reels.Length];
            for (var i = 0; i < reels.Length; i++)
                columns[i] = new SlotColumn(reels[i]);
            return columns;
        }
    }

    public int CurrentLevel
    {
        get { return Diamonds.CurrentLevel; }
    }

    public Diamonds Diamonds { get; private set; }

    public int FreeSpins
    {
        get { return manager.getFreeSpins(); }
    }

    public long MaxBet
    {
        get { return Bet.MaxBet; }
    }

    /// <summary>
    /// Kept between launches; a change is raised through MinigamesModeChanged.
    /// </summary>
    public MinigamesMode MinigamesMode
    {
        get { return minigamesMode; }
        set
        {
            if (minigamesMode != value)
            {
                minigamesMode = value;
                PersistenceManager.SetInt(MINIGAMES_MODE_KEY, (int)value);
                PersistenceManager.Save();

                var handler = MinigamesModeChanged;
                if (handler != null)
                    handler();
            }
        }
    }

    /// <summary>
    /// The experience the last spin earned by itself.
    /// </summary>
    public GameWinRecord SpinWin
    {
        get { return manager.getSpinWin(); }
    }

    public List<GameTotalWinRecord> Wins
    {
        get { return manager.getWins(); }
    }

    public void FinishSpin()
    {
        var handler = SpinFinished;
        if (handler != null)
            handler();
    }

    /// <summary>
    /// Has the model spin and saves it; false, with nothing taken, when the coins can't cover the
    /// bet.
    /// </summary>
    public bool Spin()
    {
        if (!manager.spin())
            return false;

        manager.save();
        return true;
    }
}
