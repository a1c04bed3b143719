/*
 * Adapts one flow registration into a merge data factory. The flow's declared inputs decide
 * whether it applies to a text merge, and its outcome output definitions describe the variables it
 * offers. Running the flow synchronously supplies their values. FolderPath is the dotted folder
 * prefix given by CompositeMergeDataFactory; the ByPath methods accept only paths under it, try to
 * strip it as the root category, and resolve the rest against the flow's results or definitions.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Text
{
    public class FlowMergeDataFactory : IMergeDataFactory
    {
        private readonly string flowId;
        private readonly ElementRegistration flow;
        private readonly Log log = new Log(typeof(FlowMergeDataFactory));
        private string folderPath = string.Empty;
        
        public FlowMergeDataFactory()
        {
        }

        public FlowMergeDataFactory(string flowId, string folderPath)
        {
            this.flowId = flowId;
            this.folderPath = folderPath;
            // The registration is fetched once, under the current user context; a missing flow
            // throws, and LoadFlowFactoriesInFolder catches and logs that.
            flow = ConfigurationStorageService.Instance.GetByID(UserContextHolder.GetCurrent(), flowId);
            if (flow == null) throw new Exception("Flow not found with Id: " + flowId);
        }

        public string Name
        {
            get { return flow.Name; }
        }

        /// <summary>
        /// A flow with no inputs applies to every merge. Otherwise each flow input needs a merge
        /// input with the same name, an equal type and the same IsList flag, and merge inputs with
        /// a null Type are ignored. For example, flow input Customer of type Person matches a merge
        /// with Customer:Person and Date, but not one where Customer is a list.
        /// </summary>
        public bool Applies(AbstractTextMerge field)
        {
            if (flow.InputData == null || flow.InputData.Length <= 0) return true;

            // A flow that needs more inputs than the merge declares cannot be satisfied.
            if (flow.InputData.Length > field.InputData.Length) return false;

            foreach (var inputData in flow.InputData)
            {
                var applies = false;
                foreach (var fieldData in field.InputData.Where(i => i.Type != null))
                {
                    if (!string.Equals(fieldData.Name, inputData.Name) || !fieldData.Type.Equals(inputData.Type) || fieldData.IsList != inputData.IsList) continue;
                    applies = true;
                    break;
                }
                if (!applies) return false;
            }

            return true;
        }

        /// <summary>
        /// Concatenates the output definitions of all outcomes, so a name shared by several
        /// outcomes appears more than once.
        /// </summary>
        public DataDescription[] GetDataDefinitions(AbstractTextMerge field)
        {
            var dataDescList = new List<DataDescription>();
            foreach (var outcome in flow.OutcomeData)
            {
                dataDescList.AddRange(outcome.OutputData);
            }
            return dataDescList.ToArray();                        
        }

        /// <summary>
        /// Runs the flow on every call, with no caching; failures are logged with the flow id and
        /// rethrown unchanged.
        /// </summary>
        public DataPair[] GetData(AbstractTextMerge field, DataPair[] data)
        {
            try
            {
                var flowCompleted = FlowExecutionService.Instance.RunSyncFlowWithData(UserContextHolder.GetCurrent(), flowId, data);
                return flowCompleted.ResultData;
            }
            catch (Exception e)
            {
                log.LogError(this, e, "Error running flow: " + flowId);
                throw;
            }
        }

        public string FolderPath
        {
            get { return folderPath; }
        }

        /// <summary>
        /// Runs the flow and looks the path up in its result data. When TryToRemoveRootCategory can
        /// strip FolderPath, the remainder it returns is used; otherwise the full path is used.
        /// </summary>
        internal object GetDataByPath(AbstractTextMerge textMerge, DataPair[] inputData, string path)
        {
            if (string.IsNullOrEmpty(path)) throw new ArgumentNullException("path");
            // Paths outside this folder are rejected, while root factories (empty FolderPath)
            // accept any path.
            if (!string.IsNullOrEmpty(this.FolderPath) && !path.StartsWith(this.FolderPath)) throw new ArgumentException("Invalid path: " + path);
            string dataPath = null;
            object value = null;
            var data = GetData(textMerge, inputData);
            if (TextMergeVariableTreeHelper.TryToRemoveRootCategory(path, out dataPath, new string[] { FolderPath }))
            {                
                MergeDataUtility.TryToGetDataByPath(data.ToDictionary(), dataPath, out value, true);
            }
            else
            {
                MergeDataUtility.TryToGetDataByPath(data.ToDictionary(), path, out value, true);
            }
            return value;
        }

        internal DataDescription GetDataDefinitionByPath(AbstractTextMerge textMerge, string path)
        {
            if (string.IsNullOrEmpty(path)) throw new ArgumentNullException("path");
            if (!string.IsNullOrEmpty(this.FolderPath) && !path.StartsWith(this.FolderPath)) throw new ArgumentException("Invalid path: " + path);
            string dataPath = null;
            var dataDesc = GetDataDefinitions(textMerge);
            if (TextMergeVariableTreeHelper.TryToRemoveRootCategory(path, out dataPath, new string[] { FolderPath }))
            {
                // An exact name match among the top-level definitions is preferred; otherwise
                // DataUtilities resolves the path through nested definitions.
                return dataDesc.FirstOrDefault(dd => string.Equals(dd.Name, dataPath)) ?? DataUtilities.GetDataDescription(dataDesc, dataPath, DataDescriptionType.Read);
            }
            else
            {
                return dataDesc.FirstOrDefault(dd => string.Equals(dd.Name, path)) ?? DataUtilities.GetDataDescription(dataDesc, path, DataDescriptionType.Read);
            }
        }

        /// <summary>
        /// At the folder path itself, this lists all top-level definitions. Below it, it resolves
        /// the single definition at path and returns that definition's children sorted by name, or
        /// an empty array if there is none. Paths outside the folder throw.
        /// </summary>
        internal DataDescription[] GetDataDefinitionsByPath(AbstractTextMerge textMerge, string path)
        {
            path = path ?? string.Empty;
            if (!FolderPath.Equals(path) && !path.StartsWith(this.FolderPath)) throw new ArgumentException("Invalid path: " + path);
            if (FolderPath.Equals(path)) return this.GetDataDefinitions(textMerge);
            else
            {
                var dataDescList = new List<DataDescription>();
                var dataDesc = GetDataDefinitionByPath(textMerge, path);
                if (dataDesc != null)
                {
                    var subDataDescs = DataUtilities.GetDataDescriptions(dataDesc, DataDescriptionType.Read) ?? new DataDescription[0];
                    dataDescList.AddRange(subDataDescs.OrderBy(i => i.Name));
                }
                return dataDescList.ToArray();
            }
        }
    }
}
