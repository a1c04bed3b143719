/*
 * Imports designer projects into the platform and exports them again as descriptive data, HTML
 * reports or DMN. One import path rebuilds flows, forms and rules from a ConvertedProject and
 * saves each element in a newly created project folder. Each foreign step is mapped through a
 * custom converter, a platform step type or a placeholder step. A second import path streams BPMN
 * XML and builds one flow per start event, saving after each step; it wires sequence flows and
 * data steps when each process element closes. The export path reads stored element registrations
 * into ConvertedProject objects and renders them through an NVelocity template, and the DMN
 * methods import and export rule tables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Folder;
using RenroNix;
using NVelocity;
using NVelocity.App;
using NVelocity.Runtime.Log;
using TorveNor.ComponentData;
using NVelocity.Context;
using TorveNor.Design;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.BPMN;
using static TorveNor.Design.Flow.BPMN.BPMNActivitySteps;
using static TorveNor.Design.Flow.BPMN.BPMNDataSteps;
using static TorveNor.Design.Flow.BPMN.BPMNEndEventSteps;
using static TorveNor.Design.Flow.BPMN.BPMNGatewaySteps;
using static TorveNor.Design.Flow.BPMN.BPMNIntermediateEventSteps;
using static TorveNor.Design.Flow.BPMN.BPMNProcessSteps;
using static TorveNor.Design.Flow.BPMN.BPMNStartEventSteps;
using static TorveNor.Design.Flow.BPMN.BPMNTaskSteps;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ProjectConversion;
using TorveNor.ProjectConversion.DMN;
using TorveNor.ProjectConversion.RuleImport;
using TorveNor.ServiceLayer.Services.ProjectConversion;
using TorveNor.ServiceLayer.Services.Tagging;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;

namespace TorveNor
{
    /// <summary>
    /// The AutoRegisterService attribute names the service and the IProjectConversionService
    /// interface that the Instance property resolves through ServicesHolder.
    /// </summary>
    [RegisterUser]
    [AutoRegisterService("ProjectConversionService", typeof(IProjectConversionService))]
    public class ProjectConversionService : IProjectConversionService
    {
        /// <summary>
        /// Shared by every method in the class. Routine progress notes, such as each converted step
        /// or mapping, are logged at Warn level, and parse failures at Error level.
        /// </summary>
        private static readonly Log log = new Log("Utilities");

        /// <summary>
        /// Resolves the service through ServicesHolder and passes a factory that constructs a plain
        /// ProjectConversionService when one is needed.
        /// </summary>
        public static IProjectConversionService Instance { get => ServicesHolder.GetService<IProjectConversionService>(() => new ProjectConversionService()); }

        /// <summary>
        /// Rebuilds a converted project in two phases. Phase one saves skeleton flows, each holding
        /// only a start and an end step, into a throwaway folder, so that each flow id already has
        /// a stored registration. Phase two creates the real project folder, saves the forms,
        /// converts every flow's steps and connections, re-creates each flow registration in the
        /// project folder and saves any collected rules. The returned ConversionResult is the
        /// freshly constructed one, because no field of it is set here.
        /// </summary>
        public ConversionResult UploadConvertedProject(AbstractUserContext user, ConvertedProject project)
        {
            log.Warn("Starting Project Conversion");

            // A null project is rejected before any folder is created, so this path needs no
            // cleanup.
            if (project == null)
            {
                throw new ArgumentNullException("project");
            }
            // Data types are only reported and never created. The rest of the method reads Flows
            // and Forms directly, and reads rules only through the shared ConversionData.
            if (project.Datatypes != null && project.Datatypes.Length > 0)
            {
                log.Warn("Uploading data types is not currently supported.  Datatypes will be ignored.");
            }

            log.Warn("Loading custom step converters");
            // Converters must be loaded before any call to ConvertStep or ConvertPath, because
            // both ask StepConverterTypeFactory for a converter by the old step's full type name.
            StepConverterTypeFactory.LoadConverters();

            // This folder gets a fresh sequential GUID as its name argument. It holds only the
            // skeleton flows from the first loop and is deleted in the finally block.
            string uniqueFolder = FolderService.Instance.CreateRootFolder(user, SequentialGuid.NewGuid().ToString(), "Temporary Conversion Work", typeof(DesignerProjectFolder).FullName);

            try
            {
                // A single data-access object serves every Fetch, Store, Exists and Delete call in
                // this method.
                DynamicORM baseDataAccess = new DynamicORM();

                ConversionResult result = new ConversionResult();

                // Shared state across the passes. ConvertedFlows collects the flows to save,
                // OldFormIdToNewFormIdMap is filled by the form loop, and ConvertedRules is saved
                // at the end. This method never adds rules itself, so any rules come from
                // converters that receive this object.
                ConversionData allConversionData = new ConversionData();

                foreach (ConvertedFlow flow in project.Flows)
                {
                    // The skeleton has the same name and id as the incoming flow, but only a start
                    // step and an end step with the outcome Done, so it can be stored before the
                    // real steps exist.
                    TorveNor.Design.Flow.Flow newFlow = new TorveNor.Design.Flow.Flow(flow.FlowName);
                    newFlow.Id = flow.FlowId;
                    newFlow.AddStep(new FlowStep(new StartStep()));
                    newFlow.AddStep(new FlowStep(new EndStep() { OutcomeName = "Done" }));

                    // A flow whose id is null or empty skips the skeleton save, but it is still
                    // added to ConvertedFlows below.
                    if (!String.IsNullOrEmpty(newFlow.Id))
                    {
                        //This is a bit of a hack, but we create empty flow and save it first
                        //Then we hydrate the flow with the rest and save it again.
                        //this is a bypass to make sure that the new flow is saved properly on the 
                        //first save
                        string newStringID = ConfigurationStorageService.Instance.CreateFlowWithId(user, newFlow.Id, uniqueFolder, newFlow.Name);

                        // Fetches the registration just created for the id back, so that its data
                        // can be overwritten with the serialized skeleton. The cast expects Fetch
                        // to return an ElementRegistration.
                        ElementRegistration newDatabaseRegistration = (ElementRegistration)baseDataAccess.Fetch(typeof(ElementRegistration), newStringID, false, false);

                        newDatabaseRegistration.SetData(ObjectGraphSerializer.Serialize(newFlow));

                        baseDataAccess.Store(newDatabaseRegistration);
                    }

                    allConversionData.ConvertedFlows.Add(newFlow);
                }

                log.Warn("Creating folder for converted flows.");
                // The real project folder is named after the project. All forms, converted flows
                // and rules are created here, unlike the skeletons kept in the throwaway folder.
                string targetFolder = FolderService.Instance.CreateRootFolder(user, SequentialGuid.NewGuid().ToString(), project.ProjectName,
                   typeof(DesignerProjectFolder).FullName);

                log.Warn("Saving flows.");

                // Forms are created before any flow is converted, so OldFormIdToNewFormIdMap is
                // complete by the time step converters receive allConversionData.
                foreach (ConvertedForm convertedForm in project.Forms)
                {
                    // CreateForm assigns the new id. The stored form data is then replaced
                    // wholesale with the converted FormData.
                    string newId = ConfigurationStorageService.Instance.CreateForm(user, targetFolder, convertedForm.FormName);

                    ElementRegistration newDatabaseRegistration =
                        (ElementRegistration)baseDataAccess.Fetch(typeof(ElementRegistration), newId, false, false);

                    newDatabaseRegistration.SetData(convertedForm.FormData);
                    baseDataAccess.Store(newDatabaseRegistration);

                    // A null or empty Tags array adds no tags, and blank entries inside the array
                    // are skipped.
                    if (convertedForm.Tags != null && convertedForm.Tags.Length > 0)
                    {
                        foreach (string tag in convertedForm.Tags)
                        {
                            if (!String.IsNullOrEmpty(tag))
                            {
                                // Tags are added under the current context from UserContextHolder,
                                // not under the user parameter.
                                TaggingService.Instance.AddTag(UserContextHolder.GetCurrent(),
                                    newDatabaseRegistration.ComponentRegistrationId,
                                    typeof(TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration).FullName,
                                    newDatabaseRegistration.GetEntityShortName(), tag);
                            }
                        }
                    }

                    // Keyed by the old form id. A duplicate old id overwrites the earlier entry,
                    // so the last form with that id wins.
                    allConversionData.OldFormIdToNewFormIdMap[convertedForm.FormId] = newDatabaseRegistration.ComponentRegistrationId;
                }

                // Second pass: each incoming flow is now converted in full, using the form id map
                // built above.
                foreach (ConvertedFlow flowToCreate in project.Flows)
                {
                    // Builds the complete flow with its inputs, steps and connections.
                    TorveNor.Design.Flow.Flow newFlow = CreateDecisionsFlow(allConversionData, flowToCreate);

                    log.Warn("Flow conversion done, adding to list of flows.");

                    //make sure anything with the same flow ID is deleted from the list
                    TorveNor.Design.Flow.Flow existingMatchingFlow =
                        allConversionData.ConvertedFlows.FirstOrDefault(x => x.Id == newFlow.Id);

                    // Only the first skeleton with the same id is removed. Because the comparison
                    // uses ==, a converted flow with a null id also replaces a skeleton whose id
                    // is null.
                    if (existingMatchingFlow != null)
                    {
                        allConversionData.ConvertedFlows.Remove(existingMatchingFlow);
                    }

                    allConversionData.ConvertedFlows.Add(newFlow);
                }

                // Third pass. ConvertedFlows now holds the converted flows plus any skeletons that
                // nothing replaced, and each of them is re-created in the project folder.
                foreach (TorveNor.Design.Flow.Flow integratorFlow in allConversionData.ConvertedFlows)
                {
                    // A flow without an id gets a new sequential GUID. The GUID is written back
                    // onto the flow before serialization, so the stored data and the registration
                    // carry the same id.
                    string flowId = integratorFlow.Id ?? (integratorFlow.Id = SequentialGuid.NewGuid().ToString());

                    // Removes the skeleton registration with this id from the throwaway folder, so
                    // that CreateFlowWithId can use the id again in the project folder.
                    if (baseDataAccess.Exists(typeof(ElementRegistration), flowId, false, false))
                    {
                        baseDataAccess.Delete(typeof(ElementRegistration), flowId);
                    }

                    string newStringID = ConfigurationStorageService.Instance.CreateFlowWithId(user, flowId, targetFolder, integratorFlow.Name);

                    ElementRegistration newDatabaseRegistration = (ElementRegistration)baseDataAccess.Fetch(typeof(ElementRegistration), newStringID, false, false);

                    newDatabaseRegistration.SetData(ObjectGraphSerializer.Serialize(integratorFlow));

                    baseDataAccess.Store(newDatabaseRegistration);

                    // Tags are looked up by the final flow id. A flow whose id was generated just
                    // above matches no ConvertedFlow and therefore receives no tags.
                    ConvertedFlow flow = project.Flows.FirstOrDefault((x) => x.FlowId == flowId);
                    if (flow != null && flow.Tags != null)
                    {
                        // As with form tags, a flow with a null Tags array gets no tags.
                        foreach (string tag in flow.Tags)
                        {
                            if (!String.IsNullOrEmpty(tag))
                            {
                                // Flow tags pass the literal short name Flow, whereas form tags
                                // pass the registration's own GetEntityShortName.
                                TaggingService.Instance.AddTag(UserContextHolder.GetCurrent(), flowId, typeof(TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration).FullName, "Flow", tag);
                            }
                        }
                    }
                }

                //Save Rules
                foreach (Rule rule in allConversionData.ConvertedRules)
                {
                    // Rules are created the same way as flows, with a new id when Rule.Id is null,
                    // but without the existence check and delete that flows get.
                    string ruleId = rule.Id ?? (rule.Id = SequentialGuid.NewGuid().ToString());

                    string newStringID = ConfigurationStorageService.Instance.CreateRuleWithId(user, ruleId, targetFolder, rule.Name);

                    ElementRegistration newDatabaseRegistration = (ElementRegistration)baseDataAccess.Fetch(typeof(ElementRegistration), newStringID, false, false);

                    newDatabaseRegistration.SetData(ObjectGraphSerializer.Serialize(rule));

                    baseDataAccess.Store(newDatabaseRegistration);
                }

                log.Warn("Conversion complete");
                return result;
            }
            finally
            {
                // Runs even when conversion throws, and deletes with a SystemUserContext rather
                // than the caller's user.
                FolderService.Instance.DeleteFolder(new SystemUserContext(), uniqueFolder, false);
            }
        }

        /// <summary>
        /// Produces the real flow for one ConvertedFlow. It has the same name and id as the
        /// skeleton, flow inputs built from InputData, and every step and connection added by
        /// AddStepsFromFlowToNewFlow.
        /// </summary>
        private TorveNor.Design.Flow.Flow CreateDecisionsFlow(ConversionData allConversionData, ConvertedFlow flow)
        {
            log.Warn("Creating flow: {0}", flow.FlowName);

            TorveNor.Design.Flow.Flow newFlow = new TorveNor.Design.Flow.Flow(flow.FlowName);
            newFlow.Id = flow.FlowId;

            newFlow.Input = ProcessInputDataForFlow(flow.InputData);

            AddStepsFromFlowToNewFlow(allConversionData, flow, newFlow);

            return newFlow;
        }

        /// <summary>
        /// Works in two passes over the old flow. The first pass converts each step, copies its X
        /// and Y position, and records it by its connection id and by its old full type name. The
        /// second pass resolves each connection's endpoints through those records, so every step
        /// must exist before any connection is added.
        /// </summary>
        private void AddStepsFromFlowToNewFlow(ConversionData allConversionData, ConvertedFlow flow, TorveNor.Design.Flow.Flow newFlow)
        {
            log.Warn("Starting Step Conversion");

            // A later step with the same UniqueStepIdForConnections overwrites the earlier entry,
            // so connections reach only the last such step.
            Dictionary<string, FlowStep> uniqueIds = new Dictionary<string, FlowStep>();

            // Keyed by the new FlowStep, so that ConvertPath can learn which converter applies to
            // a connection's source step.
            Dictionary<FlowStep, string> oldStepTypeDictionary = new Dictionary<FlowStep, string>();

            foreach (ConvertedStep eachConvertedOldStep in flow.Steps)
            {
                // The FlowStep returned by AddStep is the one that is positioned and indexed
                // below.
                FlowStep createdFlowStep =
                    newFlow.AddStep(ConvertStep(allConversionData, eachConvertedOldStep));

                createdFlowStep.X = eachConvertedOldStep.X;
                createdFlowStep.Y = eachConvertedOldStep.Y;

                uniqueIds[eachConvertedOldStep.UniqueStepIdForConnections] = createdFlowStep;

                oldStepTypeDictionary[createdFlowStep] = eachConvertedOldStep.FullTypeName;
            }

            foreach (ConvertedConnection oldConnection in flow.Connections)
            {
                // Dictionary indexing throws KeyNotFoundException when a connection names a step
                // id that no entry in flow.Steps declared.
                FlowStep targetStep = uniqueIds[oldConnection.TargetStepId];
                FlowStep sourceStep = uniqueIds[oldConnection.SourceStepId];

                // The outcome name on the old connection is translated into an outcome name of the
                // new source step before the connection is made.
                string path = ConvertPath(oldStepTypeDictionary[sourceStep], sourceStep, oldConnection.PathName);

                // Port numbers are copied unchanged from the old connection.
                newFlow.AddStepConnection(sourceStep, path,
                    oldConnection.SourcePortNumberOnStep,
                    targetStep, oldConnection.TargetPortNumberOnStep);
            }

        }

        /// <summary>
        /// Chooses the outcome name for a connection. A custom converter for the old step type
        /// decides the name entirely on its own. Otherwise the old name is matched
        /// case-insensitively against the new step's output mappings, and the first match's own
        /// spelling is returned. For example, the old path done becomes Done when the step has an
        /// output scenario named Done. With no match the original name is kept.
        /// </summary>
        private string ConvertPath(string oldStepType, FlowStep source, string originalPath)
        {
            IStepConverter customConverter = StepConverterTypeFactory.GetConverterFor(oldStepType);

            if (customConverter != null)
            {
                return customConverter.ConvertPath(originalPath);
            }

            foreach (IOutputMapping eachMapping in source.OutputMapping)
            {
                if (eachMapping.OutputScenarioName.Equals(originalPath, StringComparison.OrdinalIgnoreCase))
                {
                    return eachMapping.OutputScenarioName;
                }
            }
            return originalPath;
        }

        /// <summary>
        /// Turns one old step into a FlowStep by one of three routes, checked in order: a
        /// registered custom converter, a platform step type whose full name equals FullTypeName,
        /// or a PlaceholderStep. Whatever the route, the step then takes the old step name and gets
        /// one input mapping for each entry in InputData.
        /// </summary>
        private FlowStep ConvertStep(ConversionData allConversionData, ConvertedStep eachOldStep)
        {
            log.Warn("Converting Step: {0} [{1}]", eachOldStep.StepName, eachOldStep.FullTypeName);

            IStepConverter customConverter =
                StepConverterTypeFactory.GetConverterFor(eachOldStep.FullTypeName);

            FlowStep resultFlowStep = null;
            
            if (customConverter != null)
            {
                log.Warn("Custom converter registered for this step and is doing the work.");
                resultFlowStep = customConverter.ConvertStep(allConversionData, eachOldStep);
            }
            else
            {
                // Reached only when no custom converter exists. A null result means no loaded type
                // matches the full name.
                Type matchingType = TypeUtilities.FindTypeByFullName(eachOldStep.FullTypeName, true);

                if (matchingType == null)
                {
                    log.Warn("Placeholder Step being used because this step has no converter and is not a platform step type.");

                    // Each old outcome becomes a PlaceholderOutcome with the same name, and its
                    // data descriptions are built by GetDataDescriptionsFromOutcomeData. A null
                    // OutcomeData leaves the placeholder with an empty outcome array.
                    PlaceholderStep placeholder = new PlaceholderStep();
                    List<PlaceholderOutcome> outcomes = new List<PlaceholderOutcome>();

                    if (eachOldStep.OutcomeData != null)
                    {
                        foreach (OutcomeDefinition outcome in eachOldStep.OutcomeData)
                        {
                            outcomes.Add(new PlaceholderOutcome(outcome.OutcomeName, GetDataDescriptionsFromOutcomeData(outcome.OutcomeData)));
                        }
                    }
                    placeholder.Outcomes = outcomes.ToArray();

                    resultFlowStep = new FlowStep(placeholder);
                }
                else
                {
                    log.Warn("Converter not found, but FullTypeName is a platform step type, creating step.");
                    // Activator.CreateInstance needs a public parameterless constructor, and the
                    // cast needs the type to implement IStep. If either fails, the exception
                    // leaves the whole upload.
                    IStep resultStep = (IStep)Activator.CreateInstance(matchingType);
                    resultFlowStep = new FlowStep(resultStep);
                }
            }

            // Set after the step is built, so the old step name overrides any name a converter
            // assigned.
            resultFlowStep.Name = eachOldStep.StepName;

            log.Warn("Creating input mapping for step.");
            // A null InputData leaves the step without added mappings.
            if (eachOldStep.InputData != null)
            {
                foreach (StepInput eachDataMapping in eachOldStep.InputData)
                {
                    log.Warn("Add Input Mapping for: {0}", eachDataMapping.Name);
                    IInputMapping newMapping = CreateInputMappingFrom(eachDataMapping);
                    resultFlowStep.AddInputMapping(newMapping);
                }
            }

            return resultFlowStep;
        }

        /// <summary>
        /// Builds one PlaceholderData per definition and keeps its name and list flag. The type is
        /// looked up by full name and wrapped in QuameVex only when it is found; otherwise DataType
        /// stays unset and a warning is logged.
        /// </summary>
        private PlaceholderData[] GetDataDescriptionsFromOutcomeData(DataDefinition[] dataDefinition)
        {
            List<PlaceholderData> resultDataPoints = new List<PlaceholderData>();
            foreach (DataDefinition eachDefinition in dataDefinition)
            {
                PlaceholderData newData = new PlaceholderData();
                newData.DataName = eachDefinition.Name;
                newData.IsArray = eachDefinition.IsList;

                Type definedType = TypeUtilities.FindTypeByFullName(eachDefinition.FullTypeName, true);

                if (definedType != null)
                {
                    newData.DataType = new QuameVex(definedType);
                }
                else
                {
                    log.Warn("Creating an outcome with no datatype");
                }

                resultDataPoints.Add(newData);
            }
            return resultDataPoints.ToArray();
        }

        /// <summary>
        /// Maps a StepInput to an input mapping by its MappingType. SelectValue becomes a
        /// SelectValueInputMapping that reads SelectValuePathName, and Constant becomes a
        /// ConstantInputMapping that holds ConstantValue.
        /// </summary>
        private IInputMapping CreateInputMappingFrom(StepInput dataDef)
        {
            log.Warn("Checking Mapping Type {0}", dataDef.MappingType);
            if (dataDef.MappingType == InputMappingType.SelectValue)
            {
                log.Warn("Creating a select value mapping");
                return new SelectValueInputMapping
                {
                    InputDataName = dataDef.Name,
                    DataPath = dataDef.SelectValuePathName
                };
            }
            else if (dataDef.MappingType == InputMappingType.Constant)
            {
                log.Warn("Creating a constant mapping");
                return new ConstantInputMapping
                {
                    InputDataName = dataDef.Name,
                    Value = dataDef.ConstantValue
                };
            }

            // Any other mapping type yields a ConstantInputMapping with neither InputDataName nor
            // Value set.
            return new ConstantInputMapping();
        }

        /// <summary>
        /// Builds the flow's input descriptions from the old definitions. Each keeps CanBeNull,
        /// IsList and Name, and wraps the type found by full name in QuameVex.
        /// </summary>
        private FlowInputDataDescription[] ProcessInputDataForFlow(DataDefinition[] inputDataToCreate)
        {
            List<FlowInputDataDescription> inputDataToRegister = new List<FlowInputDataDescription>();

            foreach (var dataToRegister in inputDataToCreate)
            {
                // An exception while building one entry drops only that entry, and the loop
                // continues. A warning is logged only when the entry itself was null, so a failure
                // on a non-null entry is dropped without any log message.
                try
                {
                    var data = new FlowInputDataDescription()
                    {
                        CanBeNull = dataToRegister.CanBeNull,
                        IsList = dataToRegister.IsList,
                        Type = new QuameVex(TypeUtilities.FindTypeByFullName(dataToRegister.FullTypeName, true)),
                        Name = dataToRegister.Name
                    };

                    inputDataToRegister.Add(data);
                }
                catch (Exception)
                {
                    if (dataToRegister == null)
                    {
                        log.Warn("Tried to parse null input value");
                    }
                }
            }

            return inputDataToRegister.ToArray();
        }

        /// <summary>
        /// Converts BPMN XML into platform flows in folderId, using one forward pass of an
        /// XmlTextReader. A start event creates and registers a new flow, and the task, gateway,
        /// event and data elements that follow are added to that flow. Sequence flows and data
        /// steps are held in lists and applied when the enclosing process element ends. Failures
        /// after the first well-formedness check are reported through the returned ConversionResult
        /// rather than thrown.
        /// </summary>
        public ConversionResult UploadBpmnProject(AbstractUserContext user, string folderId, string bpmnDiagramXml, bool includeDataSteps)
        {
            // Parses the whole text once only to confirm that it is well-formed XML, and then
            // discards the document. The resolver is cleared, so no external entities or DTDs are
            // fetched.
            try
            {
                var tempXml = XDocument.Load(new XmlTextReader(new StringReader(bpmnDiagramXml)) { XmlResolver = null });
            }
            catch (XmlException e)
            {
                log.Warn(e, "A file was attempted to be imported as a BPMN diagram that wasn't valid XML");
                // Malformed input reaches the caller as a BusinessRuleException with a user-facing
                // message. The details of the XmlException go only to the log.
                throw new BusinessRuleException("The file you're trying to upload is not a valid BPMN xml file.");
            }

            // Each start event replaces ConvertedFlows, so the array lists only the most recently
            // created flow. The convertedSteps list accumulates step names across all processes.
            var result = new ConversionResult();
            var convertedSteps = new List<string>();
            // Set by each process element and used as the name of every flow created until the
            // next process element.
            var flowName = "";

            // The flow being built, its registration, and the step that the next step is
            // positioned from. All three are replaced as the reader moves through the document.
            Flow flow = null;
            ElementRegistration flowRegistration = null;
            FlowStep previousFlowStep = null;
            
            //Data inputs/outputs that are children of a process have to be added after the rest of the steps so we can
            //add their XY coordinates. Hence, these lists
            var dataInputs = new List<FlowStep>();
            var dataOutputs = new List<FlowStep>();

            //These are needed to add the step connections after we've finished adding everything
            var idsToFlowSteps = new List<Tuple<string, FlowStep, BPMNCategoryAttribute>>();
            // Each entry holds the sourceRef and targetRef of one sequenceFlow element, and is
            // resolved against idsToFlowSteps when the process ends.
            var sequenceFlows = new List<Tuple<string, string>>();

            // A second reader over the same text does the real conversion. Helpers that call
            // ReadInnerXml or ReadSubtree move this reader past an element's content, so the
            // children of a task, gateway, event or data element are never seen by this loop.
            using (var reader = new XmlTextReader(new StringReader(bpmnDiagramXml)) { XmlResolver = null })
            {
                try
                {
                    while (reader.Read())
                    {
                        // End tags are otherwise ignored. Only the end of a process element
                        // triggers the deferred work.
                        if (reader.NodeType == XmlNodeType.EndElement)
                        {
                            if (string.Equals(reader.LocalName, "process"))
                            {
                                // Data steps are added before connections, and each call saves the
                                // flow. Afterwards all per-process lists and previousFlowStep are
                                // reset, so the next process starts its layout and wiring from
                                // scratch.
                                AddDataInputsAndOutputs(flow, flowRegistration, dataInputs, dataOutputs);
                                AddStepConnections(flow, flowRegistration, idsToFlowSteps, sequenceFlows);
                                dataInputs.Clear();
                                dataOutputs.Clear();
                                idsToFlowSteps.Clear();
                                sequenceFlows.Clear();
                                previousFlowStep = null;
                            }
                            continue;
                        }

                        // Read for every node. Non-element nodes such as whitespace have no
                        // attributes, so both values are null, and such nodes match no case below.
                        var name = reader.GetAttribute("name");
                        var id = reader.GetAttribute("id");

                        switch (reader.LocalName)
                        {
                            //Be sure to set the process name first because it's used for the name of every flow
                            case "process":
                                // A process without a name attribute yields flows named BPMN
                                // Converted Flow.
                                flowName = reader.GetAttribute("name") ?? "BPMN Converted Flow";
                                continue;
                            case "sequenceFlow":
                                // Only the two endpoints are kept. Names and conditions on
                                // sequence flows are not used.
                                sequenceFlows.Add(new Tuple<string, string>(reader.GetAttribute("sourceRef"), reader.GetAttribute("targetRef")));
                                continue;
                            case "startEvent":
                                // Each start-event variant begins a new flow under a fresh
                                // sequential GUID, with its registration in folderId. Because
                                // previousFlowStep is passed along, the start step sits at (0,0)
                                // only when it is the first step of the process.
                                var newId = SequentialGuid.NewGuid().ToString();
                                flow = CreateBpmnFlow(flowName);
                                flowRegistration = CreateBpmnFlowElementRegistration(flowName, newId, folderId);

                                result.ConvertedFlows = new[] { flowName + " : " + newId };

                                previousFlowStep = AddBpmnFlowStep(flow, BPMNStepType.StartEvent, name, flowRegistration, previousFlowStep);

                                convertedSteps.Add(previousFlowStep.Name);
                                // Start events are tagged with the Start Event category, so they
                                // are never treated as gateways when connections are built.
                                idsToFlowSteps.Add(new Tuple<string, FlowStep, BPMNCategoryAttribute>(id, previousFlowStep, new BPMNCategoryAttribute("Start Event")));
                                continue;
                            // Follows the same sequence as startEvent, but with the conditional
                            // start step type.
                            case "conditionalStartEvent":
                                newId = SequentialGuid.NewGuid().ToString();
                                flow = CreateBpmnFlow(flowName);
                                flowRegistration = CreateBpmnFlowElementRegistration(flowName, newId, folderId);

                                result.ConvertedFlows = new[] { flowName + " : " + newId };

                                previousFlowStep = AddBpmnFlowStep(flow, BPMNStepType.ConditionalStartEvent, name, flowRegistration, previousFlowStep);

                                convertedSteps.Add(previousFlowStep.Name);
                                idsToFlowSteps.Add(new Tuple<string, FlowStep, BPMNCategoryAttribute>(id, previousFlowStep, new BPMNCategoryAttribute("Start Event")));
                                continue;
                            case "escalationStartEvent":
                                newId = SequentialGuid.NewGuid().ToString();
                                flow = CreateBpmnFlow(flowName);
                                flowRegistration = CreateBpmnFlowElementRegistration(flowName, newId, folderId);

                                result.ConvertedFlows = new[] { flowName + " : " + newId };

                                previousFlowStep = AddBpmnFlowStep(flow, BPMNStepType.EscalationStartEvent, name, flowRegistration, previousFlowStep);

                                convertedSteps.Add(previousFlowStep.Name);
                                idsToFlowSteps.Add(new Tuple<string, FlowStep, BPMNCategoryAttribute>(id, previousFlowStep, new BPMNCategoryAttribute("Start Event")));
                                continue;
                            // Element names are matched case-sensitively, so only the exact
                            // spelling MessageStartEvent reaches this branch.
                            case "MessageStartEvent":
                                newId = SequentialGuid.NewGuid().ToString();
                                flow = CreateBpmnFlow(flowName);
                                flowRegistration = CreateBpmnFlowElementRegistration(flowName, newId, folderId);

                                result.ConvertedFlows = new[] { flowName + " : " + newId };

                                previousFlowStep = AddBpmnFlowStep(flow, BPMNStepType.MessageStartEvent, name, flowRegistration, previousFlowStep);

                                convertedSteps.Add(previousFlowStep.Name);
                                idsToFlowSteps.Add(new Tuple<string, FlowStep, BPMNCategoryAttribute>(id, previousFlowStep, new BPMNCategoryAttribute("Start Event")));
                                continue;
                            case "parallelMultipleStartEvent":
                                newId = SequentialGuid.NewGuid().ToString();
                                flow = CreateBpmnFlow(flowName);
                                flowRegistration = CreateBpmnFlowElementRegistration(flowName, newId, folderId);

                                result.ConvertedFlows = new[] { flowName + " : " + newId };

                                previousFlowStep = AddBpmnFlowStep(flow, BPMNStepType.ParallelMultipleStartEvent, name, flowRegistration, previousFlowStep);

                                convertedSteps.Add(previousFlowStep.Name);
                                idsToFlowSteps.Add(new Tuple<string, FlowStep, BPMNCategoryAttribute>(id, previousFlowStep, new BPMNCategoryAttribute("Start Event")));
                                continue;
                            case "intermediateThrowEvent":
                                // Intermediate throw and catch events both go through
                                // AddIntermediateEventStep, differing only in the isThrow flag.
                                previousFlowStep = AddIntermediateEventStep(reader, previousFlowStep, flow, name, flowRegistration, convertedSteps, idsToFlowSteps, id, "Intermediate Event", true);
                                continue;
                            case "intermediateCatchEvent":
                                previousFlowStep = AddIntermediateEventStep(reader, previousFlowStep, flow, name, flowRegistration, convertedSteps, idsToFlowSteps, id, "Intermediate Event", false);
                                continue;
                            case "boundaryEvent":
                                // Boundary events become steps only for escalation or error
                                // definitions. For any other definition, previousFlowStep comes
                                // back unchanged.
                                previousFlowStep = AddBoundaryEventStep(reader, previousFlowStep, flow, name, flowRegistration, convertedSteps, idsToFlowSteps, id, "Intermediate Event");
                                continue;
                            case "businessRuleTask":
                                // Every task, activity, gateway and end-event kind shares
                                // AddOtherBpmnStep, and only the step type and the category label
                                // differ. AddStepConnections later checks for the category Gateway
                                // when it chooses path names.
                                previousFlowStep = AddOtherBpmnStep(reader, BPMNStepType.BusinessRuleTask, previousFlowStep, flow, name, flowRegistration, convertedSteps, idsToFlowSteps, id, "Task", includeDataSteps, dataInputs, dataOutputs);
                                continue;
                            case "manualTask":
                                previousFlowStep = AddOtherBpmnStep(reader, BPMNStepType.ManualTask, previousFlowStep, flow, name, flowRegistration, convertedSteps, idsToFlowSteps, id, "Task", includeDataSteps, dataInputs, dataOutputs);
                                continue;
                            case "receiveTask":
                                previousFlowStep = AddOtherBpmnStep(reader, BPMNStepType.ReceiveTask, previousFlowStep, flow, name, flowRegistration, convertedSteps, idsToFlowSteps, id, "Task", includeDataSteps, dataInputs, dataOutputs);
                                continue;
                            case "scriptTask":
                                previousFlowStep = AddOtherBpmnStep(reader, BPMNStepType.ScriptTask, previousFlowStep, flow, name, flowRegistration, convertedSteps, idsToFlowSteps, id, "Task", includeDataSteps, dataInputs, dataOutputs);
                                continue;
                            case "sendTask":
                                previousFlowStep = AddOtherBpmnStep(reader, BPMNStepType.SendTask, previousFlowStep, flow, name, flowRegistration, convertedSteps, idsToFlowSteps, id, "Task", includeDataSteps, dataInputs, dataOutputs);
                                continue;
                            case "serviceTask":
                                previousFlowStep = AddOtherBpmnStep(reader, BPMNStepType.ServiceTask, previousFlowStep, flow, name, flowRegistration, convertedSteps, idsToFlowSteps, id, "Task", includeDataSteps, dataInputs, dataOutputs);
                                continue;
                            case "task":
                                previousFlowStep = AddOtherBpmnStep(reader, BPMNStepType.Task, previousFlowStep, flow, name, flowRegistration, convertedSteps, idsToFlowSteps, id, "Task", includeDataSteps, dataInputs, dataOutputs);
                                continue;
                            case "userTask":
                                previousFlowStep = AddOtherBpmnStep(reader, BPMNStepType.UserTask, previousFlowStep, flow, name, flowRegistration, convertedSteps, idsToFlowSteps, id, "Task", includeDataSteps, dataInputs, dataOutputs);
                                continue;
                            case "subProcess":
                                previousFlowStep = AddOtherBpmnStep(reader, BPMNStepType.SubProcess, previousFlowStep, flow, name, flowRegistration, convertedSteps, idsToFlowSteps, id, "Process", includeDataSteps, dataInputs, dataOutputs);
                                continue;
                            case "callActivity":
                                previousFlowStep = AddOtherBpmnStep(reader, BPMNStepType.CallActivity, previousFlowStep, flow, name, flowRegistration, convertedSteps, idsToFlowSteps, id, "Activity", includeDataSteps, dataInputs, dataOutputs);
                                continue;
                            case "gateway":
                                previousFlowStep = AddOtherBpmnStep(reader, BPMNStepType.Gateway, previousFlowStep, flow, name, flowRegistration, convertedSteps, idsToFlowSteps, id, "Gateway", includeDataSteps, dataInputs, dataOutputs);
                                continue;
                            case "complexGateway":
                                previousFlowStep = AddOtherBpmnStep(reader, BPMNStepType.ComplexGateway, previousFlowStep, flow, name, flowRegistration, convertedSteps, idsToFlowSteps, id, "Gateway", includeDataSteps, dataInputs, dataOutputs);
                                continue;
                            case "eventBasedGateway":
                                previousFlowStep = AddOtherBpmnStep(reader, BPMNStepType.EventBasedGateway, previousFlowStep, flow, name, flowRegistration, convertedSteps, idsToFlowSteps, id, "Gateway", includeDataSteps, dataInputs, dataOutputs);
                                continue;
                            case "inclusiveGateway":
                                previousFlowStep = AddOtherBpmnStep(reader, BPMNStepType.InclusiveGateway, previousFlowStep, flow, name, flowRegistration, convertedSteps, idsToFlowSteps, id, "Gateway", includeDataSteps, dataInputs, dataOutputs);
                                continue;
                            case "parallelGateway":
                                previousFlowStep = AddOtherBpmnStep(reader, BPMNStepType.ParallelGateway, previousFlowStep, flow, name, flowRegistration, convertedSteps, idsToFlowSteps, id, "Gateway", includeDataSteps, dataInputs, dataOutputs);
                                continue;
                            case "exclusiveGateway":
                                previousFlowStep = AddOtherBpmnStep(reader, BPMNStepType.ExclusiveGateway, previousFlowStep, flow, name, flowRegistration, convertedSteps, idsToFlowSteps, id, "Gateway", includeDataSteps, dataInputs, dataOutputs);
                                continue;
                            case "data":
                                // Top-level data elements are skipped unless includeDataSteps is
                                // set. Those kept are not placed or connected here; they are added
                                // to the flow when the process ends.
                                if (!includeDataSteps) continue;
                                AddDataStep(reader, new BPMNData(), dataInputs, dataOutputs, convertedSteps, true);
                                continue;
                            case "dataInput":
                                if (!includeDataSteps) continue;
                                AddDataStep(reader, new BPMNDataInput(), dataInputs, dataOutputs, convertedSteps, true);
                                continue;
                            case "dataObject":
                                if (!includeDataSteps) continue;
                                AddDataStep(reader, new BPMNDataObject(), dataInputs, dataOutputs, convertedSteps, true);
                                continue;
                            case "dataOutput":
                                if (!includeDataSteps) continue;
                                // dataOutput is the only data kind queued as an output; every
                                // other data kind goes to dataInputs.
                                AddDataStep(reader, new BPMNDataOutput(), dataInputs, dataOutputs, convertedSteps, false);
                                continue;
                            case "dataStore":
                                // Unlike the other data kinds, dataStore is queued even when
                                // includeDataSteps is false.
                                AddDataStep(reader, new BPMNDataStore(), dataInputs, dataOutputs, convertedSteps, true);
                                continue;
                            case "endEvent":
                                // End events pass their inner XML as well, but AddBpmnFlowStep
                                // attaches no description to end-event steps.
                                previousFlowStep = AddOtherBpmnStep(reader, BPMNStepType.EndEvent, previousFlowStep, flow, name, flowRegistration, convertedSteps, idsToFlowSteps, id, "End Event", includeDataSteps, dataInputs, dataOutputs);
                                continue;
                            case "cancelEndEvent":
                                previousFlowStep = AddOtherBpmnStep(reader, BPMNStepType.CancelEndEvent, previousFlowStep, flow, name, flowRegistration, convertedSteps, idsToFlowSteps, id, "End Event", includeDataSteps, dataInputs, dataOutputs);
                                continue;
                            case "compensationEndEvent":
                                previousFlowStep = AddOtherBpmnStep(reader, BPMNStepType.CompensationEndEvent, previousFlowStep, flow, name, flowRegistration, convertedSteps, idsToFlowSteps, id, "End Event", includeDataSteps, dataInputs, dataOutputs);
                                continue;
                            case "errorEndEvent":
                                previousFlowStep = AddOtherBpmnStep(reader, BPMNStepType.ErrorEndEvent, previousFlowStep, flow, name, flowRegistration, convertedSteps, idsToFlowSteps, id, "End Event", includeDataSteps, dataInputs, dataOutputs);
                                continue;
                            case "escalationEndEvent":
                                previousFlowStep = AddOtherBpmnStep(reader, BPMNStepType.EscalationEndEvent, previousFlowStep, flow, name, flowRegistration, convertedSteps, idsToFlowSteps, id, "End Event", includeDataSteps, dataInputs, dataOutputs);
                                continue;
                            case "linkEndEvent":
                                previousFlowStep = AddOtherBpmnStep(reader, BPMNStepType.LinkEndEvent, previousFlowStep, flow, name, flowRegistration, convertedSteps, idsToFlowSteps, id, "End Event", includeDataSteps, dataInputs, dataOutputs);
                                continue;
                            case "messageEndEvent":
                                previousFlowStep = AddOtherBpmnStep(reader, BPMNStepType.MessageEndEvent, previousFlowStep, flow, name, flowRegistration, convertedSteps, idsToFlowSteps, id, "End Event", includeDataSteps, dataInputs, dataOutputs);
                                continue;
                            case "multipleEndEvent":
                                previousFlowStep = AddOtherBpmnStep(reader, BPMNStepType.MultipleEndEvent, previousFlowStep, flow, name, flowRegistration, convertedSteps, idsToFlowSteps, id, "End Event", includeDataSteps, dataInputs, dataOutputs);
                                continue;
                            case "signalEndEvent":
                                previousFlowStep = AddOtherBpmnStep(reader, BPMNStepType.SignalEndEvent, previousFlowStep, flow, name, flowRegistration, convertedSteps, idsToFlowSteps, id, "End Event", includeDataSteps, dataInputs, dataOutputs);
                                continue;
                            case "terminateEndEvent":
                                previousFlowStep = AddOtherBpmnStep(reader, BPMNStepType.TerminateEndEvent, previousFlowStep, flow, name, flowRegistration, convertedSteps, idsToFlowSteps, id, "End Event", includeDataSteps, dataInputs, dataOutputs);
                                continue;
                        }

                    }
                }
                catch (Exception e)
                {
                    // Any exception during the streaming pass stops conversion. Steps already
                    // saved stay saved, ConvertedSteps is not filled, and the message is added to
                    // Errors with ErrorsOccured set.
                    log.Error(e, "There was a problem deserializing the BPMN xml.");
                    result.ErrorsOccured = true;
                    result.Errors.Add(e.Message);
                    return result;
                }
            }

            // Reached only when the whole document was read without an exception.
            result.ConvertedSteps = convertedSteps.ToArray();

            return result;
        }

        /// <summary>
        /// Every BPMN flow uses BPMNFlowBehavior and does not show the inputs prompt.
        /// </summary>
        private Flow CreateBpmnFlow(string flowName)
        {
            var flow = new Flow(flowName);
            flow.SetFlowBehaviorType(typeof(BPMNFlowBehavior));
            flow.ShowInputsPrompt = false;

            return flow;
        }

        /// <summary>
        /// Builds the registration in memory only. It first reaches storage through the
        /// SaveWithConfigurationData call in AddBpmnFlowStep, when the start step is added.
        /// </summary>
        private ElementRegistration CreateBpmnFlowElementRegistration(string flowName, string flowId, string folderId)
        {
            var newFlowRegistration = new ElementRegistration();
            newFlowRegistration.EntityFolderID = folderId;
            newFlowRegistration.Hidden = false;
            newFlowRegistration.Name = flowName;
            newFlowRegistration.ComponentRegistrationId = flowId;
            newFlowRegistration.ElementAttribute = new[] { ElementType.Flow };

            return newFlowRegistration;
        }

        /// <summary>
        /// Handles elements whose children are not inspected for an event definition. The element's
        /// inner XML is read first and stored as the step's description. When includeDataSteps is
        /// set, that same XML is then scanned with its own reader for nested data elements, which
        /// are queued like top-level ones. The new step is returned so that the caller positions
        /// the next step from it.
        /// </summary>
        private FlowStep AddOtherBpmnStep(XmlTextReader xmlTextReader, BPMNStepType stepType, FlowStep previousFlowStep, Flow flow, string nameAttribute, ElementRegistration flowRegistration, List<string> convertedSteps, List<Tuple<string, FlowStep, BPMNCategoryAttribute>> idsToFlowSteps, string idAttribute, string category, bool includeDataSteps, List<FlowStep> dataInputs, List<FlowStep> dataOutputs)
        {
            // Must run before anything else reads from the reader, because ReadInnerXml consumes
            // the element's content and leaves the reader beyond its end tag.
            var detailedDescription = xmlTextReader.ReadInnerXml();
            
            previousFlowStep = AddBpmnFlowStep(flow, stepType, nameAttribute, flowRegistration, previousFlowStep, detailedDescription);

            convertedSteps.Add(previousFlowStep.Name);
            idsToFlowSteps.Add(new Tuple<string, FlowStep, BPMNCategoryAttribute>(idAttribute, previousFlowStep, new BPMNCategoryAttribute(category)));

            if (includeDataSteps)
            {
                // Errors while scanning the fragment are logged and swallowed. Data steps queued
                // before the error are kept, and the task step already added is unaffected.
                using (var innerReader = new XmlTextReader(new StringReader(detailedDescription)) { XmlResolver = null })
                {
                    try
                    {
                        while (innerReader.Read())
                        {
                            if (innerReader.NodeType == XmlNodeType.EndElement) continue;
                            switch (innerReader.LocalName)
                            {
                                //Data inputs/outputs that are children of a process have to be added after the rest of the steps so we can
                                //add their XY coordinates. Hence, these lists
                                case "data":
                                    // Nested data steps go into the same lists as top-level ones,
                                    // and here they are queued whatever kind of data element they
                                    // are.
                                    AddDataStep(innerReader, new BPMNData(), dataInputs, dataOutputs, convertedSteps, true);
                                    continue;
                                case "dataInput":
                                    AddDataStep(innerReader, new BPMNDataInput(), dataInputs, dataOutputs, convertedSteps, true);
                                    continue;
                                case "dataObject":
                                    AddDataStep(innerReader, new BPMNDataObject(), dataInputs, dataOutputs, convertedSteps, true);
                                    continue;
                                case "dataOutput":
                                    AddDataStep(innerReader, new BPMNDataOutput(), dataInputs, dataOutputs, convertedSteps, false);
                                    continue;
                                case "dataStore":
                                    AddDataStep(innerReader, new BPMNDataStore(), dataInputs, dataOutputs, convertedSteps, true);
                                    continue;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        log.Error(e, "There was an issue processing the inner xml for data inputs and outputs.");
                    }
                }
            }

            return previousFlowStep;
        }

        /// <summary>
        /// Searches the boundary event's subtree for its definition: escalationEventDefinition maps
        /// to EscalationCatchEvent and errorEventDefinition maps to ErrorEvent, and the last one
        /// found wins. With neither, no step is added, so the event's id is absent from
        /// idsToFlowSteps and any sequence flow from it is skipped.
        /// </summary>
        private FlowStep AddBoundaryEventStep(XmlTextReader xmlTextReader, FlowStep previousFlowStep, Flow flow, string nameAttribute, ElementRegistration flowRegistration, List<string> convertedSteps, List<Tuple<string, FlowStep, BPMNCategoryAttribute>> idsToFlowSteps, string idAttribute, string category)
        {
            BPMNStepType? newStepType = null;
            
            using (var innerReader = xmlTextReader.ReadSubtree())
            {
                try
                {
                    while (innerReader.Read())
                    {
                        switch (innerReader.LocalName)
                        {
                            case "escalationEventDefinition":
                                newStepType = BPMNStepType.EscalationCatchEvent;
                                break;
                            case "errorEventDefinition":
                                newStepType = BPMNStepType.ErrorEvent;
                                break;
                        }
                    }
                }
                catch (Exception e)
                {
                    log.Error(e, "There was an issue processing the inner xml for the boundary event.");
                }
            }

            if (newStepType.HasValue)
            {
                // The description is an empty string, which FormatXml cannot parse and so returns
                // unchanged.
                previousFlowStep = AddBpmnFlowStep(flow, newStepType, nameAttribute, flowRegistration, previousFlowStep, "");

                convertedSteps.Add(previousFlowStep.Name);
                idsToFlowSteps.Add(new Tuple<string, FlowStep, BPMNCategoryAttribute>(idAttribute, previousFlowStep, new BPMNCategoryAttribute(category)));
            }

            return previousFlowStep;
        }

        /// <summary>
        /// ReadSubtree's first Read lands on the event element itself, so the type is always set.
        /// The event definition inside is not distinguished: a throw event always becomes
        /// EscalationThrowEvent and a catch event always becomes EscalationCatchEvent.
        /// </summary>
        private FlowStep AddIntermediateEventStep(XmlTextReader xmlTextReader, FlowStep previousFlowStep, Flow flow, string nameAttribute, ElementRegistration flowRegistration, List<string> convertedSteps, List<Tuple<string, FlowStep, BPMNCategoryAttribute>> idsToFlowSteps, string idAttribute, string category, bool isThrow)
        {
            BPMNStepType? newStepType = null;

            using (var innerReader = xmlTextReader.ReadSubtree())
            {
                try
                {
                    while (innerReader.Read())
                    {
                        // Assigned on each node, but the value depends only on isThrow, so it
                        // stays the same after the first node.
                        newStepType = isThrow
                            ? BPMNStepType.EscalationThrowEvent
                            : BPMNStepType.EscalationCatchEvent;
                    }
                }
                catch (Exception e)
                {
                    log.Error(e, "There was an issue processing the inner xml for the intermediate event.");
                }
            }

            if (newStepType.HasValue)
            {
                previousFlowStep = AddBpmnFlowStep(flow, newStepType, nameAttribute, flowRegistration, previousFlowStep, "");

                convertedSteps.Add(previousFlowStep.Name);
                idsToFlowSteps.Add(new Tuple<string, FlowStep, BPMNCategoryAttribute>(idAttribute, previousFlowStep, new BPMNCategoryAttribute(category)));
            }

            return previousFlowStep;
        }

        /// <summary>
        /// Builds a data step from the current element without adding it to the flow;
        /// AddDataInputsAndOutputs places it later. The element's inner XML becomes the step's
        /// description, and the step name is recorded in convertedSteps straight away.
        /// </summary>
        private void AddDataStep(XmlTextReader xmlTextReader, BPMNBaseStep dataStep, List<FlowStep> dataInputs, List<FlowStep> dataOutputs, List<string> convertedSteps, bool input)
        { 
            // Read before ReadInnerXml, because that call moves the reader off the element and its
            // attributes.
            var itemSubjectRef = xmlTextReader.GetAttribute("itemSubjectRef");
            dataStep.DetailedDescription = xmlTextReader.ReadInnerXml();

            // Without itemSubjectRef the step is named DataInput, and this applies to output data
            // steps too.
            var newFlowStep = new FlowStep(dataStep)
            {
                Name = itemSubjectRef ?? BPMNStepType.DataInput.ToString()
            };

            if (input)
            {
                dataInputs.Add(newFlowStep);
            }
            else
            {
                dataOutputs.Add(newFlowStep);
            }

            convertedSteps.Add(newFlowStep.Name);
        }

        /// <summary>
        /// Creates the step for one BPMN type, adds it to the flow, and saves the whole flow to
        /// flowRegistration. The position is derived from the previous step: with a previous step
        /// at (150,100) the new step goes to (300,200), and with no previous step it goes to (0,0).
        /// Start and end events ignore the description, and a type absent from the switch yields
        /// null.
        /// </summary>
        private FlowStep AddBpmnFlowStep(Flow flow, BPMNStepType? bpmnStepType, string stepName, ElementRegistration flowRegistration, FlowStep previousFlowStep, string detailedDescription = null)
        {
            FlowStep newStep = null;

            if (detailedDescription != null)
            {
                // A null description, the default, stays null. Any other description is
                // pretty-printed when it parses as a single XML document.
                detailedDescription = FormatXml(detailedDescription);
            }
            var x = 0;
            var y = 0;
            if (previousFlowStep != null)
            {
                x = previousFlowStep.X + 150;
                y = previousFlowStep.Y + 100;
            }

            // Each case falls back to the enum name when the element had no name attribute; for
            // example, a nameless userTask is named UserTask.
            switch (bpmnStepType)
            {
                case BPMNStepType.StartEvent:
                    newStep = new FlowStep(new BPMNStartEvent())
                    {
                        Name = stepName ?? BPMNStepType.StartEvent.ToString(),
                        X = x,
                        Y = y
                    };
                    break;
                case BPMNStepType.ConditionalStartEvent:
                    newStep = new FlowStep(new BPMNConditionalStartEvent())
                    {
                        Name = stepName ?? BPMNStepType.ConditionalStartEvent.ToString(),
                        X = x,
                        Y = y
                    };
                    break;
                case BPMNStepType.EscalationStartEvent:
                    newStep = new FlowStep(new BPMNEscalationStartEvent())
                    {
                        Name = stepName ?? BPMNStepType.EscalationStartEvent.ToString(),
                        X = x,
                        Y = y
                    };
                    break;
                case BPMNStepType.MessageStartEvent:
                    newStep = new FlowStep(new BPMNMessageStartEvent())
                    {
                        Name = stepName ?? BPMNStepType.MessageStartEvent.ToString(),
                        X = x,
                        Y = y
                    };
                    break;
                case BPMNStepType.ParallelMultipleStartEvent:
                    newStep = new FlowStep(new BPMNParallelMultipleStartEvent())
                    {
                        Name = stepName ?? BPMNStepType.ParallelMultipleStartEvent.ToString(),
                        X = x,
                        Y = y
                    };
                    break;
                
                // From here through the gateways, the formatted inner XML is stored on the step as
                // DetailedDescription.
                case BPMNStepType.BusinessRuleTask:
                    var businessRuleTask = new BPMNBusinessRuleTask();
                    businessRuleTask.DetailedDescription = detailedDescription;
                    newStep = new FlowStep(businessRuleTask)
                    {
                        Name = stepName ?? BPMNStepType.BusinessRuleTask.ToString(),
                        X = x,
                        Y = y
                    };
                    break;
                case BPMNStepType.ManualTask:
                    var manualTask = new BPMNManualTask();
                    manualTask.DetailedDescription = detailedDescription;
                    newStep = new FlowStep(manualTask)
                    {
                        Name = stepName ?? BPMNStepType.ManualTask.ToString(),
                        X = x,
                        Y = y
                    };
                    break;
                case BPMNStepType.ReceiveTask:
                    var receiveTask = new BPMNReceiveTask();
                    receiveTask.DetailedDescription = detailedDescription;
                    newStep = new FlowStep(receiveTask)
                    {
                        Name = stepName ?? BPMNStepType.ReceiveTask.ToString(),
                        X = x,
                        Y = y
                    };
                    break;
                case BPMNStepType.ScriptTask:
                    var scriptTask = new BPMNScriptTask();
                    scriptTask.DetailedDescription = detailedDescription;
                    newStep = new FlowStep(scriptTask)
                    {
                        Name = stepName ?? BPMNStepType.ScriptTask.ToString(),
                        X = x,
                        Y = y
                    };
                    break;
                case BPMNStepType.SendTask:
                    var sendTask = new BPMNSendTask();
                    sendTask.DetailedDescription = detailedDescription;
                    newStep = new FlowStep(sendTask)
                    {
                        Name = stepName ?? BPMNStepType.SendTask.ToString(),
                        X = x,
                        Y = y
                    };
                    break;
                case BPMNStepType.ServiceTask:
                    var serviceTask = new BPMNServiceTask();
                    serviceTask.DetailedDescription = detailedDescription;
                    newStep = new FlowStep(serviceTask)
                    {
                        Name = stepName ?? BPMNStepType.ServiceTask.ToString(),
                        X = x,
                        Y = y
                    };
                    break;
                case BPMNStepType.Task:
                    var task = new BPMNTask();
                    task.DetailedDescription = detailedDescription;
                    newStep = new FlowStep(task)
                    {
                        Name = stepName ?? BPMNStepType.Task.ToString(),
                        X = x,
                        Y = y
                    };
                    break;
                case BPMNStepType.UserTask:
                    var userTask = new BPMNUserTask();
                    userTask.DetailedDescription = detailedDescription;
                    newStep = new FlowStep(userTask)
                    {
                        Name = stepName ?? BPMNStepType.UserTask.ToString(),
                        X = x,
                        Y = y
                    };
                    break;
                
                case BPMNStepType.EscalationCatchEvent:
                    var escalationCatchEvent = new BPMNEscalationCatchIntermediateEvent();
                    escalationCatchEvent.DetailedDescription = detailedDescription;
                    newStep = new FlowStep(escalationCatchEvent)
                    {
                        Name = stepName ?? BPMNStepType.EscalationCatchEvent.ToString(),
                        X = x,
                        Y = y
                    };
                    break;
                case BPMNStepType.EscalationThrowEvent:
                    var escalationThrowEvent = new BPMNEscalationThrowIntermediateEvent();
                    escalationThrowEvent.DetailedDescription = detailedDescription;
                    newStep = new FlowStep(escalationThrowEvent)
                    {
                        Name = stepName ?? BPMNStepType.EscalationThrowEvent.ToString(),
                        X = x,
                        Y = y
                    };
                    break;
                case BPMNStepType.ErrorEvent:
                    var errorCatchEvent = new BPMNErrorCatchIntermediateEvent();
                    errorCatchEvent.DetailedDescription = detailedDescription;
                    newStep = new FlowStep(errorCatchEvent)
                    {
                        Name = stepName ?? BPMNStepType.ErrorEvent.ToString(),
                        X = x,
                        Y = y
                    };
                    break;
                
                case BPMNStepType.SubProcess:
                    var subProcess = new BPMNSubProcess();
                    subProcess.DetailedDescription = detailedDescription;
                    newStep = new FlowStep(subProcess)
                    {
                        Name = stepName ?? BPMNStepType.SubProcess.ToString(),
                        X = x,
                        Y = y
                    };
                    break;
                case BPMNStepType.CallActivity:
                    var callActivity = new BPMNCallActivity();
                    callActivity.DetailedDescription = detailedDescription;
                    newStep = new FlowStep(callActivity)
                    {
                        Name = stepName ?? BPMNStepType.CallActivity.ToString(),
                        X = x,
                        Y = y
                    };
                    break;
                
                case BPMNStepType.Gateway:
                    var gateway = new BPMNGateway();
                    gateway.DetailedDescription = detailedDescription;
                    newStep = new FlowStep(gateway)
                    {
                        Name = stepName ?? BPMNStepType.Gateway.ToString(),
                        X = x,
                        Y = y
                    };
                    break;
                case BPMNStepType.ComplexGateway:
                    var complexGateway = new BPMNComplexGateway();
                    complexGateway.DetailedDescription = detailedDescription;
                    newStep = new FlowStep(complexGateway)
                    {
                        Name = stepName ?? BPMNStepType.ComplexGateway.ToString(),
                        X = x,
                        Y = y
                    };
                    break;
                case BPMNStepType.EventBasedGateway:
                    var eventBasedGateway = new BPMNEventBasedGateway();
                    eventBasedGateway.DetailedDescription = detailedDescription;
                    newStep = new FlowStep(eventBasedGateway)
                    {
                        Name = stepName ?? BPMNStepType.EventBasedGateway.ToString(),
                        X = x,
                        Y = y
                    };
                    break;
                case BPMNStepType.InclusiveGateway:
                    var inclusiveGateway = new BPMNInclusiveGateway();
                    inclusiveGateway.DetailedDescription = detailedDescription;
                    newStep = new FlowStep(inclusiveGateway)
                    {
                        Name = stepName ?? BPMNStepType.InclusiveGateway.ToString(),
                        X = x,
                        Y = y
                    };
                    break;
                case BPMNStepType.ParallelGateway:
                    var parallelGateway = new BPMNParallelGateway();
                    parallelGateway.DetailedDescription = detailedDescription;
                    newStep = new FlowStep(parallelGateway)
                    {
                        Name = stepName ?? BPMNStepType.ParallelGateway.ToString(),
                        X = x,
                        Y = y
                    };
                    break;
                case BPMNStepType.ExclusiveGateway:
                    var exclusiveGateway = new BPMNExclusiveGateway();
                    exclusiveGateway.DetailedDescription = detailedDescription;
                    newStep = new FlowStep(exclusiveGateway)
                    {
                        Name = stepName ?? BPMNStepType.ExclusiveGateway.ToString(),
                        X = x,
                        Y = y
                    };
                    break;
                
                case BPMNStepType.EndEvent:
                    newStep = new FlowStep(new BPMNEndEvent())
                    {
                        Name = stepName ?? BPMNStepType.EndEvent.ToString(),
                        X = x,
                        Y = y
                    };
                    break;
                case BPMNStepType.CancelEndEvent:
                    newStep = new FlowStep(new BPMNCancelEndEvent())
                    {
                        Name = stepName ?? BPMNStepType.CancelEndEvent.ToString(),
                        X = x,
                        Y = y
                    };
                    break;
                case BPMNStepType.CompensationEndEvent:
                    newStep = new FlowStep(new BPMNCompensationEndEvent())
                    {
                        Name = stepName ?? BPMNStepType.CompensationEndEvent.ToString(),
                        X = x,
                        Y = y
                    };
                    break;
                case BPMNStepType.ErrorEndEvent:
                    newStep = new FlowStep(new BPMNErrorEndEvent())
                    {
                        Name = stepName ?? BPMNStepType.ErrorEndEvent.ToString(),
                        X = x,
                        Y = y
                    };
                    break;
                case BPMNStepType.EscalationEndEvent:
                    newStep = new FlowStep(new BPMNEscalationEndEvent())
                    {
                        Name = stepName ?? BPMNStepType.EscalationEndEvent.ToString(),
                        X = x,
                        Y = y
                    };
                    break;
                case BPMNStepType.LinkEndEvent:
                    newStep = new FlowStep(new BPMNLinkEndEvent())
                    {
                        Name = stepName ?? BPMNStepType.LinkEndEvent.ToString(),
                        X = x,
                        Y = y
                    };
                    break;
                case BPMNStepType.MessageEndEvent:
                    newStep = new FlowStep(new BPMNMessageEndEvent())
                    {
                        Name = stepName ?? BPMNStepType.MessageEndEvent.ToString(),
                        X = x,
                        Y = y
                    };
                    break;
                case BPMNStepType.MultipleEndEvent:
                    newStep = new FlowStep(new BPMNMultipleEndEvent())
                    {
                        Name = stepName ?? BPMNStepType.MultipleEndEvent.ToString(),
                        X = x,
                        Y = y
                    };
                    break;
                case BPMNStepType.SignalEndEvent:
                    newStep = new FlowStep(new BPMNSignalEndEvent())
                    {
                        Name = stepName ?? BPMNStepType.SignalEndEvent.ToString(),
                        X = x,
                        Y = y
                    };
                    break;
                case BPMNStepType.TerminateEndEvent:
                    newStep = new FlowStep(new BPMNTerminateEndEvent())
                    {
                        Name = stepName ?? BPMNStepType.TerminateEndEvent.ToString(),
                        X = x,
                        Y = y
                    };
                    break;
            }

            // The step is added only when a flow exists and the type was recognized.
            if (flow != null && newStep != null)
            {
                flow.AddStep(newStep);
            }
            // The whole flow is written and saved after every step, so storage holds the steps
            // parsed so far.
            ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(),
                flowRegistration, WritableHelper.Write(flow));

            return newStep;
        }

        /// <summary>
        /// Places the queued data steps in two rows and adds them to the flow. Inputs go along Y=0
        /// starting at X=150, and outputs go along Y=700 starting at X=0, with 150 between
        /// neighbours. For example, three inputs land at X 150, 300 and 450, and two outputs at X 0
        /// and 150. The flow is then saved once.
        /// </summary>
        private void AddDataInputsAndOutputs(Flow flow, ElementRegistration flowRegistration, List<FlowStep> dataInputs, List<FlowStep> dataOutputs)
        {
            var x = 150;
            // The lists are not cleared here; the caller clears them once the process has ended.
            foreach (var dataInput in dataInputs)
            {
                dataInput.X = x;
                dataInput.Y = 0;
                flow.AddStep(dataInput);
                x += 150;
            }

            x = 0;
            foreach (var dataOutput in dataOutputs)
            {
                dataOutput.X = x;
                dataOutput.Y = 700;
                flow.AddStep(dataOutput);
                x += 150;
            }

            ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(),
                flowRegistration, WritableHelper.Write(flow));
        }

        /// <summary>
        /// Turns each recorded sequence flow into a step connection. Both refs must match ids in
        /// idsToFlowSteps, so flows that touch data elements or unmatched boundary events are
        /// skipped. Where an id appears more than once, the last matching entry wins.
        /// </summary>
        private void AddStepConnections(Flow flow, ElementRegistration flowRegistration, List<Tuple<string, FlowStep, BPMNCategoryAttribute>> idsToFlowSteps, List<Tuple<string, string>> sequenceFlows)
        {
            // Holds the ids of gateways that already have an outgoing connection.
            var gatewaysUsed = new List<string>();

            foreach (var sequenceFlow in sequenceFlows)
            {
                FlowStep sourceStep = null;
                FlowStep targetStep = null;
                string gatewayId = null;

                foreach (var tuple in idsToFlowSteps)
                {
                    if (sequenceFlow.Item1 == tuple.Item1)
                    {
                        sourceStep = tuple.Item2;
                        // Only the source is checked for the Gateway category. A gateway that is
                        // the target is connected like any other step.
                        if (tuple.Item3.Category == "Gateway")
                        {
                            gatewayId = tuple.Item1;
                        }
                    }
                    if (sequenceFlow.Item2 == tuple.Item1)
                    {
                        targetStep = tuple.Item2;
                    }
                }

                if (sourceStep != null && targetStep != null)
                {
                    // A gateway's first outgoing flow uses outcome path 1 from port 0, and every
                    // later one uses path 2 from port 2; for example, three flows out of one
                    // gateway give path 1, path 2, path 2. Sources that are not gateways use done
                    // from port 1, and every target is entered at port 3.
                    if (gatewayId != null && !gatewaysUsed.Contains(gatewayId))
                    {
                        flow.AddStepConnection(sourceStep, "path 1", 0, targetStep, 3);
                        gatewaysUsed.Add(gatewayId);
                    }
                    else if (gatewayId != null && gatewaysUsed.Contains(gatewayId))
                    {
                        flow.AddStepConnection(sourceStep, "path 2", 2, targetStep, 3);
                        gatewaysUsed.Add(gatewayId);
                    }
                    else
                    {
                        flow.AddStepConnection(sourceStep, "done", 1, targetStep, 3);
                    }
                }
            }

            // The flow is saved once, after all connections are added.
            ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(),
                flowRegistration, WritableHelper.Write(flow));
        }

        /// <summary>
        /// Pretty-prints XML through XDocument. Input that is not a single well-formed document,
        /// such as an empty string, plain text or several sibling elements, is returned unchanged.
        /// </summary>
        private string FormatXml(string xml)
        {
            try
            {
               return XDocument.Parse(xml).ToString();
            }
            catch (Exception)
            {
                return xml;
            }
        }

        /// <summary>
        /// Collects the entities that FolderService returns for the folder into a ConvertedProject
        /// and renders it as an HTML report. Entries are sorted by ShortTypeName. Truth Table
        /// entries are read with the same method as statement rules, six data-structure short names
        /// count as data types, and EnumDataType entries count as enums. Entities of any other type
        /// are left out.
        /// </summary>
        public FileData GenerateReportForProject(AbstractUserContext user, string folderId)
        {
            // The project's name and description come from the folder entity's own name and
            // description fields.
            ConvertedProject projectToSpitOut = new ConvertedProject();
            ////Get the name + description of the folder
            TorveNor.ServiceLayer.Services.Folder.Folder folderDetails = FolderService.Instance.GetByID(user, folderId);
            projectToSpitOut.ProjectName = folderDetails.EntityName;
            projectToSpitOut.Description = folderDetails.EntityDescription;

            EntityHeaderData[] allProjectChildren = FolderService.Instance.GetAllEntities(user, folderId);

            // Each matching header's Id is loaded as a flow. A flow whose data fails to
            // deserialize throws out of this query and ends the whole report.
            projectToSpitOut.Flows =
                allProjectChildren.Where((x) => x.ShortTypeName == "Flow")
                    .Select((rule) => GetConversionDataForFlow(user, rule.Id))
                    .ToArray();

            projectToSpitOut.StatementRules =
                allProjectChildren.Where((x) => x.ShortTypeName == "Rule")
                    .Select((rule) => GetConversionDataForRule(user, rule.Id))
                    .ToArray();

            projectToSpitOut.MatrixRules =
                allProjectChildren.Where((x) => x.ShortTypeName == "Matrix Rule")
                    .Select((rule) => GetConversionDataForMatrixRule(user, rule.Id))
                    .ToArray();

            projectToSpitOut.TruthTableRules =
                allProjectChildren.Where((x) => x.ShortTypeName == "Truth Table")
                    .Select((rule) => GetConversionDataForRule(user, rule.Id))
                    .ToArray();

            projectToSpitOut.Forms =
                allProjectChildren.Where((x) => x.ShortTypeName == "Form")
                    .Select((form) => GetConversionDataForForm(user, form.Id))
                    .ToArray();

            // Each data type also keeps the short type name it was selected by.
            projectToSpitOut.Datatypes =
                allProjectChildren.Where(
                    (x) => x.ShortTypeName == "SimpleFlowStructure" ||
                           x.ShortTypeName == "DefinedDataStructure" ||
                           x.ShortTypeName == "CaseDataStructure" ||
                           x.ShortTypeName == "FolderEntityDataStructure"||
                           x.ShortTypeName == "FlowExecutionExtensionDataStructure" ||
                           x.ShortTypeName == "SimpleDataStructure")
                    .Select((datatype) => GetConversionDataForType(user, datatype.Id, datatype.ShortTypeName))
                    .ToArray();

            projectToSpitOut.Enums =
                allProjectChildren.Where((x) => x.ShortTypeName == "EnumDataType")
                    .Select((datatype) => GetConversionDataForEnum(user, datatype.Id))
                    .ToArray();

            return GenerateReportForElements(projectToSpitOut);
        }

        /// <summary>
        /// Produces the same report as GenerateReportForProject, but takes its elements from the
        /// module's resources. Flows and rules match on either TypeName or EntityLogicalTypeName,
        /// matrix rules and truth tables on TypeName only, and forms on EntityLogicalTypeName only.
        /// Data types and enums match by prefix of EntityLogicalTypeName.
        /// </summary>
        public FileData GenerateReportForModule(AbstractUserContext user, string moduleName)
        {
            ConvertedProject projectToSpitOut = new ConvertedProject();
            projectToSpitOut.ProjectName = moduleName;
            projectToSpitOut.Description = "All designer elements for this module.";

            // Each selected resource is loaded through its EntityId.
            ModuleResource[] allProjectChildren = ModuleResource.GetAllModuleResources(moduleName);

            projectToSpitOut.Flows =
                allProjectChildren.Where((x) => x.TypeName == "Flow" || x.EntityLogicalTypeName == "Flow")
                    .Select((flow) => GetConversionDataForFlow(user, flow.EntityId))
                    .ToArray();

            projectToSpitOut.StatementRules =
                allProjectChildren.Where((x) => x.TypeName == "Rule" || x.EntityLogicalTypeName == "Rule")
                    .Select((rule) => GetConversionDataForRule(user, rule.EntityId))
                    .ToArray();

            projectToSpitOut.MatrixRules =
                allProjectChildren.Where((x) => x.TypeName == "Matrix Rule")
                    .Select((rule) => GetConversionDataForMatrixRule(user, rule.EntityId))
                    .ToArray();

            projectToSpitOut.TruthTableRules =
                allProjectChildren.Where((x) => x.TypeName == "Truth Table")
                    .Select((rule) => GetConversionDataForRule(user, rule.EntityId))
                    .ToArray();

            projectToSpitOut.Forms =
                allProjectChildren.Where((x) => x.EntityLogicalTypeName == "Form")
                    .Select((form) => GetConversionDataForForm(user, form.EntityId))
                    .ToArray();

            // Prefix matching accepts any logical name that begins with one of these six names,
            // and the full logical name is passed on as the short type name.
            projectToSpitOut.Datatypes =
                allProjectChildren.Where(
                    (x) => x.EntityLogicalTypeName.StartsWith("SimpleFlowStructure") ||
                           x.EntityLogicalTypeName.StartsWith("DefinedDataStructure") ||
                           x.EntityLogicalTypeName.StartsWith("CaseDataStructure") ||
                           x.EntityLogicalTypeName.StartsWith("FolderEntityDataStructure")||
                           x.EntityLogicalTypeName.StartsWith("FlowExecutionExtensionDataStructure") ||
                           x.EntityLogicalTypeName.StartsWith("SimpleDataStructure"))
                    .Select((datatype) => GetConversionDataForType(user, datatype.EntityId, datatype.EntityLogicalTypeName))
                    .ToArray();

            projectToSpitOut.Enums =
                allProjectChildren.Where((x) => x.EntityLogicalTypeName.StartsWith("EnumDataType"))
                    .Select((datatype) => GetConversionDataForEnum(user, datatype.EntityId))
                    .ToArray();

            return GenerateReportForElements(projectToSpitOut);
        }

        /// <summary>
        /// Renders the project through the NVelocity template from DesignerSettings into an
        /// in-memory file named ProjectReport.html. The template can read four context values:
        /// Project, PortalBaseURL, ProjectFolderName and ProjectDescription.
        /// </summary>
        private FileData GenerateReportForElements(ConvertedProject projectToSpitOut)
        {
            FileData toReturn = new FileData();
            toReturn.FileName = "ProjectReport.html";

            using (MemoryStream resultValue = new MemoryStream())
            {
                using (StreamWriter wr = new StreamWriter(resultValue))
                {
                    VelocityContext objParam = new VelocityContext();
                    VelocityEngine engine = new VelocityEngine();
                    ////this stops velocity from showing errors and writing log files
                    engine.SetProperty("runtime.log.logsystem.class", typeof(NullLogSystem).FullName);
                    // The resource loader path points at the temp directory, but the template
                    // itself is passed to Evaluate as a string reader.
                    engine.SetProperty("file.resource.loader.path", System.IO.Path.GetTempPath());
                    engine.Init();
                    objParam.Put("Project", projectToSpitOut);

                    objParam.Put("PortalBaseURL", Settings.GetSettings().PortalBaseUrl);

                    String template = DesignerSettings.Instance.GetProjectDocumentationTemplate();

                    objParam.Put("ProjectFolderName", projectToSpitOut.ProjectName);
                    objParam.Put("ProjectDescription", projectToSpitOut.Description);

                    // Evaluate writes into the StreamWriter. Disposing the writer at the end of
                    // its using block flushes the text into the memory stream.
                    engine.Evaluate(objParam, wr, "Report Template", new StringReader(template));
                }

                resultValue.Flush();
                // MemoryStream.ToArray still works after the writer's disposal has closed the
                // stream, so the rendered bytes are copied out here.
                toReturn.Contents = resultValue.ToArray();
            }

            return toReturn;
        }

        /// <summary>
        /// Renders a report for one statement rule, then discards the rendered file and returns the
        /// string Done.
        /// </summary>
        public string GenerateReportForRule(AbstractUserContext user, string ruleId)
        {
            ConvertedProject projectToSpitOut = new ConvertedProject();
            projectToSpitOut.StatementRules = new[] { GetConversionDataForRule(user, ruleId) };

            GenerateReportForElements(projectToSpitOut);

            return "Done";
        }

        /// <summary>
        /// Works like GenerateReportForRule for a single flow: the rendered file is discarded and
        /// done is returned.
        /// </summary>
        public String GenerateReportForFlow(AbstractUserContext user, string flowId)
        {
            ConvertedProject projectToSpitOut = new ConvertedProject();
            projectToSpitOut.Flows = new[] { GetConversionDataForFlow(user, flowId) };

            GenerateReportForElements(projectToSpitOut);

            return "done";
        }

        /// <summary>
        /// Loads the entity by id and casts it to EnumDataType, so an id that belongs to another
        /// entity type makes the cast throw.
        /// </summary>
        private ConvertedEnum GetConversionDataForEnum(AbstractUserContext auc, string enumId)
        {
            ConvertedEnum result = new ConvertedEnum();
            EnumDataType dttoFig = (EnumDataType)AbstractEntity.GetEntityById(enumId);
            result.Values = dttoFig.EnumValues;
            result.TypeId = enumId;
            return result;
        }

        /// <summary>
        /// Describes a defined data structure through DataStructureService. DataTypeName is set to
        /// the id as well, and each property keeps only its name and full type name.
        /// </summary>
        private ConvertedDatatype GetConversionDataForType(AbstractUserContext user, string datatypeId, string shortTypeName)
        {
            ConvertedDatatype result = new ConvertedDatatype();
            DefinedTypeInfo info = DataStructureService.Instance.GetDefinedDataStructureInfo(user, datatypeId);
            result.TypeId = datatypeId;
            result.DataTypeName = datatypeId;
            result.BaseClasses = info.BaseClasses;
            result.DataTypeShortTypeName = shortTypeName;
            result.Properties =
                ConvertDataDescToDataDefinitions(info.Properties);

            return result;
        }

        /// <summary>
        /// Only Name and FullTypeName are copied; the list and nullability flags are not carried
        /// over.
        /// </summary>
        private DataDefinition[] ConvertDataDescToDataDefinitions(DataDescription[] properties)
        {
            var results = new List<DataDefinition>();
            foreach (DataDescription dataDescription in properties)
            {
                results.Add(new DataDefinition
                {
                    FullTypeName = dataDescription.FullTypeName,
                    Name = dataDescription.Name
                });
            }
            return results.ToArray();
        }

        /// <summary>
        /// Builds the report data for a form. Name, description, inputs and outcomes come from the
        /// registration. The form behavior comes from deserializing the registration's data, and if
        /// that throws, a note is appended to the description instead.
        /// </summary>
        private ConvertedForm GetConversionDataForForm(AbstractUserContext user, string formId)
        {
            ConvertedForm result = new ConvertedForm();

            // Preview images are separate documents whose id is the element id followed by
            // .preview. Without one, FormImage stays unset.
            if (DocumentService.Instance.Exists(user, formId + ".preview"))
            {
                Document previewImageDocument =
                         DocumentService.Instance.GetByID(user, formId + ".preview");

                FileData theImageToPlaceOnTheForm =
                    DocumentService.Instance.GetDocumentData(user, previewImageDocument.DocumentID);

                result.FormImage = theImageToPlaceOnTheForm.Contents;
            }

            ElementRegistration registrationFromDb =
                (ElementRegistration)AbstractEntity.GetEntityById(formId);

            result.FormId = formId;
            result.FormName = registrationFromDb.Name;
            result.FormDescription = registrationFromDb.EntityDescription;

            result.InputData = GetDataDefinitionsFromDataDescriptions(registrationFromDb.InputData);
            result.OutputData = GetOutcomeDefinitions(registrationFromDb.OutcomeData);

            try
            {
                // A null result leaves FormBehavior unset, while an exception is caught below.
                FormSurface eachFormAsSurface = ObjectGraphSerializer.Deserialize<FormSurface>(registrationFromDb.GetData(false), DataGraph.ReferenceUpdatePolicy.ForceUpdate);

                if (eachFormAsSurface != null)
                {
                    result.FormBehavior = eachFormAsSurface.BehaviorType;
                }
            }
            catch
            {
                result.FormDescription += "  Form could not be fully loaded.  Possibly missing.";
            }

            return result;
        }

        /// <summary>
        /// Follows the same pattern as the form reader, filling behavior, begin and end dates and
        /// rule type from the deserialized Rule. It is used for both statement rules and truth
        /// tables.
        /// </summary>
        private ConvertedRule GetConversionDataForRule(AbstractUserContext user, string ruleId)
        {
            ConvertedRule result = new ConvertedRule();
            if (DocumentService.Instance.Exists(user, ruleId + ".preview"))
            {
                Document theImageDocument = DocumentService.Instance.GetByID(user, ruleId + ".preview");
                FileData theImageToPlaceOnTheForm =
                   DocumentService.Instance.GetDocumentData(user, theImageDocument.DocumentID);
                result.ImageData = theImageToPlaceOnTheForm.Contents;
            }

            ElementRegistration registrationFromDb =
                (ElementRegistration)AbstractEntity.GetEntityById(ruleId);

            result.RuleId = ruleId;
            result.RuleName = registrationFromDb.Name;
            result.Description = registrationFromDb.EntityDescription;

            result.InputData = GetDataDefinitionsFromDataDescriptions(registrationFromDb.InputData);
            result.OutputData = GetOutcomeDefinitions(registrationFromDb.OutcomeData);

            try
            {
                Design.Flow.Rule eachFormAsRule = ObjectGraphSerializer.Deserialize<Design.Flow.Rule>(registrationFromDb.GetData(false), DataGraph.ReferenceUpdatePolicy.ForceUpdate);

                if (eachFormAsRule != null)
                {
                    result.RuleBehavior = eachFormAsRule.BehaviorType;
                    result.BeginDate = eachFormAsRule.BeginDate;
                    result.EndDate = eachFormAsRule.EndDate;
                    result.RuleType = eachFormAsRule.RuleType;
                }
            }
            catch
            {
                result.Description += "  Rule could not be fully loaded.  Possibly missing.";
            }

            return result;
        }

        /// <summary>
        /// Works like the rule reader but deserializes a MatrixRule, which supplies behavior and
        /// dates but no rule type.
        /// </summary>
        private ConvertedMatrixRule GetConversionDataForMatrixRule(AbstractUserContext user, string ruleId)
        {
            ConvertedMatrixRule result = new ConvertedMatrixRule();
            if (DocumentService.Instance.Exists(user, ruleId + ".preview"))
            {
                Document theImageDocument = DocumentService.Instance.GetByID(user, ruleId + ".preview");
                FileData theImageToPlaceOnTheForm =
                   DocumentService.Instance.GetDocumentData(user, theImageDocument.DocumentID);
                result.ImageData = theImageToPlaceOnTheForm.Contents;
            }

            ElementRegistration registrationFromDb =
                (ElementRegistration)AbstractEntity.GetEntityById(ruleId);

            result.RuleId = ruleId;
            result.RuleName = registrationFromDb.Name;
            result.Description = registrationFromDb.EntityDescription;

            result.InputData = GetDataDefinitionsFromDataDescriptions(registrationFromDb.InputData);
            result.OutputData = GetOutcomeDefinitions(registrationFromDb.OutcomeData);

            try
            {
                Design.Flow.MatrixRule eachFormAsRule = ObjectGraphSerializer.Deserialize<Design.Flow.MatrixRule>(registrationFromDb.GetData(false), DataGraph.ReferenceUpdatePolicy.ForceUpdate);

                if (eachFormAsRule != null)
                {
                    result.RuleBehavior = eachFormAsRule.BehaviorType;
                    result.BeginDate = eachFormAsRule.BeginDate;
                    result.EndDate = eachFormAsRule.EndDate;
                }
            }
            catch
            {
                result.Description += "  Rule could not be fully loaded.  Possibly missing.";
            }

            return result;
        }

        /// <summary>
        /// Builds the report data for a flow, adding its steps and connections when the stored data
        /// deserializes to a flow.
        /// </summary>
        private ConvertedFlow GetConversionDataForFlow(AbstractUserContext user, string flowId)
        {
            ConvertedFlow result = new ConvertedFlow();

            if (DocumentService.Instance.Exists(user, flowId + ".preview"))
            {
                Document theImageDocument = DocumentService.Instance.GetByID(user, flowId + ".preview");
                FileData theImageToPlaceOnTheForm =
                   DocumentService.Instance.GetDocumentData(user, theImageDocument.DocumentID);
                result.ImageData = theImageToPlaceOnTheForm.Contents;
            }

            ElementRegistration registrationFromDb =
               (ElementRegistration)AbstractEntity.GetEntityById(flowId);

            result.FlowId = flowId;
            result.FlowName = registrationFromDb.Name;
            result.Description = registrationFromDb.EntityDescription;

            result.InputData = GetDataDefinitionsFromDataDescriptions(registrationFromDb.InputData);
            result.OutputData = GetOutcomeDefinitions(registrationFromDb.OutcomeData);

            // Unlike the form and rule readers, an exception from deserialization is not caught
            // here and reaches the caller. A null result leaves steps, connections and behavior
            // unset.
            var flow =
                ObjectGraphSerializer.Deserialize<TorveNor.Design.Flow.Flow>(
                    registrationFromDb.GetData(false), DataGraph.ReferenceUpdatePolicy.ForceUpdate);

            if (flow != null)
            {
                result.Steps = GetConvertedStepsForFlow(flow);
                result.FlowBehavior = flow.BehaviorType;
                // The recursion policy is stored as the name of its enum value.
                result.RecursionPolicy = flow.RecursionPolicy.ToString();
                result.Connections = GetConnectionsForSteps(flow);
            }

            return result;
        }

        /// <summary>
        /// Records each connection by source step id, outcome name and target step id. Port numbers
        /// are not copied, so the ConvertedConnection keeps whatever ports it holds by default.
        /// </summary>
        private ConvertedConnection[] GetConnectionsForSteps(TorveNor.Design.Flow.Flow flow)
        {
            List<ConvertedConnection> connections = new List<ConvertedConnection>();

            foreach (StepConnection eachConnection in flow.StepConnections)
            {
                ConvertedConnection connectionToAdd = new ConvertedConnection();

                connectionToAdd.SourceStepId = eachConnection.FromStep.Id;
                connectionToAdd.PathName = eachConnection.FromOutcomeName;
                connectionToAdd.TargetStepId = eachConnection.ToStep.Id;
                
                connections.Add(connectionToAdd);
            }

            return connections.ToArray();
        }

        private ConvertedStep[] GetConvertedStepsForFlow(TorveNor.Design.Flow.Flow flow)
        {
            List<ConvertedStep> resultingSteps = new List<ConvertedStep>();

            foreach (FlowStep eachStep in flow.Steps)
            {
                resultingSteps.Add(ConvertFlowStepToConvertedStep(eachStep));
            }
            return resultingSteps.ToArray();
        }

        /// <summary>
        /// Uses the step's Id as UniqueStepIdForConnections, the same key that
        /// GetConnectionsForSteps writes, so steps and connections line up when
        /// UploadConvertedProject reads them back.
        /// </summary>
        private ConvertedStep ConvertFlowStepToConvertedStep(FlowStep eachStep)
        {
            return new ConvertedStep
            {
                StepName = eachStep.Name,
                FullTypeName = eachStep.FlowStepType,
                InputData = GetStepInputsForStep(eachStep),
                OutcomeData = GetStepOutcomesForStep(eachStep),
                UniqueStepIdForConnections = eachStep.Id,
                X = eachStep.X,
                Y = eachStep.Y
            };
        }

        /// <summary>
        /// A step with null OutcomeScenarios yields an empty array. Otherwise each scenario's exit
        /// point name becomes an outcome name.
        /// </summary>
        private OutcomeDefinition[] GetStepOutcomesForStep(FlowStep eachStep)
        {
            List<OutcomeDefinition> outcomes = new List<OutcomeDefinition>();
            if (eachStep.OutcomeScenarios != null)
            {
                foreach (OutcomeScenarioData eachScenario in eachStep.OutcomeScenarios)
                {
                    OutcomeDefinition newOutcome = new OutcomeDefinition();
                    newOutcome.OutcomeName = eachScenario.ExitPointName;
                    newOutcome.OutcomeData = GetDataDefinitionsFromDataDescriptions(eachScenario.OutputData);

                    outcomes.Add(newOutcome);
                }
            }

            return outcomes.ToArray();
        }

        /// <summary>
        /// Pairs each declared input with the first input mapping of the same name, and SetMapping
        /// receives null when no mapping matches. The type is recorded as Type.Name, whereas
        /// GetDataDefinitionsFromDataDescriptions uses GetTypeName.
        /// </summary>
        private StepInput[] GetStepInputsForStep(FlowStep eachStep)
        {
            List<StepInput> inputData = new List<StepInput>();

            if (eachStep.InputData != null)
            {
                foreach (DataDescription eachData in eachStep.InputData)
                {
                    IInputMapping thisMapping = eachStep.InputMapping.FirstOrDefault((x => x.InputDataName == eachData.Name));

                    StepInput inputPoint = new StepInput();
                    inputPoint.Name = eachData.Name;
                    inputPoint.FullTypeName = eachData.Type.Name;
                    inputPoint.IsList = eachData.IsList;
                    inputPoint.SetMapping(thisMapping);

                    inputData.Add(inputPoint);
                }
            }
            return inputData.ToArray();
        }

        /// <summary>
        /// Null input gives an empty array. Each scenario becomes an OutcomeDefinition whose data
        /// is converted by GetDataDefinitionsFromDataDescriptions.
        /// </summary>
        private OutcomeDefinition[] GetOutcomeDefinitions(OutcomeScenarioData[] outcomeScenarioData)
        {
            List<OutcomeDefinition> resultList = new List<OutcomeDefinition>();
            if (outcomeScenarioData != null)
            {
                foreach (OutcomeScenarioData eachData in outcomeScenarioData)
                {
                    resultList.Add(new OutcomeDefinition
                    {
                        OutcomeName = eachData.ExitPointName,
                        OutcomeData = GetDataDefinitionsFromDataDescriptions(eachData.OutputData)
                    });
                }
            }

            return resultList.ToArray();
        }

        /// <summary>
        /// Being static, this method needs no service instance. A null array gives an empty result,
        /// null entries are skipped, and a description with no Type gets a null FullTypeName.
        /// </summary>
        public static DataDefinition[] GetDataDefinitionsFromDataDescriptions(DataDescription[] dataDescription)
        {
            List<DataDefinition> resultList = new List<DataDefinition>();
            if (dataDescription != null)
            {
                foreach (DataDescription eachData in dataDescription)
                {
                    if (eachData != null)
                    {
                        resultList.Add(new DataDefinition
                        {
                            Name = eachData.Name,
                            FullTypeName = eachData.Type?.GetTypeName(),
                            CanBeNull = eachData.CanBeNull,
                            IsList = eachData.IsList,
                        });
                    }
                }
            }

            return resultList.ToArray();
        }

        /// <summary>
        /// Both create methods delegate to RuleCreator and return the new registration's
        /// ComponentRegistrationId. The user context argument is not passed on.
        /// </summary>
        public string CreateRuleFromDefinition(AbstractUserContext userContext, ConvertedRule ruleData)
        {
            return RuleCreator.CreateElementRegistration(ruleData).ComponentRegistrationId;
        }

        public string CreateRuleTableFromDefinition(AbstractUserContext userContext, ConvertedRuleTable ruleData)
        {
            return RuleCreator.CreateElementRegistration(ruleData).ComponentRegistrationId;
        }

        /// <summary>
        /// Parses the DMN text, converts the model into rule table definitions aimed at folderId,
        /// and creates one registration per table. The new ids are returned in the order of the
        /// converted tables.
        /// </summary>
        public String[] ImportRuleTablesFromDmn(AbstractUserContext userContext, string folderId, string dmnDiagramXml)
        {
            // Parsing and conversion finish before any registration is created, so an exception in
            // either step creates nothing.
            var dmnModel = DmnParser.ParseString(dmnDiagramXml);
            var convertedTables = DmnConversion.ConvertToDefinitions(dmnModel, folderId);
 
            return convertedTables.Select((tbl) => RuleCreator.CreateElementRegistration(tbl).ComponentRegistrationId).ToArray();
        }

        /// <summary>
        /// Loads the rule, refuses any rule that DmnConversion cannot express, and returns the DMN
        /// XML as a string. A missing rule raises ArgumentNullException with the parameter name
        /// rule.
        /// </summary>
        public String ExportDmnRule(AbstractUserContext userContext, string ruleTableId)
        {
            Rule ruleData = RuleEngine.LoadRuleByID(ruleTableId, false, false, false);
            if (ruleData == null)
            {
                throw new ArgumentNullException("rule");
            }

            if(!DmnConversion.CanBeExported(ruleData))
            {
                throw new BusinessRuleException("Rule Table can not be exported as it is not compliant with DMN standard.");
            }
            // Conversion runs only after the compliance check has passed.
            var dmnModel = DmnConversion.ConvertToDmnModel(ruleData);

            return DmnParser.Export(dmnModel);
        }

        /// <summary>
        /// Applies the same checks and conversion as ExportDmnRule, then packages the DMN text as
        /// UTF-8 bytes in a file named after the rule with a .dmn extension. For example, a rule
        /// named Pricing is exported as Pricing.dmn.
        /// </summary>
        public FileData ExportAsDmn(AbstractUserContext context, string ruleTableId)
        {
            Rule ruleData = RuleEngine.LoadRuleByID(ruleTableId, false, false, false);
            if (ruleData == null)
            {
                throw new ArgumentNullException("rule");
            }

            if (!DmnConversion.CanBeExported(ruleData))
            {
                throw new BusinessRuleException("Rule Table can not be exported as it is not compliant with DMN standard.");
            }
            var dmnModel = DmnConversion.ConvertToDmnModel(ruleData);

            var result = DmnParser.Export(dmnModel);

            return new FileData(ruleData.Name + ".dmn", Encoding.UTF8.GetBytes(result));
        }
    }
}
