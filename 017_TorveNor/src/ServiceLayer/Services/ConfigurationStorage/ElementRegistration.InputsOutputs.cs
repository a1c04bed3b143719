/*
 * Maps element types to ORM flag column names and manages an element registration's declared
 * inputs and output scenarios. Callers read and write InputData and OutcomeData as DataDescription
 * views. The setters merge those views by name into the stored DataDeclaration and OutputScenario
 * arrays through UpdateDataDeclarations. Each getter first calls RefreshInputsAndOutputs. Once per
 * instance, until ForceInputsAndOutputsRefresh clears the flag, that call reloads the definition
 * from the backing rule, flow or matrix rule, and it queues a deferred Store when the data changed
 * and the context allows saving. HTML summaries, an ORM delete and a folder-permission edit check
 * complete this part of the class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ImportExport;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities.AOP;
using TorveNor.Design.Form;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    public partial class ElementRegistration : AbstractFolderEntity,
        IWritable,
        ICloneableData,
        IExportable, IPortable, IImportable, IComparable<ElementRegistration>, IDoNotIndexEntity, IExportAssembly, IPlatformEntityImageProvider, IUpdatableDependencies, IOwnedEntity, ICascadeDeleteEntity, IExportValidation, ISearchContentEntity, IORMEntity, IValidationSource, ICloneEntitiesOnCopy, IIntegrationConfigProvider
    {
        /// <summary>
        /// Turns an ElementType into the name of the ORM column that flags that type, so callers
        /// can build queries on that column. Each case passes a camel-case property name through
        /// ORMFieldAttribute.GetFieldNameFromPropertyName. Any type not listed falls through to a
        /// LoggedException.
        /// </summary>
        public static string GetFieldTypeName(ElementType type)
        {
            // The cases are tested one after another with Equals, and the first match returns. The
            // order of the branches therefore only matters if two ElementType values compare
            // equal.
            if (type.Equals(ElementType.AgentFlow))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isAgentFlow");
            }
            else if (type.Equals(ElementType.AgentFlowElement))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isAgentFlowElement");
            }
            else if (type.Equals(ElementType.AgentFlowElementFactory))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isAgentFlowElementFactory");
            }
            else if (type.Equals(ElementType.Async))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isAsync");
            }
            else if (type.Equals(ElementType.Flow))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isFlow");
            }
            else if (type.Equals(ElementType.FlowElement))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isFlowElement");
            }
            else if (type.Equals(ElementType.FlowSnippet))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isFlowSnippet");
            }
            else if (type.Equals(ElementType.FlowElementFactory))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isFlowElementFactory");
            }
            else if (type.Equals(ElementType.Form))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isForm");
            }
            else if (type.Equals(ElementType.FormElement))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isFormElement");
            }
            else if (type.Equals(ElementType.FormElementFactory))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isFormElementFactory");
            }
            else if (type.Equals(ElementType.FormBackground))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isFormBackground");
            }
            else if (type.Equals(ElementType.FormBackgroundElement))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isFormBackgroundElement");
            }
            else if (type.Equals(ElementType.FormBackgroundElementFactory))
            {
                // This case returns a column name written out literally instead of deriving it
                // from a property name like the other branches.
                return "is_form_background_factory";
            }
            else if (type.Equals(ElementType.Page))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isPage");
            }
            else if (type.Equals(ElementType.PageElement))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isPageElement");
            }
            else if (type.Equals(ElementType.PageElementFactory))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isPageElementFactory");
            }
            else if (type.Equals(ElementType.PrintPageTemplateElement))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isPrintPageTemplateElement");
            }
            else if (type.Equals(ElementType.Report))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isReport");
            }
            else if (type.Equals(ElementType.ReportElement))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isReportElement");
            }
            else if (type.Equals(ElementType.ReportElementFactory))
            {
                // The ReportElementFactory type maps to the property name isReportFilterFactory,
                // so the property name does not follow the type name here.
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isReportFilterFactory");
            }
            else if (type.Equals(ElementType.FolderAwareReport))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isFolderAwareReport");
            }
            else if (type.Equals(ElementType.Sync))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isSync");
            }
            else if (type.Equals(ElementType.Template))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isTemplate");
            }
            else if (type.Equals(ElementType.EndForm))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isEndForm");
            }
            else if (type.Equals(ElementType.EndFormElement))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isEndFormElement");
            }
            else if (type.Equals(ElementType.IsInvalid))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isInvalid");
            }
            else if (type.Equals(ElementType.Rule))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isRule");
            }
            else if (type.Equals(ElementType.RuleStep))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isRuleStep");
            }
            else if (type.Equals(ElementType.InputData))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isInputData");
            }
            else if (type.Equals(ElementType.Archive))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isArchive");
            }
            else if (type.Equals(ElementType.RuleTable))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isRuleTable");
            }
            else if (type.Equals(ElementType.TruthTable))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isTruthTable");
            }
            else if (type.Equals(ElementType.Locked))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isLocked");
            }
            else if (type.Equals(ElementType.TextMerge))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isTextMerge");
            }
            else if (type.Equals(ElementType.UserControl))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isUserControl");
            }
            else if (type.Equals(ElementType.UserControlRepeater))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isUserControlRepeater");
            }
            else if (type.Equals(ElementType.JavaScriptActionControl))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isJavaScriptActionControl");
            }
            else if (type.Equals(ElementType.JavaScriptControlResource))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isJavaScriptResource");
            }
            else if (type.Equals(ElementType.JavaScriptDataControl))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isJavascriptDataControl");
            }
            else if (type.Equals(ElementType.JavaScriptPageControl))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isJavaScriptPageControl");
            }
            else if (type.Equals(ElementType.MatrixRule))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isMatrixRule");
            }
            else if (type.Equals(ElementType.MatrixRuleStep))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isMatrixRuleStep");
            }
            else if (type.Equals(ElementType.SimpleFlow))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isSimpleFlow");
            }
            else if (type.Equals(ElementType.RuleChain))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isRuleChain");
            }
            else if (type.Equals(ElementType.SimpleForm))
            {
                // The SimpleForm family maps to composite-control property names, not names built
                // from SimpleForm.
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isCompositeControl");
            }
            else if (type.Equals(ElementType.SimpleFormElement))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isCompositeControlElement");
            }
            else if (type.Equals(ElementType.SimpleFormRepeater))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isCompositeControlRepeater");
            }
            else if (type.Equals(ElementType.DiagramTile))
            {
                return ORMFieldAttribute.GetFieldNameFromPropertyName("isDiagramTile");
            }
            else
            {
                // Reaching this branch means the type has no column mapping. Callers get an
                // exception rather than a null column name.
                throw new LoggedException("ElementType doesn't have " + type);
            }
        }

        /// <summary>
        /// The outputs of the element.  This must be an array of all possible outcomes.
        /// </summary>
        [ExcludeInDescription]
        public OutputScenario[] Outputs
        {
            // This returns the backing array as it is. It does not trigger
            // RefreshInputsAndOutputs; only OutcomeData does that.
            get { return outputs.Items; }
            set
            {
                if (value == null)
                {
                    // A null array is rejected. To clear the outputs, assign an empty array
                    // instead.
                    throw new LoggedException("Outputs cannot be null");
                }
                outputs.Items = value;
            }
        }
        
        /// <summary>
        /// The input data for the element
        /// </summary>
        [ExcludeInDescription]
        public DataDeclaration[] Inputs
        {
            // Like Outputs, this reads the stored declarations directly, without the refresh that
            // InputData performs.
            get { return inputs.Items; }
            set
            {
                if (value == null)
                {
                    // A null array is rejected here; an empty array is the way to express that
                    // there are no inputs.
                    throw new LoggedException("Inputs cannot be null");
                }
                inputs.Items = value;
            }
        }

        /// <summary>
        /// This is the serialized view of the outputs. Each OutputScenario becomes an
        /// OutcomeScenarioData whose DataDescriptions are built from resolvable type names.
        /// </summary>
        [DataMember]
        [ExcludeInDescription]
        public OutcomeScenarioData[] OutcomeData
        {
            get
            {
                // The refresh runs before reading, so the view reflects the current rule or flow
                // definition. During a refresh the hasBeenRefreshed flag is already set, which
                // makes this nested call return at once.
                this.RefreshInputsAndOutputs();

                OutputScenario[] outputsLocal = Outputs;
                if (outputsLocal == null || outputsLocal.Length == 0)
                {
                    // With no scenarios, the getter returns an empty array rather than null.
                    return new OutcomeScenarioData[0];
                }
            
                List<OutcomeScenarioData> datas = new List<OutcomeScenarioData>();

                foreach (OutputScenario scenario in outputsLocal)
                {
                    List<DataDescription> dataDesc = new List<DataDescription>();
                    if (scenario.DataOutputs != null)
                    {
                        foreach (DataDeclaration dataDecl in scenario.DataOutputs)
                        {
                            // The type stays null when DataType is empty or cannot be resolved.
                            // Such an output is then omitted, while its scenario is still listed.
                            DecisionsType t = null;
                            try
                            {
                                if (!string.IsNullOrEmpty(dataDecl.DataType))
                                {
                                    t = DataStructureService.GetDecisionsTypeByFullName(dataDecl.DataType);
                                }
                            }
                            catch (Exception e) // this can occur if the type isn't there, which is really common
                            {
                                log.Warn(e, "could not find data type: " + dataDecl.DataType);
                            }
                            if (t != null)
                            {
                                // CanBeNull is the inverse of IsRequired. The declaration's Index
                                // is carried over as SortIndex.
                                dataDesc.Add(new DataDescription(t, dataDecl.Name, dataDecl.IsList, !dataDecl.IsRequired, false) { EditorAttribute = dataDecl.EditorAttribute, SortIndex = dataDecl.Index });
                            }
                        }
                    }

                   // Every scenario yields an entry, even one whose outputs all failed to resolve;
                   // its data array is then empty.
                   datas.Add(new OutcomeScenarioData(scenario.Name, dataDesc.ToArray()));
                }

                return datas.ToArray();
            }
            // This rebuilds the scenario list from the incoming outcomes, matching scenarios by
            // name. Existing scenarios, and their OutputScenarioId, are reused. Scenarios missing
            // from the value are dropped, and a null value leaves no scenarios.
            set
            {           
                List<OutputScenario> scenarios = new List<OutputScenario>();
                if (value != null)
                {                   
                    // This is a snapshot of the scenarios before the merge, so existing scenario
                    // objects can be found by name and reused.
                    OutputScenario[] originalOutputs = Outputs;
                    // First create/edit the data declarations
                    foreach (OutcomeScenarioData outcome in value)
                    {
                        if (outcome != null)
                        {
                            // This first looks in the list being built, so two outcomes with the
                            // same ExitPointName collapse into one scenario. For example, outcomes
                            // Done(x) and Done(y) give one Done scenario. The second pass rebuilds
                            // its outputs from y only, reusing any declaration named like one in
                            // x.
                            OutputScenario scenario = scenarios.FirstOrDefault(os => os.Name == outcome.ExitPointName);

                            if (scenario == null)
                            {
                                scenario = originalOutputs.FirstOrDefault(os => os.Name == outcome.ExitPointName);
                                if (scenario == null)
                                {
                                    // A name that was not seen before gets a scenario with a fresh
                                    // GUID as its id.
                                    scenario = new OutputScenario() { OutputScenarioId = Guid.NewGuid().ToString() };
                                    scenarios.Add(scenario);
                                }
                                else
                                {
                                    scenarios.Add(scenario);
                                }
                            }

                            scenario.Name = outcome.ExitPointName;
                            // This merges the outcome's data into the scenario's existing
                            // declarations by name, so declaration ids survive an edit.
                            scenario.DataOutputs = UpdateDataDeclarations(scenario.DataOutputs, outcome.OutputData);
                        }
                    }
                    
                }

                OutputScenario[] newScenariosArray = scenarios.ToArray();
                // The backing array is assigned directly, not through the Outputs setter. That is
                // safe here because the array is never null.
                outputs.Items = newScenariosArray;

            }
        }

        /// <summary>
        /// This is the serialized view of the inputs. Each stored declaration whose type resolves
        /// becomes a DataDescription.
        /// </summary>
        [DataMember]
        [ExcludeInDescription]
        public DataDescription[] InputData
        {
            get
            {
                // This nested call returns at once when it happens during RefreshInputsAndOutputs,
                // because the flag is set before that method reads this property.
                this.RefreshInputsAndOutputs();

                DataDeclaration[] inputsLocal = Inputs;
                if (inputsLocal == null || inputsLocal.Length == 0)
                {
                    return new DataDescription[0];
                }

                List<DataDescription> dataDesc = new List<DataDescription>();

                foreach (DataDeclaration decl in inputsLocal)
                {
                    DecisionsType t = null;
                    try
                    {
                        // Unlike the outcome getter, there is no empty-string guard here; the
                        // lookup is always attempted, and any exception is caught below.
                        t = DataStructureService.GetDecisionsTypeByFullName(decl.DataType);
                    }
                    catch (Exception e) // this can occur if the type isn't there, which is really common
                    {
                        log.Warn(e, "could not find data type: " + decl.DataType);
                    }
                    if (t != null)
                    {
                        // An unresolved input is skipped. The returned array can therefore be
                        // shorter than Inputs.
                        dataDesc.Add(new DataDescription(t, decl.Name, decl.IsList, !decl.IsRequired, false) { EditorAttribute = decl.EditorAttribute, SortIndex = decl.Index });
                    }
                }
                return dataDesc.ToArray();
                
            }
            // Besides merging the declarations, the setter records the first description as the
            // anchor data. It does so only while anchorDataName is still empty, so later
            // assignments never move the anchor.
            set
            {
                if (value != null && value.Length != 0 && String.IsNullOrEmpty(this.anchorDataName))
                {
                    this.anchorDataName = value[0].Name;
                    this.anchorDataIsList = value[0].IsList;
                    // The anchor type is stored as a type name string, or null when the first
                    // description has no Type.
                    this.anchorDataType = value[0].Type == null ? null : value[0].Type.GetTypeName();
                }

                // The merge keeps existing declarations by name and drops any that are not in the
                // value. A null value yields an empty array.
                inputs.Items = UpdateDataDeclarations(inputs.Items, value);
            }
        }

        /// <summary>
        /// Clearing the flag makes the next read of InputData or OutcomeData reload from the
        /// backing definition.
        /// </summary>
        internal void ForceInputsAndOutputsRefresh()
        {
            // Set the flag back to false to allow inputs and outputs to be refreshed
            this.hasBeenRefreshed = false;
        }
        
        /// <summary>
        /// Reloads inputs and outcomes from the backing rule, flow or matrix rule, at most once
        /// until the flag is cleared. If they changed and saving is allowed, it queues a Store.
        /// Every early return after the flag is set still counts as refreshed.
        /// </summary>
        internal void RefreshInputsAndOutputs()
        {

            // No refresh happens while AOP hooks are running. The flag stays unset in that case,
            // so a later call can still refresh.
            if (AspectProxyFactory.AOPRunningHooks)
            {
                return;
            }

            if(hasBeenRefreshed)
            {
                return;
            }
            
            // Set to true. Can't put much into the spin up or down of this function, since it has the potential to access ELement Registration, and we don't want to create a circle dependency
            hasBeenRefreshed = true;

            // These snapshots of the current values are compared after the reload to decide
            // whether a save is needed.
            DataDescription[] originalData = this.InputData;
            OutcomeScenarioData[] originalOutcomeData = this.OutcomeData;

            try
            {
                // The branches are checked in the order Rule, Flow, MatrixRule, and only the first
                // matching type is loaded.
                if (ElementAttribute.Contains(ElementType.Rule))
                {
                    Rule rule = RuleEngine.LoadRuleByID(this.ComponentRegistrationId, true, true, false);
                    if (rule != null)
                    {
                        // These assignments go through the InputData and OutcomeData setters. That
                        // merges by name and may set the anchor data.
                        InputData = rule.InputData;
                        OutcomeData = rule.OutcomeScenarios;                       
                    }
                }
                else if (ElementAttribute.Contains(ElementType.Flow))
                {
                    Flow flow = FlowEngine.GetFlow(this.ComponentRegistrationId);
                    if (flow != null)
                    {
                        InputData = flow.InputData;
                        OutcomeData = flow.OutcomeScenarios;
                    }
                }
                else if (ElementAttribute.Contains(ElementType.MatrixRule))
                {
                    MatrixRule matrixRule = MatrixRuleEngine.GetMatrixRuleById(ComponentRegistrationId, true, true, false);
                    if (matrixRule != null)
                    {
                        InputData = matrixRule.GetDeclaredInputData();
                        OutcomeData = matrixRule.OutcomeScenarios;
                    }
                }
            } catch (Exception)
            {
                // Don't want to break the loading if there is a problem loading a rule
            }

            // Do not autosave when not running as the system user
            if (UserContextHolder.GetRootUserContext() != null &&
                UserContextHolder.GetRootUserContext() is not SystemUserContext)
            {
                return;
            }
            
            // This code is here to prevent the runtime from saving during executions. It's not a great way to prevent it, but there isn't a better way to do it,
            // since the execution service may write to the database, this prevents that from happening during an execution
            
            if (FlowEngine.GetCurrentEngine(false) != null)
            {
                return;
            }

            // Saving is also skipped when the proxied service is the flow execution service or the
            // form service.
            if (AspectProxyFactory.AOPTarget != null)
            {
                if (AspectProxyFactory.AOPTarget is IFlowExecutionService)
                {
                    return;
                }
                else if (AspectProxyFactory.AOPTarget is IFormService)
                {
                    return;
                }
            }



            // Only store if there is a change
            if ( !ArrayUtilities.AreArraysEqualWithSorting(InputData, originalData, true, true)
                 || !ArrayUtilities.AreArraysEqualWithSorting(OutcomeData, originalOutcomeData, true, true)
                )
            {

                // The root context is captured now because the queued job runs later on another
                // thread, where it is registered again.
                AbstractUserContext rootUserContext = UserContextHolder.GetRootUserContext();
                // Store is deferred by 20 milliseconds through the thread job queue instead of
                // running inside this getter.
                ThreadJobService.AddToQueue(DateUtilities.Now().AddMilliseconds(20), new DefaultThreadJob(() =>
                {
                    using (UserContextHolder.Register(rootUserContext))
                    {

                        try
                        {
                            
                            Store();
                        } catch (Exception)
                        {
                            // If the first Store throws, it is called once more. An exception from
                            // this second call is not caught in the job.
                            Store();
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// This builds an HTML fragment with one paragraph per input, in the form Name[DataType].
        /// For example, an input Amount of type Int32 gives
        /// &lt;p&gt;&lt;span&gt;Amount[Int32]&lt;/span&gt;&lt;/p&gt;.
        /// </summary>
        [ExcludeInDescription]
        public string InputDataDescription
        {
            get
            {
                if (Inputs == null || Inputs.Length == 0)
                {
                    // With no inputs the result is null, not an empty string.
                    return null;
                }

                System.Text.StringBuilder ret = new System.Text.StringBuilder();
                foreach (DataDeclaration dataDecl in Inputs)
                {
                    ret.AppendFormat("<p><span>{0}</span>", dataDecl.Name + "[" + dataDecl.DataType + "]");
                    ret.Append("</p>");
                }

                return ret.ToString();
            }
        }

        /// <summary>
        /// This builds an HTML fragment that lists each scenario name in bold, followed by its
        /// outputs as Name[DataType]. Empty paragraphs separate the scenarios.
        /// </summary>
        [ExcludeInDescription]
        public string OutputDataDescription
        {
            get
            {
                if (Outputs == null || Outputs.Length == 0)
                {
                    // With no scenarios the result is null.
                    return null;
                }

                System.Text.StringBuilder ret = new System.Text.StringBuilder();
                ret.Append("<p></p>");
                foreach (OutputScenario scenario in Outputs)
                {
                    ret.AppendFormat("<p><span> Scenario: </span> <span style=\"font-weight:bold\">{0}</span> ", scenario.Name);
                    ret.Append("</p>");
                    // A scenario without outputs still gets its heading and the empty separator
                    // paragraph.
                    if (scenario.DataOutputs != null && scenario.DataOutputs.Length > 0)
                    {
                        foreach (DataDeclaration dataDecl in scenario.DataOutputs)
                        {
                            ret.AppendFormat("<p><span>  {0}</span>", dataDecl.Name + "[" + dataDecl.DataType + "]");
                            ret.Append("</p>");
                        }
                    }
                    ret.Append("<p></p>");
                }
                return ret.ToString();
            }
        }

        /// <summary>
        /// Merges new descriptions into existing declarations by name and returns a new array.
        /// Matching declarations are reused and updated in place, so their ids are kept. Unmatched
        /// names get a new GUID id, and declarations not named in the descriptions are dropped. For
        /// example, existing [A(id1), B(id2)] plus new [A, C] gives [A(id1, updated), C(new id)].
        /// </summary>
        internal static DataDeclaration[] UpdateDataDeclarations(DataDeclaration[] declarations, DataDescription[] newDescriptions)
        {
            List<DataDeclaration> declarationsList = new List<DataDeclaration>();
            if (declarations == null)
            {
                // A null input is treated as empty, so every description then produces a new
                // declaration.
                declarations = new DataDeclaration[0];
            }
            if (newDescriptions != null)
            {
                foreach (DataDescription data in newDescriptions)
                {
                    // Descriptions with no type or a blank name are ignored, and no declaration is
                    // made for them.
                    if (data.Type != null && !string.IsNullOrWhiteSpace(data.Name))
                    {
                        // Searching the list being built first means duplicate names in the
                        // descriptions produce one declaration, and the last description's values
                        // win.
                        DataDeclaration decl = declarationsList.FirstOrDefault(dd => dd.Name == data.Name);
                        if (decl == null)
                        {
                            decl = declarations.FirstOrDefault(dd => dd.Name == data.Name);
                            if (decl == null)
                            {
                                decl = new DataDeclaration { DataDeclarationId = Guid.NewGuid().ToString() };
                                declarationsList.Add(decl);
                            }
                            else
                            {
                                declarationsList.Add(decl);
                            }
                        }
                        // The type name is resolved under a new system user context, not the
                        // caller's.
                        decl.DataType = DataStructureService.Instance.GetDecisionsTypeFullName(new SystemUserContext(), data.Type);
                        decl.IsList = data.IsList;
                        // IsRequired is the inverse of CanBeNull. DataDescription and
                        // DataDeclaration express nullability in opposite senses.
                        decl.IsRequired = !data.CanBeNull;
                        decl.Name = data.Name;
                        decl.EditorAttribute = data.EditorAttribute;
                        decl.Index = data.SortIndex;
                    }
                }
            }
            return declarationsList.ToArray();
        }

        #region Delete
        /// <summary>
        /// Deletes the stored registration with the given id through the ORM for this type. The
        /// instance's own fields are not used.
        /// </summary>
        public void Delete(AbstractUserContext userContext, string entityID)
        {
            ORM<ElementRegistration> orm = new ORM<ElementRegistration>();

            orm.Delete(entityID);            
        }
        #endregion

        /// <summary>
        /// Editing is allowed only if the element is unlocked, the context is a studio portal, and
        /// the caller's account holds the CanEdit permission on the element's folder. With no user
        /// context given, the current one is used.
        /// </summary>
        public bool CanEdit(AbstractUserContext userContext = null)
        {
            userContext = userContext ?? UserContextHolder.GetCurrent();
            if (isLocked == true || userContext.StudioPortal != true)//Is locked or viewing from an external portal, we know can't edit 
                return false;
            // If the element has no folder ID, the permission stays None, and the result below is
            // judged on None alone.
            FolderPermission permission = FolderPermission.None;
            if(!String.IsNullOrWhiteSpace(EntityFolderID))
            {
                using(DisposableUserContext du = new DisposableUserContext(new SystemUserContext()))
                {
                    // The effective permission is read under a system user context, but it is
                    // computed for the caller's account.
                    permission = FolderService.GetAccountEffectivePermissionInternal(du, EntityFolderID, userContext.GetAccount().AccountID);
                }
            }
            // The mask test requires every bit of CanEdit to be present in the effective
            // permission. Other permission bits do not affect the result.
            return (FolderPermission.CanEdit == (FolderPermission.CanEdit & permission));
        }
    }
}
