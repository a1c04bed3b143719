/*
 * Runs a stored flow, rule or report chosen at run time by a "Path" input of the form folder/name,
 * and returns that run's outputs under a single "Done" outcome. Extra input and output definitions
 * are stored in two persisted fields and shown to the designer as EndStepDataDescription arrays.
 * Setting the input definitions can also rewrite the step's input mappings. InputData and
 * OutcomeScenarios are both derived from the two fields, so they change whenever the definitions
 * do.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.CoreSteps
{
    [Writable]
    [AutoRegisterStep("Run Flow By Path", "Designer Entities", "Flows", "Advanced")]
    public sealed class RunFlowByPathStep : BaseFlowAwareStep, ISyncStep, IDataConsumer, IStepWithDefaultShapeSettings
    {
        /// <summary>
        /// Extra inputs on top of "Path"; null means there are none.
        /// </summary>
        [WritableValue]
        private DataDescription[] customData;
        /// <summary>
        /// Outputs declared for the "Done" outcome; null means it carries no data.
        /// </summary>
        [WritableValue]
        private DataDescription[] customOutputData;

        [PropertyClassification(1, "Additional Data For Flow", new[] { "Advanced" })]
        public EndStepDataDescription[] CustomDataDefinitions
        {
            get
            {
                if (customData == null)
                    return new EndStepDataDescription[] { };
                // FlowDataName always reads back empty, because the mapped flow data name is kept
                // only in FlowStep.InputMapping and not in this field.
                return customData.Select(d => new EndStepDataDescription() { Name = d.Name, CanBeNull = d.CanBeNull, IsArray = d.IsList, Type = d.Type, FlowDataName = string.Empty, Step = this }).ToArray();
            }
            set
            {
                if (value == null)
                {
                    customData = null;
                }
                else
                {
                    customData = value.Select(d => d.ToDataDescription()).ToArray();
                    OnPropertyChanged("CustomDataDefinitions");
                    if (FlowStep != null)
                    {
                        // Works on a copy of the current mappings, with a null mapping array
                        // treated as empty.
                        List<IInputMapping> inputMappings = new List<IInputMapping>(FlowStep.InputMapping ?? new IInputMapping[0]);
                        bool changed = false;
                        foreach (EndStepDataDescription data in value)
                        {
                            // Only entries that name flow data get a mapping. For example, Name
                            // "Amount" with FlowDataName "Total" maps flow data "Total" into input
                            // "Amount", replacing any older mapping into "Amount" and dropping
                            // null mappings.
                            if (data != null && !string.IsNullOrEmpty(data.FlowDataName))
                            {
                                TorveNor.Design.Flow.Mapping.InputImpl.SelectValueInputMapping mapping = new TorveNor.Design.Flow.Mapping.InputImpl.SelectValueInputMapping(data.ToDataDescription().CloneData(data.FlowDataName, data.FlowDataName), data.Name);
                                inputMappings.RemoveAll(m => m == null || m.InputDataName == data.Name);
                                inputMappings.Add(mapping);
                                changed = true;
                            }
                        }
                        // The mappings are written back only if at least one entry produced a
                        // mapping.
                        if (changed)
                            FlowStep.InputMapping = inputMappings.ToArray();
                    }
                    // InputData is built from customData, so it has to be re-announced.
                    OnPropertyChanged("InputData");
                }
            }
        }

        [PropertyClassification(2, "Output Data For Flow", new[] { "Advanced" })]
        public EndStepDataDescription[] CustomOutputDataDefinitions
        {
            get
            {
                if (customOutputData == null)
                    return new EndStepDataDescription[] { };
                return customOutputData.Select(d => new EndStepDataDescription() { Name = d.Name, CanBeNull = d.CanBeNull, IsArray = d.IsList, Type = d.Type, FlowDataName = string.Empty, Step = this }).ToArray();
            }
            set
            {
                if (value == null)
                {
                    customOutputData = null;
                }
                else
                {
                    // IsArray becomes IsList, and FlowDataName is dropped because outputs take no
                    // mapping.
                    customOutputData = value.Select(d => new DataDescription() { Name = d.Name, CanBeNull = d.CanBeNull, IsList = d.IsArray, Type = d.Type }).ToArray();
                    OnPropertyChanged("CustomOutputDataDefinitions");
                    // The single outcome carries customOutputData, so its description changes with
                    // it.
                    OnPropertyChanged("OutcomeScenarios");
                }
            }
        }
        public ResultData Run(StepStartData data)
        {
            // A missing or non-string "Path" gives null, which is rejected on the next line.
            var path2 = data.Data["Path"] as string;
            if (string.IsNullOrWhiteSpace(path2) || !path2.Contains("/") ) throw new LoggedException("Path is invalid");
            var userContext = UserContextHolder.GetCurrent();
            // Splits at the last slash: "Sales/Reports/Monthly" gives folder "Sales/Reports" and
            // name "Monthly", while "/Monthly" gives an empty folder path.
            var path =  path2.Substring(0, path2.LastIndexOf("/", StringComparison.Ordinal));
            var name = path2.Substring(path2.LastIndexOf("/", StringComparison.Ordinal)+1);
            Folder folder = FolderService.Instance.GetFolderByPath(userContext, path);
            // Takes the first configuration with that name in the folder whose element types
            // include Flow, Rule or Report.
            var registration = ConfigurationStorageService.Instance.FindConfigurationsInFolderByName(userContext, folder.FolderID, name).FirstOrDefault(s => s.ElementAttribute.Any(p => p==(ElementType.Flow) || p==(ElementType.Rule) || p==(ElementType.Report)));
            if (registration == null)
                throw new LoggedException("Invalid Elementregistration type.");
            // Every input except "Path" is passed to the started flow as a data pair. The key
            // comparison is ordinal and case-sensitive.
            FlowCompletedInstruction result = FlowEngine.StartSyncFlow(registration.ComponentRegistrationId, data.Data.Where(d => !string.Equals(d.Key, "Path")).Select(d => new DataPair(d.Key, d.Value)).ToArray());
            // Outputs are keyed by name, so two results with the same name make ToDictionary
            // throw.
            return new ResultData("Done", result.ResultData.ToDictionary(dp => dp.Name, dp => dp.OutputValue));
        }
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData("Done", customOutputData??new DataDescription[]{})
                };
            }
        }

        public DataDescription[] InputData
        {
            get
            {
                // "Path" always comes first, so the step can be run with no custom inputs.
                List<DataDescription> data = new List<DataDescription>(new []
                {
                    new DataDescription((QuameVex)typeof(string),"Path")
                });
   
                // Custom entries with an empty name or a null type are left out of the declared
                // inputs.
                if (customData != null && customData.Length > 0)
                    data.AddRange((customData??new DataDescription[]{}).Where(d => !string.IsNullOrEmpty(d.Name) && d.Type != null));
                return data.ToArray();
            }
        }
        public FlowStepShapeSettings DefaultShapeSettings => BaseLinkedFlowStep.CreateFlowShape(false);
    }
}
