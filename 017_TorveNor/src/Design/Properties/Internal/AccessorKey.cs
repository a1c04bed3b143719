/*
 * Wraps a non-empty string array as a key whose equality is decided by ArrayUtilities.AreEqual on
 * the paths, with a hash taken from the dot-joined text and ToString giving that same text.
 */
using System;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Internal
{
	internal sealed class AccessorKey : IEquatable<AccessorKey>
	{
		public string[] Path { get; private set; }

		public AccessorKey(string[] path)
		{
			// An empty array is rejected as well as null, so Path always holds at least one
			// segment.
			if (path == null || path.Length == 0)
				throw new ArgumentNullException("path");
			Path = path;
		}
		public bool Equals(AccessorKey other)
		{
			if (other == null) return false;
			return ArrayUtilities.AreEqual(Path, other.Path);
		}
		public override int GetHashCode()
		{
			return this.ToString().GetHashCode();
		}
		public override bool Equals(object obj)
		{
			return obj != null && obj is AccessorKey && Equals((AccessorKey)obj);
		}
		public override string ToString()
		{
			return string.Join(".", Path ?? new string[0]);
		}
	}
}
