namespace NorbeTix.UI.Core.FormDesignerModel
{
    /// <summary>
    /// Marks a form component that posts the form back to the server when used (event buttons
    /// and links), so form rules can take the last postback button as input.
    /// </summary>
    public interface ISilverFormPostbackComponent
    {
    }
}
