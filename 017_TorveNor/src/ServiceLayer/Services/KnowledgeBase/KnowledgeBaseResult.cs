/*
 * Carries one knowledge-base entry (id, name, folder, description, modification time and kind)
 * across the data-contract boundary. The six Is flags are computed from EntityType so that clients
 * can test the kind without comparing enum values. Their setters do nothing, so any value sent in
 * for a flag is dropped, and each flag always agrees with EntityType.
 */
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using System;
using System.Runtime.Serialization;


namespace TorveNor.ServiceLayer.Services.KnowledgeBase
{
    /// <summary>
    /// Only members marked DataMember are serialized; the private backing fields are not.
    /// </summary>
    [DataContract]
    public class KnowledgeBaseResult
    {
        private string id = null;
        [DataMember]
        public string ID
        {
            get { return id; } 
            set { id = value; } 
        }

        private string entityName = null;
        [DataMember]
        public string EntityName
        {
            get { return entityName; }
            set { entityName = value; }
        }

        private string entityFolderId = null;
        [DataMember]
        public string EntityFolderId
        {
            get { return entityFolderId; }
            set { entityFolderId = value; }
        }

        private string description = null;
        [DataMember]
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// A DateTime cannot be null, so an unset date serializes as DateTime.MinValue.
        /// </summary>
        private DateTime modifiedDate;
        [DataMember]
        public DateTime ModifiedDate 
        {
            get { return modifiedDate; }
            set { modifiedDate = value; }
        }

        private KnowledgeBaseType entityType;
        [DataMember]
        public KnowledgeBaseType EntityType
        {
            get { return entityType; }
            set { entityType = value; }
        }

        /// <summary>
        /// The flag is true only for Article; every other EntityType gives false.
        /// </summary>
        [DataMember]
        public bool IsArticle
        {
            get 
            {
                if (EntityType == KnowledgeBaseType.Article)
                {
                    return true;
                }

                return false;
            }
            // The empty setter lets the serializer assign the member while the value still comes
            // from EntityType.
            set
            {
            }
        }

        [DataMember]
        public bool IsFAQ
        {
            get
            {
                if (EntityType == KnowledgeBaseType.FAQ)
                {
                    return true;
                }

                return false;
            }
            set
            {
            }
        }

        [DataMember]
        public bool IsAlert
        {
            get
            {
                if (EntityType == KnowledgeBaseType.Alert)
                {
                    return true;
                }

                return false;
            }
            set
            {
            }
        }

        [DataMember]
        public bool IsDocument
        {
            get
            {
                if (EntityType == KnowledgeBaseType.Document)
                {
                    return true;
                }

                return false;
            }
            set
            {
            }
        }

        [DataMember]
        public bool IsExternalLink
        {
            get
            {
                // ExtLink is the enum value that the name IsExternalLink stands for.
                if (EntityType == KnowledgeBaseType.ExtLink)
                {
                    return true;
                }

                return false;
            }
            set
            {
            }
        }

        [DataMember]
        public bool IsInternalLink
        {
            get
            {
                // IntLink is the enum value that the name IsInternalLink stands for.
                if (EntityType == KnowledgeBaseType.IntLink)
                {
                    return true;
                }

                return false;
            }
            set
            {
            }
        }
    }
}
