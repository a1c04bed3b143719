namespace Welnotec.Components
{
    /// <summary>
    /// A form button that removes rows from a data grid; the grid lists such buttons by component name.
    /// </summary>
    public interface IDataGridRemoveButton
    {
        string ComponentName { get; }
    }
}
