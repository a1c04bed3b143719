namespace Welnotec.Components
{
    /// <summary>
    /// What an advanced data grid lets the user do with its rows and what it outputs.
    /// </summary>
    public enum AdvancedDataGridMode
    {
        InfoOnly,
        SingleSelect,
        MultipleSelect,
        InlineEdit,
        OutputAll,
        None
    }
}
