using System;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Utilities
{
    /// <summary>
    /// A file every server of the cluster keeps a copy of (the code buckets assembly, the LESS
    /// sources), stored once in the database under its resource name with a hash of its contents.
    /// </summary>
    [ORMEntity("server_resource_file")]
    public class ServerResourceFile : BaseORMEntity
    {
        [ORMPrimaryKeyField]
        string resourceName;

        public string ResourceName
        {
            get { return resourceName; }
            set { resourceName = value; }
        }

        [ORMField]
        byte[] contents;

        public byte[] Contents
        {
            get { return contents; }
            set { contents = value; }
        }

        [ORMField]
        string contentHash;

        public string ContentHash
        {
            get { return contentHash; }
            set { contentHash = value; }
        }

        [ORMField]
        DateTime modifiedDate;

        public DateTime ModifiedDate
        {
            get { return modifiedDate; }
            set { modifiedDate = value; }
        }
    }
}
