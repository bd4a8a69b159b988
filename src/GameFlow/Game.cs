namespace Slots.GameFlow
{
    /// <summary>
    /// A slot game: its scene, the splash shown for it, and the level that unlocks it.
    /// </summary>
    public class Game
    {
        public string Name { get; set; }

        public int Level { get; set; }

        public GameFlow.PortalType PortalType { get; set; }

        public Scene Scene { get; set; }

        public Splash Splash { get; set; }
    }
}
