/*
 * Holds a parent path, which must be non-null and non-empty when constructed, paired with an
 * integer sort key.
 */
using System;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.Mapping
{
    public sealed class DataDescriptionInformation
    {
        public string[] ParentPath { get; set; }

        public int SortKey { get; set; }

        public DataDescriptionInformation(string[] path, int sortKey)
        {
            // An empty array is rejected too, with the same ArgumentNullException as null.
            if (path == null || path.Length == 0)
            {
                throw new ArgumentNullException(nameof(path));
            }
            ParentPath = path;
            SortKey = sortKey;
        }
    }
}
