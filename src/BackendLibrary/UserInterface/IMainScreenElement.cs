namespace BackendLibrary.UserInterface
{
    /// <summary>
    /// The kind of card that shows an element of a screen's card list.
    /// </summary>
    public enum MainScreenElementType
    {
        SectionHeader,
        SimpleCard,
        DeliveryCardImage,
        DeliveryCardText,
        ButtonText
    }

    public interface IMainScreenElement
    {
        MainScreenElementType ElementType { get; }
    }
}
