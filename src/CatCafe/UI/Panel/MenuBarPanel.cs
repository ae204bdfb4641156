/*
 * The menu bar along the bottom of the screen; its RectTransform's height is the space that
 * on-screen panels keep clear of.
 */
namespace CatCafe.UI.Panel
{
    using UnityEngine;

    public class MenuBarPanel : MonoBehaviour
    {
    }
}
