using System.Runtime.Serialization;

namespace TorveNor.Design.Properties
{
	/// <summary>
	/// A node used as the root for the property dialog (useful to specify whether or not the dialog can be cancelled).
	/// </summary>
	[DataContract]
	public sealed class ContextRootNode : ContextNode
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ContextRootNode"/> class.
		/// </summary>
		public ContextRootNode() : this(false) { }

		/// <summary>
		/// The root always uses the fixed name "[ROOT]" and index 0.
		/// </summary>
		internal ContextRootNode(bool canCancel) : base("[ROOT]", 0)
		{
			CanCancel = canCancel;
		}

		/// <summary>
		/// Gets a value indicating whether the dialog should have a cancel button.
		/// </summary>
		/// <value><c>true</c> if the dialog can cancel; otherwise, <c>false</c>.</value>
		[DataMember]
		public bool CanCancel { get; set; }
	}
}
