using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using System.Linq;

namespace TorveNor.Design.Flow.Service.Debugging.Samples
{
    /// <summary>
    /// A named kind of sample; samples are added under the name of their type.
    /// </summary>
    [ORMEntity("sample_type")]
    [Writable]
    public class SampleType : AbstractFolderEntity
    {
        [ORMPrimaryKeyField]
        [WritableValue]
        private string sampleTypeId;

        public string Id
        {
            get { return sampleTypeId; }
            set { sampleTypeId = value; }
        }

        public string Name
        {
            get { return EntityName; }
        }

        /// <summary>
        /// The first stored sample type with this name, or null.
        /// </summary>
        public static SampleType FetchByName(string name)
        {
            return new ORM<SampleType>().Fetch(new WhereCondition[]
            {
                new FieldWhereCondition("entity_name", QueryMatchType.Equals, name)
            }, false, false).FirstOrDefault();
        }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new BaseActionType[0];
        }
    }
}
