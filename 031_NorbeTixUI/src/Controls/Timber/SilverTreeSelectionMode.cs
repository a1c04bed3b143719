namespace NorbeTix.UI.Controls.Timber
{
    /// <summary>
    /// Tree selection modes.
    /// </summary>
    public enum SilverTreeSelectionMode
    {
        None,
        Single,
        MultipleImperative,     // Requires individual selection events be handled for each node that gets selected
        MultipleDeclarative,     // Selection events can be tracked through the treeview's selection property
    }
}
