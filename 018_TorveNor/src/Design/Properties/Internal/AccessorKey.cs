/*
 * Identifies a member path by its segments: two keys are equal when ArrayUtilities.AreEqual
 * accepts their Path arrays, and the hash and text form both come from joining the segments with
 * dots, so a path of "a" and "b" prints as "a.b".
 */
using System;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Internal
{
    internal sealed class AccessorKey : IEquatable<AccessorKey>
    {
        public string[] Path { get; private set; }

        /// <summary>
        /// A null or empty path is rejected, so every constructed key has at least one segment.
        /// </summary>
        public AccessorKey(string[] path)
        {
            if (path == null || path.Length == 0)
                throw new ArgumentNullException("path");

            Path = path;
        }

        #region IEquatable<AccessorKey> Members

        public bool Equals(AccessorKey other)
        {
            if (other == null)
                return false;

            return ArrayUtilities.AreEqual(Path, other.Path);
        }

        #endregion

        #region Object Members

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj != null && obj is AccessorKey && Equals((AccessorKey)obj);
        }

        public override string ToString()
        {
            return string.Join(".", Path ?? new string[0]);
        }

        #endregion
    }
}
