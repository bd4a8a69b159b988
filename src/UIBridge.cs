/*
 * Exposes the bet, coins, diamonds, game logic and spin button controllers through a static
 * Instance that each Awake overwrites.
 */
using UnityEngine;

public class UIBridge : MonoBehaviour
{
    public static UIBridge Instance { get; private set; }

    public BetController betController;
    public CoinsController coinsController;
    public DiamondsController diamondsController;
    public GameLogic.GameLogicList gameMechanic;
    public SpinButtonController spinButtonController;

    protected void Awake()
    {
        Instance = this;
    }

    public void Hide()
    {
        // Moves far off-screen instead of deactivating, so the object stays active.
        transform.localPosition = new Vector3 (-10000, 0, 0);
    }

    public void Show()
    {
        transform.localPosition = Vector3.zero;
    }
}
