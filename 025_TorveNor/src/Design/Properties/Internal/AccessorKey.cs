/*
 * Wraps a non-empty path of names as a key whose equality compares the path arrays and whose hash
 * comes from the dot-joined text.
 */
using System;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Internal
{
    internal sealed class AccessorKey : IEquatable<AccessorKey>
    {
        public AccessorKey(string[] path)
        {
            // A null or an empty path is rejected with ArgumentNullException.
            if (path == null || path.Length == 0) throw new ArgumentNullException("path");
            Path = path;
        }
        public string[] Path { get; private set; }

        public bool Equals(AccessorKey other)
        {
            if (other == null)
                return false;
            else
                return ArrayUtilities.AreEqual(this.Path, other.Path);
        }
        public override int GetHashCode()
        {
            // Hashes the joined text, so the path {"a", "b"} hashes as "a.b".
            return ToString().GetHashCode();
        }
        public override bool Equals(object obj)
        {
            return obj != null && obj is AccessorKey && Equals((AccessorKey)obj);
        }

        public override string ToString()
        {
            return String.Join(".", Path ?? new string[0]);
        }
    }
}
