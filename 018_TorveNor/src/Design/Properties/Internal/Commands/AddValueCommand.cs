namespace TorveNor.Design.Properties.Internal.Commands
{
  /// <summary>
  /// An undo command for adding a value
  /// </summary>
  public sealed class AddValueCommand : ContextProviderCommandBase
  {
    private int index;

    /// <summary>
    /// Creates a new undo command for adding a value
    /// </summary>
    /// <param name="provider">The context provider</param>
    /// <param name="path">The path of the list value</param>
    /// <param name="index">The index of the newly added value</param>
    public AddValueCommand(IContextProvider provider, string[] path, int index)
      : base(provider, path)
    {
      // This is the index returned by the add, and rollback removes the item at that index.
      this.index = index;
    }

    /// <summary>
    /// Rollback the item is add - remove it
    /// </summary>
    public override void Rollback()
    {
      provider.RemoveValue(path, index);
    }
  }
}
