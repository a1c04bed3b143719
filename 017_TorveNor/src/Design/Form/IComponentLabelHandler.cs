namespace TorveNor.Design.Form
{
    /// <summary>
    /// A component that shows its own label: the designer's label command sets it on the
    /// component instead of placing a separate label beside it.
    /// </summary>
    public interface IComponentLabelHandler
    {
        void SetLabel(string label);
    }
}
