namespace NorbeTix.UI.Forms
{
    /// <summary>
    /// Marks a form component that cannot take the focus, so it is left out of the components
    /// offered as focus targets.
    /// </summary>
    public interface INotFocusableFormComponent
    {
    }
}
