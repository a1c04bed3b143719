namespace Welnotec.Components
{
    /// <summary>
    /// Which columns of a data grid row open the row's link, or whether a column is added for it.
    /// </summary>
    public enum RowLinkType
    {
        FirstColumn,
        LastColumn,
        AllColumns,
        AddColumn
    }
}
