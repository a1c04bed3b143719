using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;

namespace TorveNor.ServiceLayer.Utilities
{
    /// <summary>
    /// A record of one entity brought in by an import: which entity, what was reported, and
    /// whether issues are left to resolve (those show up in system validation).
    /// </summary>
    [ORMEntity]
    [DataContract]
    public class ImportHistoryData : BaseORMEntity, IPlatformEntity
    {
        [ORMPrimaryKeyField]
        private string id;

        [ORMField(typeof(KeyFieldConverter))]
        private string entityId;

        [ORMField]
        private string name;

        [ORMField(typeof(TextFieldConverter))]
        private string details;

        [ORMField]
        private bool issuesRemaining;

        [DataMember]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// The imported entity.
        /// </summary>
        [DataMember]
        public string EntityId
        {
            get { return entityId; }
            set { entityId = value; }
        }

        [DataMember]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        [DataMember]
        public string Details
        {
            get { return details; }
            set { details = value; }
        }

        [DataMember]
        public bool IssuesRemaining
        {
            get { return issuesRemaining; }
            set { issuesRemaining = value; }
        }

        public string GetEntityShortName()
        {
            return "Import History";
        }

        public string GetEntityDescription()
        {
            return details;
        }

        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new BaseActionType[0];
        }
    }
}
