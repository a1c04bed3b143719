namespace TorveNor.Design.Properties.Internal.Commands
{
	/// <summary>
	/// Describes a command to move a value down a list.
	/// </summary>
	public sealed class MoveValueDownCommand : ContextProviderCommandBase
	{
		private int index;

		/// <summary>
		/// Constructor to create a new value move down command.
		/// </summary>
		/// <param name="provider">The context provider.</param>
		/// <param name="path">The ID to retrieve the generator from the provider.</param>
		/// <param name="toIndex">The index to move up to.</param>
		public MoveValueDownCommand(IContextProvider provider, string[] path, int toIndex)
			: base(provider, path)
		{
			this.index = toIndex;
		}

		/// <summary>
		/// Rolls back the command.
		/// </summary>
		public override void Rollback()
		{
			// A move down is undone by moving the item at its new index back up. This assumes the
			// list is unchanged since the move.
			provider.MoveValueUp(path, index);
		}
	}

}
