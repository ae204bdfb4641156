/*
 * Blocks player input while something on screen must not be touched.
 */
namespace CatCafe.Managers
{
    public class InputBlockerManager
    {
    }
}
