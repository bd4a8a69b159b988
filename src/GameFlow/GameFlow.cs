using System.Collections.Generic;

namespace Slots.GameFlow
{
    /// <summary>
    /// The lobbies, games and minigames of the app, read from the game flow data of the
    /// Configuration. The flow's own bundle list is the parent list of every scene's list.
    /// </summary>
    public class GameFlow
    {
        public enum PortalType
        {
            Normal,
        }

        public string AssetBundles { get; set; }

        public List<Game> Games { get; set; }

        public List<Lobby> Lobbies { get; set; }

        public List<Minigame> Minigames { get; set; }

        public bool IsGamesInitialized { get; private set; }

        public static GameFlow Read(string text)
        {
            var gameFlow = new JSONSerializer().Deserialize<GameFlow>(text);
            var parentList = new AssetBundleList(gameFlow.AssetBundles, false, null);

            foreach (var lobby in gameFlow.Lobbies)
            {
                lobby.Scene.Initialize(parentList);
            }

            foreach (var minigame in gameFlow.Minigames)
            {
                minigame.Scene.Initialize(parentList);
            }

            foreach (var game in gameFlow.Games)
            {
                game.Scene.Initialize(parentList);
            }

            gameFlow.IsGamesInitialized = true;
            return gameFlow;
        }
    }
}
