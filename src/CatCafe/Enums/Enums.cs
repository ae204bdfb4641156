/*
 * The game's enums: currencies, analytics events, modal dialogue kinds and sound effects.
 */
namespace CatCafe.Enums
{
    public enum Currency
    {
        HC,
        SC,
        Hearts
    }

    public enum TrackedEvent
    {
        LoadGameScene,
        PostLoadGameScene,
        PreGDPR,
        StartBasket
    }

    public enum ModalDialogueType
    {
        FirstTimeNotification
    }

    public enum AudioEvent
    {
        SwooshIn,
        SwooshOut,
        CollectHearts
    }
}
