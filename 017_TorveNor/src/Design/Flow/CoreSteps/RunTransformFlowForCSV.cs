/*
 * Runs a separate child flow once for each row of an Excel or CSV file and collects the rows'
 * results into one typed array. When the step is placed in a flow, AddedToFlow creates and saves
 * that child flow under the id "parentFlowId.stepId", which TransformToCSVFlowBehavior later
 * splits to find this step again, and RemovedFromFlow deletes it. At run time Run counts the
 * file's lines and hands each row to the child flow as "RowData" together with context data. It
 * keeps the first output of each "Done" result. The remaining members expose configuration, an
 * editor and an action for opening the child flow, and design-time validation.
 */
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow.CoreSteps.CSV;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.StepImplementations;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace TorveNor.Design.Flow.CoreSteps
{
    [AutoRegisterStep("Run Flow For CSV", "Data", "Excel & CSV")]
    [Writable]
    [ShapeImageAndColorProvider(null, "flow step images|type_xls.svg")]
    public class RunTransformFlowForCSV : BaseFlowAwareStep, IDataConsumer, IExposeAllFlowData, ISyncStep, IDataProducer, IAddedToFlow, IObjectEditorSource, IValidationSource, IPlatformEntity
    {
        /// <summary>
        /// Resolved type of each child-flow result; it is persisted through OutputTypeName rather
        /// than directly.
        /// </summary>
        private DecisionsType outputType = null;
        [WritableValue]
        private StandardSteps.CsvFileType dataFormat = StandardSteps.CsvFileType.Excel_xls;

        [WritableValue]
        private string associatedFlowId;

        /// <summary>
        /// Id of the child flow, in the form "parentFlowId.stepId" set by AddedToFlow.
        /// </summary>
        [PropertyHidden]
        public string AssociatedFlowId {
            get { return associatedFlowId; }
            set {
                associatedFlowId = value;
            }
        }
        /// <summary>
        /// Persisted string form of OutputType. Reading yields the type's name or null. Writing a
        /// null or empty name clears the type; any other name is looked up by full name, so the
        /// type must be resolvable when the step is loaded.
        /// </summary>
        [WritableValue]
        private string OutputTypeName
        {
            get
            {
                if (outputType != null)
                {
                    return outputType.GetTypeName();
                }
                else
                {
                    return null;
                }
            }
            set
            {
                outputType = null;
                if (!string.IsNullOrEmpty(value))
                {
                    outputType = DataStructureService.GetDecisionsTypeByFullName(value);
                }
            }
        }
        /// <summary>
        /// Setting this changes what OutcomeScenarios declares, and it raises a change notification
        /// for "OutputType".
        /// </summary>
        [PropertyClassification(new string[] { "Configuration" })]
        public DecisionsType OutputType {
            get { return outputType; }
            set {
                outputType = value;
                OnPropertyChanged("OutputType");
            }
        }

        /// <summary>
        /// When true, Run starts at row index 1, and the flag is also passed to every
        /// DynamicDataRow.
        /// </summary>
        [WritableValue]
        private bool ignoreFirstRow=false;

        [PropertyClassification(new String[] { "Configuration" })]
        public bool IgnoreFirstRow {
            get { return ignoreFirstRow; }
            set {
                ignoreFirstRow = value;
            }
        }
        [PropertyClassification(new String[] { "Configuration" })]
        public StandardSteps.CsvFileType DataFormat {
            get { return dataFormat; }
            set {
                dataFormat = value;
            }
        }
        /// <summary>
        /// Column separator passed both to the line count and to each row; the default is None.
        /// </summary>
        [WritableValue]
        private CSVSeparator separator = CSVSeparator.None;

        [PropertyClassification(new String[] { "Configuration" })]
        public CSVSeparator Separator
        {
            get { return separator; }
            set
            {
                separator = value;
            }
        }
        /// <summary>
        /// Read by TransformToCSVFlowBehavior through IExposeAllFlowData to decide whether the
        /// child flow also declares the parent's data as inputs.
        /// </summary>
        [WritableValue]
         private bool _exposeAllFlowData = false;

        public bool ExposeAllFlowData {
            get { return _exposeAllFlowData; }
            set {
                _exposeAllFlowData=value;
            }
        }

        /// <summary>
        /// Optional worksheet selector, passed unchanged to the line count and to each row.
        /// </summary>
        [WritableValue]
        private int? worksheetIndex = null;

        [PropertyClassification(new String[] { "Configuration" })]
        public int? WorksheetIndex
        {
            get { return worksheetIndex; }
            set
            {
                worksheetIndex = value;
            }
        }
        /// <summary>
        /// With an output type, "Done" carries a "ResultList" described with outputType. Without
        /// one it carries no data, which matches the empty-result case in Run.
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                if (outputType != null)
                {
                    return new OutcomeScenarioData[] {
                        new OutcomeScenarioData("Done",
                            new DataDescription(outputType, "ResultList", true, false, true))
                    };
                }
                else
                {
                    return new OutcomeScenarioData[] {
                        new OutcomeScenarioData("Done")
                    };
                }
            }
        }

        public ResultData Run(StepStartData data)
        {
            // Expects the input named "File Input" that InputData declares.
            FileData fileData = data.Data["File Input"] as FileData;
            // maxLines counts every line, including any header. The header is skipped by starting
            // the index at 1, not by lowering the count. Example: 5 lines with IgnoreFirstRow
            // gives indexes 1 to 4, which means four child runs.
            int maxLines = ExcelUtility.GetLineCount(fileData, dataFormat, false, worksheetIndex, Separator);
            int i = 0;

            if (IgnoreFirstRow)
            {
                i++;
            }

            DataPair[] contextData;
            if (!this.ExposeAllFlowData)
            {
                contextData = FlowEngine.GetFlowTrackingData(data.FlowTrackingID).LastFlowStateData.ToDataPairs() ?? new DataPair[0];
            }
            else
            {
                contextData = new DataPair[0];
            }


            List<DataPair> contextDataPairs = (from d in contextData
                                               select d).ToList();

            // Any "RowData" pair already in the context is dropped, so each child run receives
            // only the row built below.
            contextDataPairs.RemoveAll(d => d.Name == "RowData");

            ArrayList ret = new ArrayList();
            FlowCompletedInstruction flowCompletedInstructions;
            // Each iteration runs the child flow synchronously, so rows are processed one after
            // another in file order and the results keep that order.
            for (; i < maxLines; i++)
            {
                flowCompletedInstructions = FlowEngine.StartSyncFlow(AssociatedFlowId, (new DataPair[]
                {
                    new DataPair("RowData",new DynamicDataRow(fileData, this.DataFormat, i, this.Separator, this.IgnoreFirstRow, this.worksheetIndex)),
                }.Concat(contextDataPairs)).ToArray());

                // Only a "Done" outcome with at least one result contributes, and only its first
                // output value. Other outcomes and empty results are skipped without error.
                if(flowCompletedInstructions.ResultName == "Done" && flowCompletedInstructions.ResultData != null && flowCompletedInstructions.ResultData.Length > 0)
                {
                    ret.Add(flowCompletedInstructions.ResultData[0].OutputValue);
                }

            }
            // When nothing was collected, no "ResultList" is returned at all, rather than an empty
            // array.
            if(ret.Count == 0)
            {
                return new ResultData("Done");
            }
            else
            {
                // The array element type is the nearest type that every non-null result is
                // assignable to.
                return new ResultData("Done", new Dictionary<string, object>() {
                    { "ResultList", ret.ToArray(GetCommonElementType(ret)) }
                });
            }
        }

        /// <summary>
        /// Walks up the base-type chain of the first non-null item until that type accepts every
        /// later item. Example: a string and a null give string. An int and a long give
        /// System.ValueType, because a long is not an int but is a ValueType. No items, or only
        /// nulls, give object. Interfaces are never chosen.
        /// </summary>
        internal static Type GetCommonElementType(ArrayList items)
        {
            Type common = null;
            foreach (object item in items)
            {
                if (item == null)
                    continue;
                if (common == null)
                {
                    common = item.GetType();
                    continue;
                }
                while (!common.IsInstanceOfType(item))
                    common = common.BaseType;
            }
            return common ?? typeof(object);
        }

        /// <summary>
        /// A single input: a FileData named "File Input", which Run reads.
        /// </summary>
        public DataDescription[] InputData
        {
            get
            {
                return new DataDescription[] {
                    new DataDescription(typeof(FileData), "File Input")
                };
            }
        }

        /// <summary>
        /// Called when the step is placed in a flow. The child flow's id joins the parent flow id
        /// and this step id with a dot, the format that GetFlowStep in TransformToCSVFlowBehavior
        /// splits. The flow is created and then fetched back to confirm it exists. It is then given
        /// TransformToCSVFlowBehavior and saved in serialized form as its stored data.
        /// </summary>
        public void AddedToFlow()
        {
            var flowName = this.Flow.Name + "_" + this.FlowStep.Name;

            // Must be set before the create call below, which reads the associatedFlowId field.
            AssociatedFlowId = this.Flow.Id + "." + this.FlowStep.Id;

            ConfigurationStorageService.Instance.CreateFlowWithId(UserContextHolder.GetCurrent(), associatedFlowId, this.FlowStep.Flow.FolderId, flowName);

            ElementRegistration flowReg = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), associatedFlowId, errorIfNotFound: false);

            // Throws if the registration cannot be read back after creation.
            if (flowReg == null)
                throw new LoggedException(string.Format("flow '{0}' was not created", associatedFlowId));

            Flow newFlow = flowReg.CreateObject<Flow>();

            newFlow.SetFlowBehaviorType(typeof(TransformToCSVFlowBehavior));

            byte[] data = ObjectGraphSerializer.Serialize(newFlow);
            ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(), flowReg, data);
        }

        /// <summary>
        /// Deletes the child flow's registration when the step leaves a flow. Nothing happens if
        /// Flow, FlowStep or the registration is missing.
        /// </summary>
        public void RemovedFromFlow()
        {
            if (this.Flow != null)
            {
                if (this.FlowStep != null)
                {                
                    var reg = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), this.AssociatedFlowId, errorIfNotFound: false);
                    
                    if (reg != null)
                        ConfigurationStorageService.Instance.Delete(UserContextHolder.GetCurrent(), reg.ComponentRegistrationId);                  
                }              
            }
        }

        #region IObjectEditorSource Members

        /// <summary>
        /// Offers one primary "Open Flow" editor for the child flow. Its registration id stays
        /// empty when the child flow cannot be found, and a missing flow or step gives empty id
        /// strings.
        /// </summary>
        public EditorInformation[] GetEditors()
        {
            var flowStepAware = this as IFlowAwareStep;
            Flow flow = flowStepAware == null ? this.Flow : flowStepAware.Flow;
            FlowStep flowStep = flowStepAware == null ? this.FlowStep : flowStepAware.FlowStep;

            string associatedFlowRegistrationId = String.Empty;
            ElementRegistration associatedFlow = ConfigurationStorageService.GetInternal(
    UserContextHolder.GetCurrent(), associatedFlowId, errorIfNotFound: false);

            if (associatedFlow != null)
                associatedFlowRegistrationId = associatedFlow.ComponentRegistrationId;


            return new EditorInformation[]
            {
                new ElementRegistrationEditorInformation()
                {
                    Name = "Open Flow",
                    RegistrationType = ElementType.Flow.ToString(),
                    EditorType = ObjectEditorType.AsPrimaryAction,
                    EditorClassName = "Silverdark.Designers.Flows.Editors.ShowElementRegistrationDesignerEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                    RegistrationId = associatedFlowRegistrationId,
                    FlowSessionId = (flow == null) ? String.Empty : flow.EditSessionId,
                    FlowId = (flow == null) ? String.Empty : flow.Id,
                    FlowStepId = (flowStep == null) ? String.Empty : flowStep.Id,
                }
            };
        }
        #endregion

        public string GetEntityShortName()
        {
            return GetType().Name;
        }

        public string GetEntityDescription()
        {
            return GetType().Name;
        }

        /// <summary>
        /// Returns a single primary action that edits the child flow by its id, whatever types are
        /// requested.
        /// </summary>
        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new BaseActionType[] {
                new EditFlowAction(AssociatedFlowId) { DisplayType = ActionDisplayType.Primary }
            };
        }

        /// <summary>
        /// Collects fatal issues for three cases: no output type, a child flow that cannot be
        /// loaded, or any child step with unhandled outcomes.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            var issues = new List<ValidationIssue>();

            if (this.OutputType == null)
            {
                issues.Add(new ValidationIssue(this, "Output Type is required", "Output Type is required", BreakLevel.Fatal, "OutputType"));
            }

            ElementRegistration associatedFlow = ConfigurationStorageService.GetInternal(
    UserContextHolder.GetCurrent(), associatedFlowId, errorIfNotFound: false);
            Flow associatedFlowObj = associatedFlow?.CreateObject<Flow>();
            if (associatedFlowObj == null)
            {
                issues.Add(new ValidationIssue(this, "Associated flow was not found", "Associated flow was not found", BreakLevel.Fatal, "AssociatedFlowId"));
            }
            var steps = associatedFlowObj?.Steps;
            bool endStepHasOutcomes = true;
            // Stops at the first step with unhandled outcomes, because one such step is enough for
            // the single issue added below.
            if(steps != null && steps.Any())
            {
                foreach(var s in steps)
                {
                    var unhandledOutcomes = (associatedFlowObj as Flow).GetUnhandledOutcomesFromStep(s);
                    if (unhandledOutcomes != null && unhandledOutcomes.Any())
                    {
                        endStepHasOutcomes = false;
                        break;
                    }
                }
            }
             
            if (!endStepHasOutcomes)
            {
                issues.Add(new ValidationIssue("Associated flow is invalid", "Associated flow contains validation issues", BreakLevel.Fatal));
            }

            return issues.ToArray();
        }
    }
}
