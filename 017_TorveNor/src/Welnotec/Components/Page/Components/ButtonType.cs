namespace Welnotec.Components.Page.Components
{
    /// <summary>
    /// How a configurable button is shown: a text button, an image, a link, or a primary or
    /// secondary action button.
    /// </summary>
    public enum ButtonType
    {
        Button,
        ImageButton,
        LinkButton,
        PrimaryActionButton,
        SecondaryActionButton
    }
}
