using System;

namespace TorveNor.ServiceLayer.Services.FileReference
{
    /// <summary>
    /// Contents of the .info file kept beside a stored file (XML serialized): when it was made,
    /// when it may be cleaned up, and the entities that use it. TypeName and TypeId are the older
    /// format with a single entity; ConvertFileInfoToNewFormat turns them into associations.
    /// </summary>
    [Serializable]
    public class FileDataInformation
    {
        public DateTime? CreatedDate { get; set; }

        /// <summary>
        /// After this date a file that no entity uses may be removed; null once it was saved.
        /// </summary>
        public DateTime? CleanUpDate { get; set; }

        public EntityAssociation[] EntityAssociations { get; set; }

        public string TypeName { get; set; }

        public string TypeId { get; set; }

        /// <summary>
        /// Where the file was before it was archived.
        /// </summary>
        public string PathBeforeArchive { get; set; }

        /// <summary>
        /// One entity that uses the file, and when it was associated and completed.
        /// </summary>
        [Serializable]
        public class EntityAssociation
        {
            public string TypeName { get; set; }

            public string TypeId { get; set; }

            public DateTime? AssociatedDate { get; set; }

            public DateTime? CompletedDate { get; set; }
        }
    }
}
