using System;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.Service.Execution
{
    /// <summary>
    /// Base for extra data stored with a flow execution. ExtensionId holds the primary key of the
    /// FlowTrackingFolderData that owns it (set there in BeforeSave).
    /// </summary>
    [ORMEntity]
    [DataContract]
    [Writable]
    public abstract class AbstractFlowExecutionExtensionData : BaseORMEntityWithLogicalDelete
    {
        [ORMPrimaryKeyField]
        [WritableValue]
        private string extensionID;

        [DataMember, PropertyHidden]
        public virtual string ExtensionId
        {
            get { return extensionID; }
            set { extensionID = value; }
        }

        internal void ClearCachedProcessData()
        {
            cachedProcessData = null;
        }

        internal FlowTrackingFolderData cachedProcessData;
        /// <summary>
        /// The flow tracking data of the execution, fetched once by ExtensionId and kept; a fetch
        /// that finds nothing is not cached.
        /// </summary>
        [PropertyHidden]
        public FlowTrackingFolderData ProcessData
        {
            get
            {
                if (cachedProcessData != null)
                {
                    return cachedProcessData;
                }
                if (String.IsNullOrEmpty(extensionID))
                {
                    return null;
                }

                DynamicORM orm = new DynamicORM();
                cachedProcessData = (FlowTrackingFolderData)orm.Fetch(typeof(FlowTrackingFolderData), extensionID, false);
                return cachedProcessData;
            }
        }
    }
}
