/*
 * A minigame of the game flow; GameFlow.Read initializes its scene.
 */
namespace Slots.GameFlow
{
    public class Minigame
    {
        public Scene Scene { get; set; }
    }
}
