/*
 * The bounds of the cafe world, handed to UI that places itself over the world.
 */
namespace CatCafe
{
    public class WorldBounds
    {
    }
}
