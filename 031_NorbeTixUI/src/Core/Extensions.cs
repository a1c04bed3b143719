/*
 * Extension helpers over context provider node trees: Navigate follows a path of node names one
 * level per element, and DescendantsAndSelf lazily lists a tree breadth-first; MakeDataPair wraps
 * a value under a key.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
namespace NorbeTix.UI.Core
{
	public static class Extensions
	{
		internal static ContextProviderNode Navigate(this ContextProviderNode root, string[] path)
		{
			if (path == null || path.Length == 0)
				return root;

			if (root == null)
				return null;

			// Takes the first child whose Node.Name equals path[0], skipping null children and
			// null Nodes; e.g. path {"a","b"} matches "a", then recurses with {"b"}.
			var next = (root.Children??new ContextProviderNode[0]).FirstOrDefault( c=> c != null && c.Node != null && c.Node.Name == path[0]);
			if (next == null)
				return null;

			return next.Navigate(path.Skip(1).ToArray());
			
		}

		internal static IEnumerable<ContextProviderNode> DescendantsAndSelf(this ContextProviderNode root)
		{
			// generate a list of all of the context proveder nodes in this tree in order (breadth-first)
			Queue<ContextProviderNode> queue = new Queue<ContextProviderNode>();
			// A null root is still enqueued, then skipped, so the sequence is empty.
			queue.Enqueue(root);
			ContextProviderNode current = null;
			while (queue.Count > 0)
			{
				current = queue.Dequeue();
				// if its null (though it should never be) skip it 
				if (current == null)
					continue;

				yield return current;

				var children = current.Children;
				if (children != null && children.Length > 0)
				{
					foreach (ContextProviderNode child in children)
					{
						queue.Enqueue(child);
					}
				}
			}
		}

		public static DataPair MakeDataPair(this object value, string key)
		{
			return new DataPair() { Name = key, OutputValue = value };
		}
	}
}
