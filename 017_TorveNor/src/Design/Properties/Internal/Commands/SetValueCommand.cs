using TorveNor.Design.ConfigurationStorage.Attributes;
namespace TorveNor.Design.Properties.Internal.Commands
{
	/// <summary>
	/// Describes a command to set a value to a property.
	/// </summary>
	public sealed class SetValueCommand : ContextProviderCommandBase
	{
		object oldValue;

		int? index;

		/// <summary>
		/// Constructor to create a new set value command.
		/// </summary>
		/// <param name="provider">The context provider.</param>
		/// <param name="path">The ID to retrieve the generator from the provider.</param>
		/// <param name="oldValue">The old value before it was changed.</param>
		/// <param name="index">The index to set the value to.</param>
		public SetValueCommand(IContextProvider provider, string[] path, object oldValue, int? index = null)
			: base(provider, path)
		{
			// Writable values are cloned so that later edits cannot change the saved value. A null
			// old value is kept, and rolling back then sets null.
			if (oldValue != null && WritableHelper.IsWritable(oldValue.GetType()))
			{
				this.oldValue = WritableHelper.Clone<object>(oldValue, false);
			}
			else
			{
				this.oldValue = oldValue;
			}

			this.index = index;
		}

		/// <summary>
		/// Rolls back the command.
		/// </summary>
		public override void Rollback()
		{
			// With an index, rollback restores only that list item; without one, it restores the
			// whole value.
			if (this.index.HasValue)
			{
				this.provider.SetValue(this.path, this.index.Value, this.oldValue);
			}
			else
			{
				this.provider.SetValue(this.path, this.oldValue);
			}
		}
	}
}
