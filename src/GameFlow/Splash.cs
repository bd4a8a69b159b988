namespace Slots.GameFlow
{
    /// <summary>
    /// The splash of a game, kept in its own asset bundle.
    /// </summary>
    public class Splash
    {
        public string AssetBundle { get; set; }
    }
}
