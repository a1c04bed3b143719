/*
 * Hosts a separately designed form inside the current form and maps that inner form's data names
 * to the outer form's data names. Legacy data is restored in a fixed order: Read saves an old
 * "DataName" value, ReadComplete sets up the inner root container, and UpdateOldData later turns
 * the saved name into PropertyMappings. On the first ConsumeData call, each inner component gets a
 * fresh Guid id and its data names are rewritten through GetFlowDataName. ProduceData then gathers
 * the inner components' output and their validation issues, which
 * GetChildrenRuntimeValidationIssues reports grouped per component. ConvertEvents uses the id
 * table built by ConsumeData to turn event names back to the original component ids.
 */
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form.ComponentData.CompositeControls;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ComponentData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using Welnotec.Designers.Flows.Executioner;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Welnotec.Components
{
    [Writable]
    public class UserDefined : UserDefinedControlBase, ISilverFormDataProducer, IDataProducer, ISilverFormDataConsumer, IDataConsumer, IElementLinkProvider, IReadComplete
    {

             /// <summary> Behavior type for the dataName </summary>
        public const string BEHAVIOR_TYPE_NAME = "TorveNor.ComponentData.UserDefinedFormBehavior";

        /// <summary>
        /// Backing field for FormId; it is also the key used by GetForm to load the inner form's
        /// registration.
        /// </summary>
        private string formId;

        /// <summary>
        /// Stays null until a mapping is assigned; UpdateOldData tests this field rather than the
        /// property to decide whether legacy migration is still needed.
        /// </summary>
        private DataPair[] propertyMappings;

        #region Properties
        /// <summary> The id of the form shown by this control </summary>
        [WritableValue]
        [PropertyClassification(1, "Source", new string[] { "Common Properties" })]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Form }, BehaviorTypeName = BEHAVIOR_TYPE_NAME, DefaultName = "User Control")]
        public override string FormId
        {
            // Returns the stored id unchanged; null means no inner form is chosen, and
            // GetElementUsages, ReadComplete and OutcomeScenarios all check for that.
            get { return formId; }
            // ChangeProperty updates the field and raises the change notification under the name
            // "FormId".
            set { this.ChangeProperty(ref formId, value, "FormId"); }
        }

        /// <summary>If the DataName is required</summary>
        public bool IsDataNameRequired { get { return true; } }


        /// <summary> Maps the inputs and outputs of the form to data names. This setting is case sensitive </summary>
        [WritableValue]
        [PropertyHidden]
        public DataPair[] PropertyMappings
        {
            // Callers never see null here: an unset mapping reads as an empty array, so lookups in
            // GetFlowDataName just find nothing.
            get
            {
              return propertyMappings ?? new DataPair[0];
            }
            set
            {
                // Assigning any array, even an empty one, makes the field non-null, which stops
                // UpdateOldData from migrating again.
                this.ChangeProperty(ref propertyMappings, value, "PropertyMappings");
            }
        }
        #endregion

        /// <summary>
        /// Reports that this control depends on the chosen form, so the form can be found as a used
        /// element.
        /// </summary>
        public ElementUsageData[] GetElementUsages()
        {
            if (!string.IsNullOrWhiteSpace(FormId))
                return new ElementUsageData[]
                {
                    new ElementUsageData()
                    {
                        ToEntityId = FormId,
                        Role = ElementUsageRole.DataRepeater
                    }
                };
            // With no form id there is no usage to report, and the result is null rather than an
            // empty array.
            return null;
        }


        [WritableValue]
        [PropertyHidden]
        public RuntimeChildrenProviderChildInfo ChildInfo { get; set; }

        [WritableValue]
        [PropertyHidden]
        public byte[] Parent { get; set; }

        /// <summary>
        /// Runs after deserialization; without a FormId there is no inner surface, so no root is
        /// registered.
        /// </summary>
        public void ReadComplete()
        {
            if (this.FormId != null)
            {
                // The inner form's root container becomes ContentRoot, and ProduceData later
                // starts its component search from its ComponentId.
                ContentRoot = FormSurface.RootContainer as SilverFormComponentBase;
                rootComponents.Add(ContentRoot,null);
            }
        }

        /// <summary>
        /// Turns the legacy single DataName into per-input mappings, and only when no mappings
        /// exist yet and the inner form has inputs. For example, with the old name "Order" and
        /// inputs "Id" and "Total": if the outer form has an input "Order", both inputs map to
        /// "Order"; otherwise they map to "Order Id" and "Order Total".
        /// </summary>
        private void UpdateOldData()
        {
            DataDescription[] inputs = GetForm()?.InputData;
            if (propertyMappings == null && !string.IsNullOrEmpty(oldDatanameValue) && inputs?.Length > 0)
            {
                List<DataPair> newPropertyMappings = new List<DataPair>();
                foreach (var input in inputs)
                {
                    if (hasFormInput(oldDatanameValue))
                    {
                        newPropertyMappings.Add(new DataPair(input.Name, oldDatanameValue));

                    }
                    else
                    {
                        newPropertyMappings.Add(new DataPair(input.Name, $"{oldDatanameValue} {input.Name}"));
                    }
                }
                // Setting the property marks the migration as done, so later calls from
                // ConsumeData or OutcomeScenarios leave the result alone.
                this.PropertyMappings = newPropertyMappings.ToArray();
            }
          
        }

        /// <summary>
        /// Checks whether the first dotted part of a data name is one of the outer form's inputs;
        /// for example, "Order.Line" is checked as "Order".
        /// </summary>
        private bool hasFormInput(string dName)
        {
            //some dName show that this control is contained within a DetailRep
            //This means the FormInput will not be directly available. 
            //Perhaps the best check to make is if current form has this FormInput in its input data.
            //That will be the cleanest way to verify:
            if (Surface is FormSurface) 
            {
                if (dName.Contains("."))
                {
                    dName = dName.Split(new string[] { "." }, StringSplitOptions.None).FirstOrDefault();
                }
                var current = Surface as FormSurface;
                return (current.InputData ?? new FormInputDataDescription[0]).Any(s => s.Name == dName);
            }
            // When the surface is not a form surface the inputs can't be checked, so the old
            // data name is taken as present.
            return true;
        }

        /// <summary>
        /// After the base read, keeps any legacy "DataName" value so UpdateOldData can migrate it
        /// later.
        /// </summary>
        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            if (stream.ContainsValue("DataName"))
            {
                oldDatanameValue = stream.GetValue<string>("DataName");
            }
        }

        /// <summary>
        /// Uses the issue lists that the most recent ProduceData call filled, so the result is
        /// empty until ProduceData has run.
        /// </summary>
        public Dictionary<SilverFormComponentBase, ValidationIssue[]> GetChildrenRuntimeValidationIssues()
        {
            Dictionary<SilverFormComponentBase, ValidationIssue[]> groupedRuntimeValidationIssues = new Dictionary<SilverFormComponentBase, ValidationIssue[]>();
            // Issues are grouped by their source component and only kept when that component and
            // its parent are visible.
            foreach (ValidationIssue validationIssue in formDataValidationIssues.Concat(formRuntimeValidationIssues))
            {
                if (validationIssue.Source is SilverFormComponentBase && ((SilverFormComponentBase)validationIssue.Source).IsComponentVisible && ((IFormComponent)validationIssue.Source).IsParentVisible())
                {
                    SilverFormComponentBase silverFormComponent = validationIssue.Source as SilverFormComponentBase;
                        if (!groupedRuntimeValidationIssues.ContainsKey(silverFormComponent))
                        {
                            groupedRuntimeValidationIssues[silverFormComponent] = new ValidationIssue[0];
                        }
                        // Adds one more issue to the component's array by building a new array, so
                        // the issues keep the order in which they arrived.
                        groupedRuntimeValidationIssues[silverFormComponent] = groupedRuntimeValidationIssues[silverFormComponent].Concat(new ValidationIssue[] { validationIssue }).ToArray();

                }
                   
            }

            // Every inner component gets an entry, with an empty array when it has no visible
            // issues, so callers can look up any component without checking for the key first.
            foreach (SilverFormComponentBase component in GetComponents(null))
            {
                if (component!=null)
                {
                    if (!groupedRuntimeValidationIssues.ContainsKey(component))
                    {
                        groupedRuntimeValidationIssues[component] = new ValidationIssue[0];
                    }
                }
            }

            return groupedRuntimeValidationIssues;

        }




        #region IFormDataConsumer Members

        /// <summary>
        /// Makes sure ids and data names are rewritten only once per instance; a second rewrite
        /// would replace ids that GeneratedIds already records.
        /// </summary>
        private bool preProcessingDone = false;

        /// <summary>
        /// Renames the inner components' data references into outer-form names and then gives each
        /// consumer among them the same wrapped data dictionary.
        /// </summary>
        public void ConsumeData(IDictionary<string, object> data)
        {
            UpdateOldData();
            var sfd = new FormDataDictionary(data);
            
            foreach (SilverFormComponentBase component in GetComponents(null))
            {
                if(component is IProcessInputsForUserControls)
                {
                    var executioner = component as IProcessInputsForUserControls;
                    //Call GetFlowInputs once, since it might be re-calculated for each call.
                    var inputs = executioner.GetFlowInputs()?.GroupBy(i => new { i.InputType, i.FormInputName }).Select(g => g.First()).ToArray();

                    foreach(var input in inputs ?? new FormCustomRuleInput[0])
                    {
                        // Flow inputs and outputs are renamed on every call, not only during the
                        // one-time preprocessing below.
                        input.FormDataName = this.GetFlowDataName(input.FormDataName);
                    }
                    var outputs = executioner.GetFlowOutputs()?.ToArray();
                    foreach(var output in outputs ?? new FormDataFlowOutput[0])
                    {
                        output.FormDataName = this.GetFlowDataName(output.FormDataName);
                    }

                }
            
                    if (preProcessingDone == false)
                {
                    // The inner components are attached to the inner form's surface and given
                    // their own validation model before any data reaches them.
                    component.Surface = FormSurface;
                    component.ControlValidationModel = new FormControlValidationModel(component);
                    PropertyInfo controlIdProperty = component.GetType().GetProperty("ComponentId");
                    object id = controlIdProperty.GetValue(component);
                    Guid guid = Guid.NewGuid();
                    component.OriginalComponentId = id.ToString();
                    Type type = component.GetType();
                    // ComponentId is read and written by reflection, and each component gets a new
                    // Guid so that several hosted copies of the same form don't share ids.
                    controlIdProperty.SetValue(component, guid.ToString());
                    // Stores the new id as the key and the original id as the value; ConvertEvents
                    // reads this table in that direction.
                    GeneratedIds.Add(guid.ToString(), id.ToString());
                    if (component != null && component is ISilverFormDataName)
                    {
                        ISilverFormDataName silverFormDataName = component as ISilverFormDataName;
                        // Each property named in DataProviderProperties that holds a non-null
                        // value is passed through GetFlowDataName and written back as a string.
                        foreach (string dataNamePropertyName in silverFormDataName.DataProviderProperties ?? new string[] { })
                        {
                            PropertyInfo dataNameProperty = type.GetProperty(dataNamePropertyName);
                            if (dataNameProperty != null)
                            {
                                object propertyValue = dataNameProperty.GetValue(component);
                                if (propertyValue != null)
                                {
                                    string propertyValueStr = propertyValue.ToString();
                                    dataNameProperty.SetValue(component, GetFlowDataName(propertyValueStr));
                                }
                            }
                        }
                    }
                }

                var consumer = component as ISilverFormDataConsumer;
                if (consumer != null)
                    consumer.ConsumeData(sfd);

            }
            // Set only after the loop, so every component in the first call gets the
            // preprocessing.
            preProcessingDone = true;
        }

        /// <summary>
        /// Maps the first dotted part first, then looks up the whole rebuilt name. For example,
        /// with the mapping Customer to Buyer, "Customer.Address.City" becomes
        /// "Buyer.Address.City", and that full name is then looked up in the mappings.
        /// </summary>
        public string GetFlowDataName(string dataName)
        {

            if (!String.IsNullOrEmpty(dataName) && dataName.Contains("."))
            {
                string firstPart = dataName.Split(new string[] { "." }, StringSplitOptions.None).FirstOrDefault();
                string convertedFirstPart = this.GetFlowDataName(firstPart);
                // The remainder after the first dot is kept as it is, so only the leading segment
                // goes through the mapping.
                dataName = $"{convertedFirstPart}.{dataName.Substring(firstPart.Length+1)}";
            }

            var key = dataName;

            // fall back to the data name itself when there is no mapping for it
            string mappedName = PropertyMappings?.FirstOrDefault(d => d.Name == key)?.OutputValue as string;
            // An unmapped name, or one mapped to a blank value, comes back unchanged.
            return string.IsNullOrWhiteSpace(mappedName) ? dataName : mappedName;
        }

        /// <summary>
        /// Input data entries have their FormDataName remapped, while form-type entries have their
        /// FormInputName remapped instead.
        /// </summary>
        private void ConvertInputName(FormCustomRuleInput inp)
        {
            if (inp.InputType == FormCustomRuleInputType.InputData)
                inp.FormDataName = GetFlowDataName(inp.FormDataName);
            else if (inp.InputType == FormCustomRuleInputType.Form)
                inp.FormInputName = GetFlowDataName(inp.FormInputName);
        }

        /// <summary>
        /// Gives an empty array when the form registration can't be loaded, so callers can index it
        /// without a null check.
        /// </summary>
        private OutcomeScenarioData[] GetFormOutputs()
        {
            ElementRegistration registration = GetForm();
            if (registration != null)
                return registration.OutcomeData;
            return new OutcomeScenarioData[0];
        }

        private TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration currentForm = null;

        /// <summary>
        /// The registration is cached after the first load that returns a value; a null result is
        /// fetched again on the next call.
        /// </summary>
        private ElementRegistration GetForm()
        {
            if (currentForm == null)
                currentForm = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), FormId, false);
            return currentForm;
        }

        /// <summary>
        /// Each of this control's required and optional exit paths is given the output data of the
        /// inner form's first scenario, with the names mapped to outer-form names.
        /// </summary>
        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                if (this.FormId != null)
                {
                    UpdateOldData();
                    List<OutcomeScenarioData> outputs = new List<OutcomeScenarioData>();

                    //We will use the outcome-path of the form since this pass along the selected output over chains of controls
                    OutcomeScenarioData[] scenarios = GetFormOutputs();

                    // Select runs lazily, so the names are rewritten in place on the shared
                    // description objects each time the sequence is enumerated.
                    IEnumerable<DataDescription> overrideOutputs = (scenarios.ElementAtOrDefault(0)?.OutputData)?.Select(i => { if (i != null) { i.Name = GetFlowDataName(i.Name); } return i; });
                    if (overrideOutputs != null)
                    {
                        foreach (string requiredOutput in this.RequiredOnOutputs ?? new string[0])
                        {
                            outputs.Add(new OutcomeScenarioData(requiredOutput, overrideOutputs.ToArray()));
                        }

                        foreach (string optionalOutput in this.OptionalOnOutputs ?? new string[0])
                        {
                            outputs.Add(new OutcomeScenarioData(optionalOutput, overrideOutputs.ToArray()));
                        }

                        return outputs.ToArray();
                    }
                }
              
                // Returns no scenarios when no form is set or the form has no scenarios.
                return new OutcomeScenarioData[0];
            }
        }


        #endregion

        #region IFormDataProducer Members

        /// <summary>
        /// Holds the legacy "DataName" that Read saved; it stays null for data saved with
        /// PropertyMappings.
        /// </summary>
        private string oldDatanameValue = null;
        private List<ValidationIssue> formDataValidationIssues = new List<ValidationIssue>();
        private List<ValidationIssue> formRuntimeValidationIssues = new List<ValidationIssue>();

        /// <summary>
        /// Adds an issue for each non-nullable output on the producer's "Completed" path whose
        /// value is missing from data or is null.
        /// </summary>
        private void CheckDataValidationIssues(ISilverFormDataProducer producer, Dictionary<string, object> data)
        {
            //Only check the required datanames if this producer is onto the "Completed" output.
            OutcomeScenarioData[] outputPaths = producer.OutcomeScenarios ?? new OutcomeScenarioData[0];
            OutcomeScenarioData outputPath = outputPaths.FirstOrDefault(item => item.ExitPointName == "Completed");
            if (outputPath != null)
            {
                foreach (DataDescription outputDescription in outputPath.OutputData)
                {
                    if (!outputDescription.CanBeNull)
                    {
                        if (!data.ContainsKey(outputDescription.Name) || data[outputDescription.Name] == null)
                        {
                            // The message template is translated first and the output name is
                            // filled in afterwards.
                            string message = string.Format(TranslationServiceHelper.GetMyTranslatedText("'{0}' must be specified"), outputDescription.Name ?? "");
                            formDataValidationIssues.Add(new ValidationIssue(producer, message, ""));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies any runtime issues the producer reports into the shared list; producers that
        /// don't provide runtime validation add nothing.
        /// </summary>
        private void CheckRuntimeValidationIssues(ISilverFormDataProducer producer)
        {
            if (producer != null && producer is IRuntimeValidationProvider)
            {
                ValidationIssue[] producerRuntimeValidationIssues = ((IRuntimeValidationProvider)producer).GetRuntimeValidationIssues();

                if (ArrayUtilities.IsNotEmpty(producerRuntimeValidationIssues))
                {
                    formRuntimeValidationIssues.AddRange(producerRuntimeValidationIssues);
                }
            }
        }

        /// <summary>
        /// Collects the data only when outcomePath is one of this control's required or optional
        /// outputs; for any other path it returns an empty dictionary.
        /// </summary>
        public Dictionary<string, object> ProduceData(string outcomePath)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            // The issue lists are cleared on each call, so issues from an earlier call never carry
            // over.
            formDataValidationIssues.Clear();
            formRuntimeValidationIssues.Clear();

            if ((this.RequiredOnOutputs != null && Array.IndexOf(this.RequiredOnOutputs, outcomePath) != -1)
                || (this.OptionalOnOutputs != null && Array.IndexOf(this.OptionalOnOutputs, outcomePath) != -1))
            {
                string rootId = ContentRoot.ComponentId;
                
                foreach (SilverFormComponentBase component in GetComponents(rootId))
                {
                    ISilverFormDataProducer producer = component as ISilverFormDataProducer;
                    if (producer == null)
                        continue;
                    // Each inner producer is always asked for its "Completed" path, whatever
                    // outcome the outer control is on.
                    Dictionary<string, object> results = producer.ProduceData("Completed");

                    //IMPORTANT - Make sure all the Data Validations are fired ("Issues" are polled).
                    CheckDataValidationIssues(producer, results);
                    CheckRuntimeValidationIssues(producer);
                    foreach (KeyValuePair<String,Object> result in results)
                    {
                        if (data.ContainsKey(result.Key))
                        {
                            // When two inner producers give the same key, the one found later
                            // wins.
                            data[result.Key] = result.Value;
                        }
                        else
                        {
                            data.Add(result.Key,result.Value);
                        }
                    }
                }  
               

            }
            return data;
        }
        #endregion

        /// <summary>
        /// Names the properties whose values are data names, which ConsumeData rewrites through
        /// GetFlowDataName.
        /// </summary>
        public virtual String[] DataProviderProperties
        {
            get { return new string[] { "DataName" }; }
        }

        public object ConsumeDataReturnValue
        {
            get;
            set;
        }

        /// <summary>
        /// Reports no inputs of its own through IDataConsumer; the inner form's needs are stated
        /// through PropertyMappings instead.
        /// </summary>
        DataDescription[] IDataConsumer.InputData
        {
            get { return new DataDescription[0]; }
        }

        /// <summary>
        /// Swaps the generated id at the start of an event name back to the original component id.
        /// For example, "g1:Changed", where g1 was given in place of id "c7", becomes "c7:Changed";
        /// names with no colon or with an unknown first part pass through unchanged.
        /// </summary>
        public override SilverFormEvent[] ConvertEvents(SilverFormEvent[] events, string controllerComponentItemId)
        {
            if (events == null || events.Length == 0)
                return events;

            var valueChangedEvents =
                events.Select(
                    s =>
                    {
                        if (s.Name.Contains(":"))
                        {
                            string shortGuid = s.Name.Split(new string[] { ":" }, StringSplitOptions.None).FirstOrDefault();
                            if (!string.IsNullOrEmpty(shortGuid))
                            {
                                if (GeneratedIds.ContainsKey(shortGuid))
                                {
                                    // Replace swaps every occurrence of the id in the name, not
                                    // only the first one.
                                    return new SilverFormEvent(s.Name.Replace(shortGuid, GeneratedIds[shortGuid]), s.ValueChanged);
                                }

                            }
                        }
                        return s;
                    });
            return valueChangedEvents.ToArray();
        }


        /// <summary>
        /// Filled by ConsumeData during preprocessing, with keys being the generated Guid strings
        /// and values the original component ids.
        /// </summary>
        public Dictionary<String, String> GeneratedIds = new Dictionary<String, String>();


    }
}
