using System;

namespace TorveNor.Design.Properties.Internal.Commands
{
  /// <summary>
  /// A base class for all undo commands
  /// </summary>
  public abstract class ContextProviderCommandBase : IContextProviderCommand
  {
    /// <summary>
    /// The provider being operated on
    /// </summary>
    protected readonly IContextProvider provider;
    /// <summary>
    /// The property path that the command is acting on
    /// </summary>
    protected readonly string[] path;

    /// <summary>
    /// Handle rolling back the command
    /// </summary>
    public abstract void Rollback();

    /// <summary>
    /// Creates a new base command
    /// </summary>
    /// <param name="provider">The provider being acted on</param>
    /// <param name="path">The property path being acted on</param>
    public ContextProviderCommandBase(IContextProvider provider, string[] path)
    {
      // Every command needs a provider and a non-empty path, matching the rule of the property
      // wrappers.
      if (provider == null) throw new ArgumentNullException("provider");
      if (path == null || path.Length == 0) throw new ArgumentNullException("path");
      this.provider = provider;
      this.path = path;
    }
  }
}
