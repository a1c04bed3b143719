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
    /// A set of flow data saved as a sample, to run or debug flows with. It is listed in the
    /// sample tree when ShowInTree is set, for the flows it was taken for.
    /// </summary>
    [ORMEntity("flow_sample")]
    [Writable]
    public class FlowSample : AbstractFolderEntity, ISample
    {
        [ORMPrimaryKeyField]
        [WritableValue]
        private string flowSampleId;

        [ORMField(typeof(ORMDataPairFieldConverter))]
        [WritableValue]
        private DataPair[] data;

        [ORMField("show_in_tree")]
        [WritableValue]
        private bool showInTree;

        [ORMField]
        [WritableValue]
        private string categoryName;

        [ORMField(typeof(StringArrayFieldConverter))]
        [WritableValue]
        private string[] forFlows;

        public string Id
        {
            get { return flowSampleId; }
            set { flowSampleId = value; }
        }

        public string Name
        {
            get { return EntityName; }
        }

        /// <summary>
        /// The flow data the sample holds.
        /// </summary>
        public DataPair[] Data
        {
            get { return data; }
            set { data = value; }
        }

        public bool ShowInTree
        {
            get { return showInTree; }
            set { showInTree = value; }
        }

        public string CategoryName
        {
            get { return categoryName; }
            set { categoryName = value; }
        }

        /// <summary>
        /// The ids of the flows the sample was taken for.
        /// </summary>
        public string[] ForFlows
        {
            get { return forFlows; }
            set { forFlows = value; }
        }

        /// <summary>
        /// A sample without a category name is in no category.
        /// </summary>
        public SampleCategory Category
        {
            get { return string.IsNullOrEmpty(categoryName) ? null : new SampleCategory(categoryName); }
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
