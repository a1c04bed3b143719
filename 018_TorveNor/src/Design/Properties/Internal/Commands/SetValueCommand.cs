namespace TorveNor.Design.Properties.Internal.Commands
{
  /// <summary>
  /// An undo command for an individual property change
  /// </summary>
  public sealed class SetValueCommand : ContextProviderCommandBase
  {
    private object oldValue;
    private int? index = null;

    /// <summary>
    /// Creates a new undo command for setting the value of a property
    /// </summary>
    /// <param name="provider">The provider being acted on</param>
    /// <param name="path">The path to the property being set</param>
    /// <param name="oldValue">The old value of the property</param>
    public SetValueCommand(IContextProvider provider, string[] path, object oldValue, int? index = null)
      : base(provider, path)
    {
      // A null index marks a plain property, and an index marks one list item.
      this.oldValue = oldValue;
      this.index = index;
    }

    /// <summary>
    /// Rollback - sets the value to the old one
    /// </summary>
    public override void Rollback()
    {
      // Restores the old value at the same list index, or on the whole property when no index was
      // recorded.
      if (index != null) provider.SetValue(path, index.Value, oldValue);
      else provider.SetValue(path, oldValue);
    }
  }
}
