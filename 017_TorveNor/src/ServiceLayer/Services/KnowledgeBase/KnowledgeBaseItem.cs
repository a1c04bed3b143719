/*
 * Abstract base for knowledge-base entries kept as folder entities. It adds a string primary key,
 * marked for the ORM and for writing, and republishes the inherited Hidden flag as a serialized,
 * hidden property. ExternalLink is registered as a known type so it can be deserialized through
 * this base.
 */
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.KnowledgeBase
{
    [ORMEntity]
    [DataContract]
    [KnownType(typeof(ExternalLink))]
    [Writable, Exportable]
    public abstract class KnowledgeBaseItem : AbstractFolderEntity
    {
        /// <summary>
        /// ORM primary key of the entry, read and written through KnowledgeBaseItemID.
        /// </summary>
        [ORMPrimaryKeyField]
        [WritableValue]
        private string knowledgeBaseItemID;
        /// <summary>
        /// Passes straight through to the base; the override exists so the flag carries DataMember
        /// and PropertyHidden here.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public override bool Hidden
        {
            get { return base.Hidden; }
            set
            {
                base.Hidden = value;
            }
        }

        [DataMember]
        [PropertyHidden]
        [WritableValue]
        public string KnowledgeBaseItemID
        {
            get { return knowledgeBaseItemID; }
            set
            {
                knowledgeBaseItemID = value;
            }
        }

        protected KnowledgeBaseItem() : base()
        {
        }
    }
}
