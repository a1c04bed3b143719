using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Relations
{
    /// <summary>
    /// A kind of relation, named by its entity name (for example "Manager"); relations refer to
    /// it by RelationInfoId.
    /// </summary>
    [DataContract]
    [ORMEntity("relation_info")]
    [Writable]
    [Exportable]
    public class RelationInfo : AbstractFolderEntity
    {
        [ORMPrimaryKeyField]
        [WritableValue]
        private string relationInfoId;

        [DataMember]
        [PropertyHidden]
        public string RelationInfoId
        {
            get { return relationInfoId; }
            set { relationInfoId = value; }
        }
    }
}
