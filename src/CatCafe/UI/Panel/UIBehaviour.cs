/*
 * The base of the game's UI behaviours (such as CustomerNote): the engine's UIBehaviour.
 */
namespace CatCafe.UI.Panel
{
    public class UIBehaviour : UnityEngine.EventSystems.UIBehaviour
    {
    }
}
