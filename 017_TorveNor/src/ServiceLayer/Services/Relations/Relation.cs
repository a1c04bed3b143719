using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Relations
{
    /// <summary>
    /// One relation of a kind (RelationInfo) from an account or a group (see AccountRelation and
    /// GroupRelation) to an account or to a group; for example "Manager" from an account to its
    /// manager's account.
    /// </summary>
    [DataContract]
    [KnownType(typeof(AccountRelation))]
    [KnownType(typeof(GroupRelation))]
    [Writable]
    [Exportable]
    public abstract class Relation : AbstractFolderEntity
    {
        [ORMPrimaryKeyField]
        [WritableValue]
        private string relationId;

        [ORMField(typeof(KeyFieldConverter))]
        [WritableValue]
        private string relationInfoId;

        [ORMField(typeof(KeyFieldConverter))]
        [WritableValue]
        private string toAccountId;

        [ORMField(typeof(KeyFieldConverter))]
        [WritableValue]
        private string toGroupId;

        [DataMember]
        [PropertyHidden]
        public string RelationId
        {
            get { return relationId; }
            set { relationId = value; }
        }

        [DataMember]
        [PropertyHidden]
        public string RelationInfoId
        {
            get { return relationInfoId; }
            set { relationInfoId = value; }
        }

        [DataMember]
        [PropertyHidden]
        public string ToAccountId
        {
            get { return toAccountId; }
            set { toAccountId = value; }
        }

        [DataMember]
        [PropertyHidden]
        public string ToGroupId
        {
            get { return toGroupId; }
            set { toGroupId = value; }
        }

        /// <summary>
        /// A relation with a target account points to an account, any other to a group.
        /// </summary>
        [DataMember]
        public RelationType RelationType
        {
            get { return string.IsNullOrEmpty(ToAccountId) ? RelationType.ToGroup : RelationType.ToAccount; }
            set { }
        }
    }
}
