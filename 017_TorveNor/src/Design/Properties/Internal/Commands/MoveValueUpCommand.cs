namespace TorveNor.Design.Properties.Internal.Commands
{
	/// <summary>
	/// Describes a command to move a value up a list.
	/// </summary>
	public sealed class MoveValueUpCommand : ContextProviderCommandBase
	{
		private int index;

		/// <summary>
		/// Constructor to create a new value move up command.
		/// </summary>
		/// <param name="provider">The context provider.</param>
		/// <param name="path">The ID to retrieve the generator from the provider.</param>
		/// <param name="toIndex">The index to move down to.</param>
		public MoveValueUpCommand(IContextProvider provider, string[] path, int toIndex)
			: base(provider, path)
		{
			this.index = toIndex;
		}

		/// <summary>
		/// Rolls back the command.
		/// </summary>
		public override void Rollback()
		{
			// A move up is undone by moving the item at its new index back down. This assumes the
			// list is unchanged since the move.
			provider.MoveValueDown(path, index);
		}
	}

}
