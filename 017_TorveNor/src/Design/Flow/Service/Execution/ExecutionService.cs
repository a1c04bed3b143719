/*
 * Routes input-related requests for a mapping context to the rule, matrix-rule or flow execution
 * service, and defines the stored records of flow execution state. ExecutionService holds no
 * fields: each method switches on MappingContext.Type, forwards to the matching service and throws
 * LoggedException for any other type. FlowDataCheckpoint keeps a PrimaryFlowTrackingData graph as
 * serialized bytes. It deserializes them lazily on first read and, in BeforeSave, serializes the
 * graph and copies its folder and status into their own columns. FlowDataDelta wraps an array of
 * objects, and FlowDataDeltaStorage stores delta bytes with flow and step fields and fills in
 * their size before saving.
 */
using System;
using TorveNor.Data.ORMapper;
using System.Data;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.AOP;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.Design.Flow.Service.Execution
{
    /// <summary>
    /// The context parameter is passed on only in UnRegisterContextProviderForInputs; the other
    /// three methods ignore it. A null mapping fails with NullReferenceException when Type is read,
    /// before any case is chosen.
    /// </summary>
    [RegisterUser]
    [LogBeforeMethod]
    [LogAfterMethod]
    [AutoRegisterService("ExecutionService", typeof(IExecutionService))]
    [RecordReplay]
    [HoldEvents]
    public class ExecutionService : AuthenticatedService, IExecutionService
    {
        /// <summary>
        /// On first access, creates an ExecutionService and registers it in ServicesHolder under
        /// IExecutionService; every access then returns what ServicesHolder holds. If another
        /// implementation is already registered under that interface, that one is returned and no
        /// ExecutionService is created.
        /// </summary>
        public static IExecutionService Instance
        {
            get
            {
                if (!ServicesHolder.ContainsService(typeof(IExecutionService)))
                {
                    IExecutionService executionService = new ExecutionService();
                    ServicesHolder.RegisterService(typeof(IExecutionService), executionService);
                }
                return ServicesHolder.GetService<IExecutionService>();
            }
        }

        /// <summary>
        /// A Rule returns its InputData array as stored, a MatrixRule gathers its inputs through
        /// GetAllInputData, and a Flow has them computed by FlowExecutionService.GetFlowInputs.
        /// </summary>
        public DataDescription[] GetInputs(AbstractUserContext context, MappingContext mapping)
        {
            switch (mapping.Type)
            {
                case MappingContextType.Rule:
                    return mapping.GetObject<Rule>().InputData;
                case MappingContextType.Matrix:
                    return mapping.GetObject<MatrixRule>().GetAllInputData();
                case MappingContextType.Flow:
                    return FlowExecutionService.GetFlowInputs(mapping.GetObject<Flow>());
                default:
                    throw new LoggedException("Unknown type of MappingContextType");
            }
        }

        /// <summary>
        /// Returns the context id produced by the chosen service's static method. editingContextId
        /// and excludedParameters are forwarded unchanged, in that order, together with the mapped
        /// object.
        /// </summary>
        public string RegisterContextProviderForInputsWithExclude(AbstractUserContext context, MappingContext mapping, string editingContextId, string[] excludedParameters)
        {
            switch (mapping.Type)
            {
                case MappingContextType.Rule:
                    return RuleExecutionService.RegisterContextProviderForInputsWithExclude(editingContextId,
                                                                             mapping.GetObject<Rule>(),
                                                                             excludedParameters);
                case MappingContextType.Matrix:
                    return
                        MatrixRuleExecutionService.RegisterContextProviderForInputsWithExclude(editingContextId,
                                                                                               mapping.GetObject
                                                                                                   <MatrixRule>(),
                                                                                               excludedParameters);
                case MappingContextType.Flow:
                    return
                        FlowExecutionService.RegisterContextProviderForInputsWithExclude(editingContextId, mapping.GetObject<TorveNor.Design.Flow.Flow>(),
                                                                                         excludedParameters);
                default:
                    throw new LoggedException("Unknown type of MappingContextType");
            }
        }

        /// <summary>
        /// Same dispatch as the exclude variant, but only the mapped object is passed: there is no
        /// editing context id and no exclusion list.
        /// </summary>
        public string RegisterContextProviderForInputs(AbstractUserContext context, MappingContext mapping)
        {
            switch (mapping.Type)
            {
                case MappingContextType.Rule:
                    return RuleExecutionService.RegisterContextProviderForInputs(mapping.GetObject<Rule>());
                case MappingContextType.Matrix:
                    return MatrixRuleExecutionService.RegisterContextProviderForInputs(mapping.GetObject<MatrixRule>());
                case MappingContextType.Flow:
                    return FlowExecutionService.RegisterContextProviderForInputs(mapping.GetObject<TorveNor.Design.Flow.Flow>());
                default:
                    throw new LoggedException("Unknown type of MappingContextType");
            }
        }

        /// <summary>
        /// Registration calls static methods, but unregistration goes through each service's
        /// Instance and also passes the user context. contextId is handed to the service chosen by
        /// mapping.Type, so it is expected to come from that same type's register call.
        /// </summary>
        public void UnRegisterContextProviderForInputs(AbstractUserContext context, MappingContext mapping, string contextId)
        {
            switch (mapping.Type)
            {
                case MappingContextType.Rule:
                    RuleExecutionService.Instance.UnRegisterContextProviderForInputs(context, contextId);
                    return;
                case MappingContextType.Matrix:
                    MatrixRuleExecutionService.Instance.UnRegisterContextProviderForInputs(context, contextId);
                    return;
                case MappingContextType.Flow:
                    FlowExecutionService.Instance.UnRegisterContextProviderForInputs(context, contextId);
                    return;
                default:
                    throw new LoggedException("Unknown type of MappingContextType");
            }
        }
    }

    /// <summary>
    /// Named snapshot of one flow tracking id. The object graph lives in flowDataStorage, and
    /// folder and state are kept as separate fields beside it.
    /// </summary>
    [ORMEntity("flow_data_checkpoint", OldName = "entity_flow_data_checkpoint")]
    public class FlowDataCheckpoint : BaseORMEntity
    {
        static Log log = new Log("Flow Engine");

        #region Fields
        [ORMPrimaryKeyField]
        string flowDataCheckPointId;
        [ORMField]
        string flowTrackingID;
        [ORMField("check_point_name")]
        string checkPointName;

        /// <summary>
        /// Serialized form of PrimaryFlowData; it is written only in BeforeSave and read lazily by
        /// the PrimaryFlowData getter.
        /// </summary>
        [ORMField]
        byte[] flowDataStorage;
        /// <summary>
        /// Cache of the deserialized graph. Because it is marked NonSerialized, only the byte form
        /// travels with serialization.
        /// </summary>
        [NonSerialized]
        PrimaryFlowTrackingData _primaryFlowData;

        /// <summary>
        /// Filled from PrimaryFlowData in BeforeSave, with "FLOW DATA FOLDER" used when the graph
        /// has no PersistentFolderId.
        /// </summary>
        [ORMField("entity_folder_id")]
        string entityFolderId;

        [ORMField]
        string state;

        [ORMField]
        string notes;

        #endregion

        #region Properties

        public string CheckPointName
        {
            get { return checkPointName; }
            set { checkPointName = value; }
        }

        public string FlowTrackingId
        {
            get { return flowTrackingID; }
            set { flowTrackingID = value; }
        }

        public string EntityFolderID
        {
            get { return entityFolderId; }
            set { entityFolderId = value; }
        }

        public string State
        {
            get { return state; }
            set { state = value; }
        }

        public string Notes
        {
            get { return notes; }
            set { notes = value; }
        }

        /// <summary>
        /// A cached object is returned first. With no cache and no bytes the result is null;
        /// otherwise the bytes are deserialized once with ForceUpdate and cached. For example,
        /// after a load the first read deserializes and the second returns the same instance. The
        /// setter only replaces the cache, so flowDataStorage stays stale until BeforeSave runs.
        /// </summary>
        [ExcludeInDescription]
        public PrimaryFlowTrackingData PrimaryFlowData
        {
            get
            {
                if (_primaryFlowData != null)
                    return _primaryFlowData;
                if (flowDataStorage == null)
                    return null;
                _primaryFlowData = (PrimaryFlowTrackingData)ObjectGraphSerializer.Deserialize(flowDataStorage, DataGraph.ReferenceUpdatePolicy.ForceUpdate);
                return _primaryFlowData;
            }
            set { _primaryFlowData = value; }
        }

        #endregion

        /// <summary>
        /// Runs the base hook first. If PrimaryFlowData is null, because nothing was set and no
        /// bytes are stored, folder, state and bytes are left unchanged. Reading PrimaryFlowData
        /// here can deserialize stored bytes only to serialize them again.
        /// </summary>
        public override void BeforeSave()
        {
            base.BeforeSave();
            if (PrimaryFlowData != null)
            {
                if (PrimaryFlowData.PersistentFolderId != null)
                    EntityFolderID = PrimaryFlowData.PersistentFolderId;
                else
                    EntityFolderID = "FLOW DATA FOLDER";

                // Status is copied so that the state column matches the snapshot being written.
                State = PrimaryFlowData.Status;
                // A serialization failure is wrapped in LoggedException with the original
                // exception attached and propagates out of BeforeSave.
                try
                {
                    flowDataStorage = ObjectGraphSerializer.Serialize(PrimaryFlowData, true);
                }
                catch (Exception ex)
                {
                    throw new LoggedException("Flow could not be serialized.", ex);
                }
            }
        }
    }

    /// <summary>
    /// The parameterless constructor leaves _deltaObjects null, so DeltaObjects returns null until
    /// the array constructor is used. The array is stored by reference, not copied.
    /// </summary>
    [Writable]
    public class FlowDataDelta
    {
        [WritableValue]
        private readonly object[] _deltaObjects;

        public FlowDataDelta() { }
        public FlowDataDelta(object[] deltaObjects) { _deltaObjects = deltaObjects; }

        public object[] DeltaObjects
        {
            get { return _deltaObjects; }
        }
    }

    /// <summary>
    /// Both cache policies are DoNotCache, so every instance is one row keyed by flowDataDeltaId,
    /// with no ORM caching requested.
    /// </summary>
    [ORMEntity(ORMCachePolicy.DoNotCache, ORMCacheUpdatePolicy.DoNotCache)]
    public class FlowDataDeltaStorage : BaseORMEntity
    {
        #region Fields
        [ORMPrimaryKeyField]
        string flowDataDeltaId;
        /// <summary>
        /// Defaults to DateUtilities.Now() at the moment the instance is constructed, unless it is
        /// set later.
        /// </summary>
        [ORMField]
        DateTime deltaTimeStamp = DateUtilities.Now();
        /// <summary>
        /// Stored through KeyFieldConverter and covered by the index
        /// flow_data_delta_tracking_index, which links each delta to its primary tracking record.
        /// </summary>
        [ORMField("primary_flow_tracking_id", typeof(KeyFieldConverter))]
        [ORMFieldIndex("flow_data_delta_tracking_index", false)]
        string primaryFlowTrackingId;
        [ORMField]
        byte[] deltaData;
        /// <summary>
        /// Derived from deltaData in BeforeSave. A value set through DataSize survives only when
        /// deltaData is null.
        /// </summary>
        [ORMField]
        long dataSize;
        [ORMField]
        string currentFlowId;
        [ORMField]
        string currentStepId;
        [ORMField]
        string currentFlowName;
        [ORMField]
        string currentStepName;
        [ORMField]
        string _currentStepTrackingId;
        [ORMField]
        string _currentFlowTrackingId;
        [ORMField]
        bool isTrackingData;
        #endregion

        #region Public Properties

        public string FlowDataDeltaId
        {
            get
            {
                return flowDataDeltaId;
            }
            set
            {
                flowDataDeltaId = value;
            }
        }

        public string PrimaryFlowTrackingId
        {
            get
            {
                return primaryFlowTrackingId;
            }
            set
            {
                primaryFlowTrackingId = value;
            }
        }

        public byte[] DeltaData
        {
            get
            {
                return deltaData;
            }
            set
            {
                deltaData = value;
            }
        }

        public DateTime DeltaTimeStamp
        {
            get
            {
                return deltaTimeStamp;
            }
            set
            {
                deltaTimeStamp = value;
            }
        }

        public long DataSize
        {
            get
            {
                return dataSize;
            }
            set
            {
                dataSize = value;
            }
        }

        /// <summary>
        /// Sets dataSize before calling the base hook. For example, a 2048-byte deltaData saves
        /// DataSize 2048 even if 10 was set earlier, while a null deltaData keeps whatever DataSize
        /// already held.
        /// </summary>
        public override void BeforeSave()
        {
            if(deltaData != null)
            {
                dataSize = deltaData.Length;
            }
            base.BeforeSave();
        }

        public string CurrentFlowId
        {
            get
            {
                return currentFlowId;
            }
            set
            {
                currentFlowId = value;
            }
        }

        public string CurrentStepId
        {
            get
            {
                return currentStepId;
            }
            set
            {
                currentStepId = value;
            }
        }

        public string CurrentFlowName
        {
            set
            {
                currentFlowName = value;
            }
            get
            {
                return currentFlowName;
            }
        }

        public string CurrentStepName
        {
            set
            {
                currentStepName = value;
            }
            get
            {
                return currentStepName;
            }
        }

        public string CurrentStepTrackingId
        {
            get
            {
                return _currentStepTrackingId;
            }
            set
            {
                _currentStepTrackingId = value;
            }
        }

        public string CurrentFlowTrackingId
        {
            get
            {
                return _currentFlowTrackingId;
            }
            set
            {
                _currentFlowTrackingId = value;
            }
        }

        public bool IsTrackingData
        {
            get
            {
                return isTrackingData;
            }
            set
            {
                isTrackingData = value;
            }
        }
        #endregion
    }
}
