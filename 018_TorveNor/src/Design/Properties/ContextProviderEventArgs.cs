using System;

namespace TorveNor.Design.Properties
{
	/// <summary>
	/// Event arguments for context provider events (such as creation/deletion of nodes).
	/// </summary>
	public sealed class ContextProviderEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ContextProviderEventArgs"/> class.
		/// </summary>
		/// <param name="eventType">The event type.</param>
		/// <param name="path">The path (if any) this node as added to.</param>
		/// <param name="node">The node that was added/deleted.</param>
		public ContextProviderEventArgs(ContextProviderEventType eventType, string[] path, ContextNode node)
		{
			// The path may be null when the node is not placed under any path. The array is kept
			// as given, not copied.
			this.EventType = eventType;
			this.Path = path;
			this.Node = node;
		}

		/// <summary>
		/// Gets the type of the event.
		/// </summary>
		/// <value>The type of the event.</value>
		public ContextProviderEventType EventType { get; private set; }

		/// <summary>
		/// Gets the path to where the node was inserted/deleted.
		/// </summary>
		/// <value>The path.</value>
		public string[] Path { get; private set; }

		/// <summary>
		/// Gets the node that was added/deleted.
		/// </summary>
		/// <value>The node.</value>
		public ContextNode Node { get; private set; }
	}
}
