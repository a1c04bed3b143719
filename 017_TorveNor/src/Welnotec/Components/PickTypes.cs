namespace Welnotec.Components
{
    /// <summary>
    /// How the columns of a dynamic data grid are chosen: from a picked type or from a defined column set.
    /// </summary>
    public enum PickTypes
    {
        PickType,
        DefinedColumn
    }
}
