/*
 * The scroll view of items that the player picks from; the UI manager holds it.
 */
namespace CatCafe.UIControllers
{
    public class ItemSelectionScrollViewManager
    {
    }
}
