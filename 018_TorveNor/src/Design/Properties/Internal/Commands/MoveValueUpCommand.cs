namespace TorveNor.Design.Properties.Internal.Commands
{
  /// <summary>
  /// An undo command for moving a value up the list
  /// </summary>
  public sealed class MoveValueUpCommand : ContextProviderCommandBase
  {
    private int index;

    /// <summary>
    /// Creates a new move up command
    /// </summary>
    /// <param name="provider">The provider being acted on</param>
    /// <param name="path">The path to the property</param>
    /// <param name="toIndex">The toIndex parameter of the operation</param>
    public MoveValueUpCommand(IContextProvider provider, string[] path, int toIndex)
      : base(provider, path)
    {
      // This is the index after the move. Undoing moves the item at that index back down.
      this.index = toIndex;
    }

    /// <summary>
    /// Rollback - move the value back down
    /// </summary>
    public override void Rollback()
    {
      // Assumes the list has not been reordered since the move was recorded.
      provider.MoveValueDown(path, index);
    }
  }
}
