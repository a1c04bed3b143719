namespace TorveNor.Design.Properties.Internal.Commands
{
  /// <summary>
  /// An undo command for moving a value down the list
  /// </summary>
  public sealed class MoveValueDownCommand : ContextProviderCommandBase
  {
    private int index;

    /// <summary>
    /// Creates a new move down command
    /// </summary>
    /// <param name="provider">The provider being acted on</param>
    /// <param name="path">The path to the property</param>
    /// <param name="toIndex">The toIndex parameter of the operation</param>
    public MoveValueDownCommand(IContextProvider provider, string[] path, int toIndex)
      : base(provider, path)
    {
      // This is the index after the move. Undoing moves the item at that index back up.
      index = toIndex;
    }

    /// <summary>
    /// Rollback - move the value back up
    /// </summary>
    public override void Rollback()
    {
      // Assumes the list has not been reordered since the move was recorded.
      provider.MoveValueUp(path, index);
    }
  }
}
