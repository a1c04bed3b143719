namespace Welnotec.Components
{
    /// <summary>
    /// A form button that adds a row to a data grid; the grid lists such buttons by component name.
    /// </summary>
    public interface IDataGridAddButton
    {
        string ComponentName { get; }
    }
}
