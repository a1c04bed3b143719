using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Relations
{
    /// <summary>
    /// A relation that starts at a group; the accounts of the group have it too.
    /// </summary>
    [DataContract]
    [ORMEntity("group_relation")]
    [Writable]
    [Exportable]
    public class GroupRelation : Relation
    {
        [ORMField(typeof(KeyFieldConverter))]
        [ORMFieldIndex("group_relation_group_id_INDEX", false)]
        [WritableValue]
        private string groupId;

        [DataMember]
        [PropertyHidden]
        public string GroupId
        {
            get { return groupId; }
            set { groupId = value; }
        }
    }
}
