/*
 * Describes one declared dependency record that links a source entity to a target entity. For each
 * end it stores an id, a type and a name, and it stamps the link with a point in time. Fields
 * marked as ORM fields hold the persisted values, and each public property marked as a data member
 * reads or writes one field directly. A new instance starts out assigned to one fixed folder.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor;
using TorveNor.Utilities;
using TorveNor.ServiceLayer;

namespace RenroNix
{
    [ORMEntity]
    public class DeclaredModuleResourceDependency : AbstractFolderEntity
    {
        /// <summary>
        /// Nothing in this class fills the key; it holds only what a caller sets through Id.
        /// </summary>
        [ORMPrimaryKeyField]
        string id;
        /// <summary>
        /// The from fields describe the source end of the link, and each name is kept next to its
        /// id.
        /// </summary>
        [ORMField]
        string fromEntityId;
        [ORMField]
        string fromEntityType;
        [ORMField]
        string fromEntityName;
        [ORMField]
        string toEntityId;
        [ORMField]
        string toEntityType;
        [ORMField]
        string toEntityName;
        /// <summary>
        /// If this is never set, it keeps the DateTime default, DateTime.MinValue.
        /// </summary>
        [ORMField]
        DateTime asOfDateTime;

        public DeclaredModuleResourceDependency() : base()
        {
            // Runs after the base constructor, so every instance built this way ends up with this
            // folder id, even if the base set a different one.
            this.EntityFolderID = "DECLARED_DEPENDENCY_FOLDER_ID";
        }

        /// <summary>
        /// Each property passes values straight through with no checks, so null and duplicate
        /// values are stored as given.
        /// </summary>
        [DataMember]
        public string Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }
        [DataMember]
        public string FromEntityId
        {
            get
            {
                return fromEntityId;
            }
            set
            {
                fromEntityId = value;
            }
        }
        [DataMember]
        public string FromEntityType
        {
            get
            {
                return fromEntityType;
            }
            set
            {
                fromEntityType = value;
            }
        }
        [DataMember]
        public string FromEntityName
        {
            get
            {
                return fromEntityName;
            }
            set
            {
                fromEntityName = value;
            }
        }
        /// <summary>
        /// The to fields mirror the from fields for the target end.
        /// </summary>
        [DataMember]
        public string ToEntityId
        {
            get
            {
                return toEntityId;
            }
            set
            {
                toEntityId = value;
            }
        }
        [DataMember]
        public string ToEntityType
        {
            get
            {
                return toEntityType;
            }
            set
            {
                toEntityType = value;
            }
        }
        [DataMember]
        public string ToEntityName
        {
            get
            {
                return toEntityName;
            }
            set
            {
                toEntityName = value;
            }
        }
        /// <summary>
        /// The value is stored as given, with no conversion of its Kind or time zone.
        /// </summary>
        [DataMember]
        public DateTime AsOfDateTime
        {
            get
            {
                return asOfDateTime;
            }
            set
            {
                asOfDateTime = value;
            }
        }
    }
}
