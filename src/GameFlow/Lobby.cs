/*
 * A lobby of the game flow; GameFlow.Read initializes its scene.
 */
namespace Slots.GameFlow
{
    public class Lobby
    {
        public Scene Scene { get; set; }
    }
}
