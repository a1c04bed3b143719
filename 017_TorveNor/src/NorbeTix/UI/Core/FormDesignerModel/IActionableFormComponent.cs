namespace NorbeTix.UI.Core.FormDesignerModel
{
    /// <summary>
    /// Marks a form component that the user acts on (buttons, links), as opposed to one that holds
    /// data.
    /// </summary>
    public interface IActionableFormComponent
    {
    }
}
