namespace TorveNor.Design.Properties.Internal.Commands
{
	/// <summary>
	/// Describes the commands used for adding an item to a value generator.
	/// </summary>
	public sealed class AddValueCommand : ContextProviderCommandBase
	{
		/// <summary>
		/// Index of the added item. Rollback removes whatever sits at this index, so it matches
		/// only while the list is as the add left it.
		/// </summary>
		int index;

		/// <summary>
		/// Constructor to create a new item addition command.
		/// </summary>
		/// <param name="provider">The context provider.</param>
		/// <param name="path">The ID of the generator.</param>
		/// <param name="index">The index of the command.</param>
		public AddValueCommand(IContextProvider provider, string[] path, int index)
			: base(provider, path)
		{
			this.index = index;
		}

		/// <summary>
		/// Rolls back the command.
		/// </summary>
		public override void Rollback()
		{
			this.provider.RemoveValue(this.path, this.index);
		}
	}

}
