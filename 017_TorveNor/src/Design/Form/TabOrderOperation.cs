namespace TorveNor.Design.Form
{
    /// <summary>
    /// How the form designer changes a component's tab order: Increment gives it the next free
    /// place after the others, Reset takes it out of the tab order and closes the gap.
    /// </summary>
    public enum TabOrderOperation
    {
        Increment,
        Reset
    }
}
