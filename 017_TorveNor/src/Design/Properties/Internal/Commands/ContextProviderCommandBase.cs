using System;

namespace TorveNor.Design.Properties.Internal.Commands
{
	/// <summary>
	/// Describes a base class for the context provider commands.
	/// </summary>
	public abstract class ContextProviderCommandBase : IContextProviderCommand
	{
		readonly protected IContextProvider provider;

		readonly protected string[] path;

		/// <summary>
		/// Constructor to create a new context provider command.
		/// </summary>
		/// <param name="provider">The context provider.</param>
		/// <param name="path">The ID to retrieve the generator from the provider.</param>
		public ContextProviderCommandBase(IContextProvider provider, string[] path)
		{
			// Every command needs a provider and a non-empty path to address what it undoes. An
			// empty path is rejected just like a null one.
			if (provider == null)
			{
				throw new ArgumentNullException("provider");
			}

			if (path == null || path.Length == 0) 
			{ 
				throw new ArgumentNullException("path"); 
			}

			this.provider = provider;
			this.path = path;
		}

		/// <summary>
		/// Rolls back the command.
		/// </summary>
		public abstract void Rollback();
	}
}
