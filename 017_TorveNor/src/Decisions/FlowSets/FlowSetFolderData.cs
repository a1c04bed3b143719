/*
 * Stores, as an extension on a Folder, each element's run flag and input values for a rule/flow
 * set. Only the byte array flowParmData is written; the list flowParameters is serialized into it
 * by BeforeWriteHandler (from BeforeSave and BeforeWrite) and rebuilt from it by AfterReadHandler
 * (from AfterRead, ReadComplete and the FlowParameters getter). SyncFlowData brings the list in
 * line with the elements registered now, and GetFlowParams reads the values back by registration
 * id. FlowRunDefinedData and DataPairDefinedData expose FlowParmData and DataPair objects as
 * editable properties that write straight into them.
 */
using System.Collections.Generic;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using static TorveNor.Design.ConfigurationStorage.DataGraph;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.Linq;

namespace Decisions.FlowSets
{
    [Writable]
    [ExtensionForType(typeof(Folder))]
    public class FlowSetFolderData : AbstractEntityExtensionData, IBeforeWrite, IReadComplete
    {
        /// <summary>
        /// Shared by all instances; SyncFlowData logs the calling account through it.
        /// </summary>
        private static Log log = new Log("Flow Sets");


        /// <summary>
        /// The only persisted form of the parameters; the list below is derived from it.
        /// </summary>
        [WritableValue]
        [ORMField]
        private byte[] flowParmData;

        private static ORM<ElementRegistration> orm =
            new ORM<ElementRegistration>();
        /// <summary>
        /// Stays null until deserialized or set by SyncFlowData.
        /// </summary>
        internal List<FlowParmData> flowParameters;

        private static ORM<Folder> folderORM = new ORM<Folder>();

        public FlowSetFolderData()
        {
        }

        /// <summary>
        /// Returns null when the folder isn't found or its extension isn't FlowSetFolderData.
        /// Otherwise pairs from every entry with this FlowId are merged by name, later ones
        /// winning: entries {a=1} and {a=2, b=3} give a=2, b=3. No matching entry gives an empty
        /// array.
        /// </summary>
        public static DataPair[] GetFlowParams(string registrationId, string folderId)
        {
            var folder = folderORM.Fetch(folderId);
            if (folder != null && folder.ExtensionData != null && folder.ExtensionData is FlowSetFolderData)
            {
                var data = folder.ExtensionData as FlowSetFolderData;

                var paramData = new Dictionary<string, object>();

                foreach (var item in data.FlowParameters)
                {
                    if (item.FlowId == registrationId)
                    {
                        foreach (var dataPair in item.Data ?? new DataPair[] {})
                        {
                            paramData[dataPair.Name] = dataPair.OutputValue;
                        }
                    }
                }

                return paramData.Select(o => new DataPair(o.Key, o.Value)).ToArray();
            }

            return null;

        }

        /// <summary>
        /// For Hierarchy sets, returns the input fields of the first EndStep of the folder's
        /// data-extension flow. When the parent folder uses FlowSetFlowBehavior, the parent's
        /// fields are appended recursively up the chain. A non-Hierarchy set, a flow that isn't
        /// loaded or isn't valid, or no EndStep gives an empty array.
        /// </summary>
        public static DataDescription[] GetAddedDataForFolder(Folder f)
        {
            FlowSetTemplateFolderData data = TorveNor.Design.Flow.RuleSet.RuleSetUtility.GetDataForFolder(f);
            if (data?.FlowSetType == FlowSetTemplateType.Hierarchy)
            {
                var flow = TorveNor.Design.Flow.FlowEngine.LoadFlowByID(
                    TorveNor.Design.Flow.RuleSet.RuleSetUtility.GetDataExtensionFlowForFolder(f.FolderID)
                        .ComponentRegistrationId, true, true, false);
                if (flow != null)
                {
                    if (!TorveNor.Design.Flow.RuleSet.RuleSetUtility.IsFlowValid(flow))
                    {
                        return new DataDescription[0];
                    }
                    var steps = flow.GetStepsOfType(typeof (EndStep));
                    if (steps == null || steps.Length == 0)
                    {
                        return new DataDescription[0];
                    }
                        
                    DataDescription[] ret = (steps[0].WrappedStep as EndStep).InputData;

                    if (f.GetFolder().GetFolderBehavior() is FlowSetFlowBehavior)
                    {
                        return ret.Concat(GetAddedDataForFolder(f.GetFolder())).ToArray();
                    }

                    return ret;
                }
            }
            return new DataDescription[0];
        }

        public static void CheckForSetControlRules(Folder f)
        {
            var data = TorveNor.Design.Flow.RuleSet.RuleSetUtility.GetDataForFolder(f);
            if (data.FlowSetType == FlowSetTemplateType.Hierarchy)
            {
                // ensure all of the data is created..
                var flow = TorveNor.Design.Flow.RuleSet.RuleSetUtility.GetRunSetRuleForFolder(f.FolderID);
                var dataflow =
                    TorveNor.Design.Flow.RuleSet.RuleSetUtility.GetDataExtensionFlowForFolder(f.FolderID);
            }
        }

        public static void SyncFlowData(string folderId)
        {
            var folder = folderORM.Fetch(folderId);
            log.Debug("Sync Flow Data being called by: {0}", UserContextHolder.GetCurrent().GetAccount().EmailAddress);






            FlowSetFolderData data = folder.ExtensionData as FlowSetFolderData;
            // Deserialize first. If there were no stored bytes, a new list is assigned to the
            // field so the Add calls below land in the list that gets saved.
            if (data.flowParameters == null)
            {
                data.AfterReadHandler();
                if(data.flowParameters == null)
                {
                    data.flowParameters = new List<FlowParmData>();
                }
            }

            // Elements are read from the folder's EntityFolderID.
            var contexts = Folder.GetEntitiesInFolder<ElementRegistration>(folder.EntityFolderID);

            foreach (var item in contexts)
            {
                // Skipped elements keep any entry they already have. Entries for elements no
                // longer present are not removed either.
                if (!item.HasConfiguratonData || item.Hidden || item.BehaviorType == null ) continue; // ignore these!!
                var i = data.FlowParameters.FirstOrDefault(fp => fp.FlowId == item.ComponentRegistrationId);
                if (i == null)
                {
                    i = new FlowParmData();
                    // New entries start with RunFlow set to true.
                    i.RunFlow = true;
                    i.FlowId = item.ComponentRegistrationId;
                    data.FlowParameters.Add(i);
                }
                // The pair list is rebuilt from the element's declared inputs: existing values are
                // reused by name, new inputs get a null value, and pairs for inputs no longer
                // declared are dropped. Stored {x=5, y=7} with inputs now x and z becomes {x=5,
                // z=null}.
                List<DataPair> dataPair = new List<DataPair>();

                if (item.ElementAttribute.Contains(TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType.Flow))
                {
                    var flow = TorveNor.Design.Flow.FlowEngine.GetFlow(item.ComponentRegistrationId);
                    if (flow.InputData != null)
                    {
                        foreach (var input in flow.InputData)
                        {
                            var dataValue = i.Data.FirstOrDefault(wd => wd.Name == input.Name);
                            if (dataValue == null)
                            {
                                dataValue = new DataPair(input.Name, null);

                            }
                            dataPair.Add(dataValue);
                        }

                    }

                }
                else if (item.ElementAttribute.Contains(TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType.Rule))
                {
                    var r = TorveNor.Design.Flow.RuleEngine.LoadRuleByID(item.ComponentRegistrationId, false,
                        true, false);
                    if (r != null && r.InputData != null)
                    {
                        foreach (var input in r.InputData)
                        {
                            var dataValue = i.Data.FirstOrDefault(wd => wd.Name == input.Name);
                            if (dataValue == null)
                            {
                                dataValue = new DataPair(input.Name, null);
                            }
                                dataPair.Add(dataValue);
                        }

                    }
                }
                // When a rule can't be loaded, or an input list is null, the list stays empty and
                // the element's stored values are cleared.
                i.Data = dataPair.ToArray();
            }

        }


        /// <summary>
        /// Deserializes on first access. If nothing is stored, the empty list returned is not kept
        /// in the field, so entries added to it are lost; SyncFlowData assigns the field first for
        /// this reason.
        /// </summary>
        public List<FlowParmData> FlowParameters
        {
            get
            {
                if (flowParameters == null)
                {
                    AfterReadHandler();
                }
                return flowParameters ?? new List<FlowParmData>();
            }
        
        }

        public override bool IsUserSettable
        {
            get { return false; }
        }

        /// <summary>
        /// Serializes the list before the base save runs.
        /// </summary>
        public override void BeforeSave()
        {
            base.BeforeSave();

            BeforeWriteHandler();
            
        }



        private void BeforeWriteHandler()
        {
            // A null list leaves flowParmData as it was, so an instance that was never read keeps
            // its stored bytes.
            if (flowParameters != null)
            {
                // The list is wrapped as an array in a DataPair named "data"; AfterReadHandler
                // unwraps the same shape.
                flowParmData = WritableHelper.Write(new DataPair("data", flowParameters.ToArray()));
            }
        }

        public override void AfterRead()
        {
            base.AfterRead();

            AfterReadHandler();
        }

        internal void AfterReadHandler()
        {
            // Each call replaces the in-memory list from the stored bytes, so unsaved changes to
            // the list are discarded. With no bytes, the list is left as it is.
            if (flowParmData != null)
            {
                DataPair data = WritableHelper.Read<DataPair>(flowParmData, ReferenceUpdatePolicy.ForceUpdate);
                flowParameters = new List<FlowParmData>(data.OutputValue as FlowParmData[]);
            }

        }

        public void BeforeWrite()
        {
            BeforeWriteHandler();
        }

        public void ReadComplete()
        {
            AfterReadHandler();
        }
    }


    [Writable]
    public class FlowParmData
    {
        [WritableValue]
        string flowId;

        public string FlowId
        {
            get { return flowId; }
            set { flowId = value; }
        }

        [WritableValue] 
        bool runFlow;

        public bool RunFlow
        {
            get { return runFlow; }
            set { runFlow = value; }
        }

        [WritableValue]
        DataPair[] data;


        public DataPair[] Data
        {
            // Never returns null; a missing array is replaced with an empty one and kept.
            get {
                if (data == null) data = new DataPair[]{};
                return data;
            }
            set { data = value; }
        }
    }


    /// <summary>
    /// Binds a property to a FlowParmData's RunFlow; setting null sets it back to true.
    /// </summary>
    public class FlowRunDefinedData : TorveNor.Design.Properties.AbstractDefinedData
    {
        private readonly FlowParmData _data;

        public FlowRunDefinedData(string category, string name, System.Type type, bool isList, FlowParmData data)
            : base(category, name, type, isList)
        {
            _data = data;
        }


        public override object Value
        {
            get { return _data.RunFlow; }
            set
            {
                if (value == null)
                {
                    _data.RunFlow = true;
                }
                else
                {
                    _data.RunFlow = (bool)value;
                }
            }
        }
    }

    /// <summary>
    /// Reads and writes the OutputValue of the shared DataPair, so an edit changes the folder's
    /// stored value directly.
    /// </summary>
    public class DataPairDefinedData : TorveNor.Design.Properties.AbstractDefinedData
    {
        private readonly DataPair _data;

        public DataPairDefinedData(string category, string name, System.Type type, bool isList, DataPair data)
            : base(category, name, type, isList)
        {
            _data = data;
        }


        public override object Value
        {
            get { return _data.OutputValue; }
            set { _data.OutputValue = value; }
        }
    }

}
