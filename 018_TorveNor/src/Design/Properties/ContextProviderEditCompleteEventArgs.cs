using System;

namespace TorveNor.Design.Properties
{
	/// <summary>
	/// Event arguments used when a system responds to "edits complete" notification
	/// (which is basically the property dialog being closed).
	/// </summary>
	public sealed class ContextProviderEditCompleteEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ContextProviderEditCompleteEventArgs"/> class.
		/// </summary>
		/// <param name="result">The reason for edit complete (whether the user committed edits).</param>
		public ContextProviderEditCompleteEventArgs(EditCompleteType result)
		{
			// Tells handlers whether the edits were committed or cancelled when the dialog closed.
			this.Result = result;
		}

		/// <summary>
		/// Gets the result edit complete.
		/// </summary>
		/// <value>The result edit complete.</value>
		public EditCompleteType Result { get; private set; }

	}
}
