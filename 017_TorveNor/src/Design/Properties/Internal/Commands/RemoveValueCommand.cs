using System.Linq;

using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Properties.Internal.Commands
{
	/// <summary>
	/// Describes a command to remove an item from a list.
	/// </summary>
	public sealed class RemoveValueCommand : ContextProviderCommandBase
	{
		object oldArray;

		int index;

		/// <summary>
		/// Constructor to create a new item removal command.
		/// </summary>
		/// <param name="provider">The context provider.</param>
		/// <param name="path">The ID to retrieve the generator from the provider.</param>
		/// <param name="index">The index being removed.</param>
		/// <param name="oldArray">The array that was being used before being deleted.</param>
		public RemoveValueCommand(IContextProvider provider, string[] path, int index, object oldArray)
			: base(provider, path)
		{
			this.index = index;

			// Writable values are cloned so that later edits to the live list cannot alter the
			// saved copy. Other values are kept as given.
			if (oldArray != null && WritableHelper.IsWritable(oldArray.GetType()))
			{
				this.oldArray = WritableHelper.Clone<object>(oldArray, false);
			}
			else
			{
				this.oldArray = oldArray;
			}
		}

		/// <summary>
		/// Rolls back the command.
		/// </summary>
		public override void Rollback()
		{
			// Rollback restores the whole saved list rather than reinserting one item, so the
			// stored index is not used here.
			this.provider.SetValue(this.path, this.oldArray);
		}
	}
}
