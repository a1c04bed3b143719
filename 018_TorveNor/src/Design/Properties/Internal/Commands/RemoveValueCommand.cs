using System.Linq;

namespace TorveNor.Design.Properties.Internal.Commands
{
  /// <summary>
  /// An undo command for remove a value from a list
  /// </summary>
  public sealed class RemoveValueCommand : ContextProviderCommandBase
  {
    private object removedValue;
    private int index;

    /// <summary>
    /// Creates a new undo command for a value being removed
    /// </summary>
    /// <param name="provider">The provider being acted on</param>
    /// <param name="path">The path to the property</param>
    /// <param name="index">The index in the array that the value was removed from</param>
    /// <param name="removedValue">The value that was removed</param>
    public RemoveValueCommand(IContextProvider provider, string[] path, int index, object removedValue)
      : base(provider, path)
    {
      // Only the index is kept, and Rollback does nothing with it.
      this.index = index;
    }

    /// <summary>
    /// Rollback - CURRENTLY DOES NOTHING!
    /// </summary>
    public override void Rollback()
    {
    }
  }
}
