namespace Welnotec.Components
{
    /// <summary>
    /// What a dynamic data grid lets the user do with its rows and what it outputs.
    /// </summary>
    public enum GridMode
    {
        InfoOnly,
        SingleSelect,
        MultipleSelect,
        InlineEdit,
        PropertyGridEdit,
        OutputAll
    }
}
