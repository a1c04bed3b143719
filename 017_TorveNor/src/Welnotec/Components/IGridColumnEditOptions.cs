namespace Welnotec.Components
{
    /// <summary>
    /// Edit options of a data grid column, sent to the client grid with the column.
    /// </summary>
    public interface IGridColumnEditOptions
    {
    }
}
