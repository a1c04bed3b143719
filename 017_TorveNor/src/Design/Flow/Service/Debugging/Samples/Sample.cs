using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using System;

namespace TorveNor.Design.Flow.Service.Debugging.Samples
{
    /// <summary>
    /// A set of data saved as a sample of a sample type. Its category is its sample type.
    /// </summary>
    [ORMEntity("sample")]
    [Writable]
    public class Sample : AbstractFolderEntity, ISample
    {
        [ORMPrimaryKeyField]
        [WritableValue]
        private string sampleId;

        [ORMField(typeof(ORMDataPairFieldConverter))]
        [WritableValue]
        private DataPair[] data;

        [ORMField]
        [WritableValue]
        private string sampleTypeId;

        public string Id
        {
            get { return sampleId; }
            set { sampleId = value; }
        }

        public string Name
        {
            get { return EntityName; }
        }

        public DataPair[] Data
        {
            get { return data; }
            set { data = value; }
        }

        /// <summary>
        /// Read from the stored sample types each time; null when the sample has none.
        /// </summary>
        public SampleType SampleType
        {
            get { return string.IsNullOrEmpty(sampleTypeId) ? null : new ORM<SampleType>().Fetch(sampleTypeId, false, false); }
            set { sampleTypeId = value?.Id; }
        }

        public SampleCategory Category
        {
            get
            {
                SampleType sampleType = SampleType;
                return sampleType == null ? null : new SampleCategory(sampleType.Name);
            }
        }

        DateTime? ISample.CreatedOnDate
        {
            get { return CreatedOnDate; }
        }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new BaseActionType[0];
        }
    }
}
