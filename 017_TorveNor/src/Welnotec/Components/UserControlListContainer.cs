/*
 * Shows a list of objects as a column of user-control surfaces, one child surface per item, and
 * hands the edited list back as form data. For each row, the user control whose single input has
 * the row's type is found: first among the registrations listed in FormIds, then through a
 * configuration-storage query. That template surface is cached per type in typeSurfaceMap and
 * cloned for each new row. Edits reach each child's data instance through three paths: GetValue,
 * ProcessSurfaceData and the ClientData setter. ProduceData then returns every instance as one
 * object array under DataName, but only for outcomes listed as required or optional outputs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using TorveNor;
using TorveNor.ComponentData;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form;
using TorveNor.Design.Form.ComponentData.CompositeControls;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Extensions;

namespace Welnotec.Components
{
    /// <summary>
    /// List container whose children are RuntimeChildrenProviderChildInfo entries, each pairing a
    /// cloned surface with the row object it edits.
    /// </summary>
    public class UserControlListContainer : UserDefinedControlBase, ISilverFormEventsProvider, IFormComponent, ISilverFormDataProducer, IDataProducer, ISilverFormDataConsumer, IDataConsumer, IFormContainer, IChildEventsProvider, INotifyControlValueChanged
    {
        /// <summary>
        /// Backing store for FormIds; the setter raises the "FormIds" property change.
        /// </summary>
        private UserControlIdWrapper[] formIds;

        [PropertyHidden]
        public override string FormId { get; set; }

        /// <summary>
        /// User controls searched first when matching a row's type to a surface; their
        /// registrations are loaded once into elementRegistrations.
        /// </summary>
        [WritableValue]
        [PropertyClassification(1, "Sources", new string[] { "Common Properties" })]
        public UserControlIdWrapper[] FormIds
        {
            get
            {
                return this.formIds;
            }
            set
            {
                this.formIds = value;
                OnPropertyChanged("FormIds");
            }
        }

        /// <exclude />
        [PropertyHidden]
        public override bool IsReadOnly { get; set; }

        /// <summary>
        /// Builds one scenario per required output and one per optional output, each carrying a
        /// single object-typed description named DataName. The two differ only in the fourth
        /// DataDescription argument, which is true for optional outputs. If dataName is empty, no
        /// scenarios are returned.
        /// </summary>
        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<OutcomeScenarioData> outcomes = new List<OutcomeScenarioData>();

                if (string.IsNullOrEmpty(dataName))
                    return outcomes.ToArray();

                DecisionsType dataType = new QuameVex(typeof(object));
                // Plot all outcomes
                foreach (string outcomeName in this.RequiredOnOutputs ?? new string[] { })
                {
                    outcomes.Add(new OutcomeScenarioData(
                        outcomeName,
                        new DataDescription[] { new DataDescription(
                            dataType,
                            DataName,
                            true,
                            false,
                            false )} ));
                }

                foreach (string optionalOutcome in this.OptionalOnOutputs ?? new string[] { })
                {
                    outcomes.Add(new OutcomeScenarioData(
                        optionalOutcome,
                        new DataDescription[] { new DataDescription(
                            dataType,
                            DataName,
                            true,
                            true,
                            false )} ));
                }
                return outcomes.ToArray();
            }
        }

        /// <exclude />
        [PropertyHidden]
        [WritableValue]
        [ClientOption]
        public UserControlListContainerChildInfo[] ChildSurfaces
        {
            // Each child is cast to UserControlListContainerChildInfo, so a child of any other
            // RuntimeChildrenProviderChildInfo subtype would make this getter throw
            // InvalidCastException; no children gives an empty array.
            get
            {
                return Array.ConvertAll((this.Children)?.ToArray() ?? new RuntimeChildrenProviderChildInfo[0],
                    item => (UserControlListContainerChildInfo)item);
            }
            set
            {

            }
        }

        /// <summary>
        /// ValueChanged is the only trigger this container exposes.
        /// </summary>
        public FormTriggerType[] ProvidedEvents { get { return new FormTriggerType[] { FormTriggerType.ValueChanged }; } }

        /// <summary>
        /// Template surface per row type, filled by GetFormSurfaceByType; no code in this class
        /// removes entries.
        /// </summary>
        private ConcurrentDictionary<DecisionsType, FormSurface> typeSurfaceMap = new ConcurrentDictionary<DecisionsType, FormSurface>();
        /// <summary>
        /// Registrations keyed by form id, loaded from FormIds by FillFormRegistrations only while
        /// the dictionary is still empty.
        /// </summary>
        private ConcurrentDictionary<string, ElementRegistration> elementRegistrations = new ConcurrentDictionary<string, ElementRegistration>();

        public UserControlListContainer() : base()
        {
            this.ComponentName = "User Control List Container";
        }
        /// <summary>
        /// Declares a single object-typed input named dataName, or no inputs when dataName is
        /// empty.
        /// </summary>
        DataDescription[] IDataConsumer.InputData
        {
            get
            {
                if (string.IsNullOrEmpty(dataName))
                    return new DataDescription[0];

                List<DataDescription> inputData = new List<DataDescription>();

                DecisionsType dataType = new QuameVex(typeof(object));

                inputData.Add(new DataDescription(
                    dataType,
                    this.dataName,
                    true,
                    false,
                    false));

                return inputData.ToArray();
            }
        }

        IFormComponent[] IFormContainer.Children
        {
            // Forwards to ContentRoot when it is itself a container; otherwise the container
            // reports no children.
            get
            {
                var container = ContentRoot as IFormContainer;
                if (container == null)
                    return new IFormComponent[0];
                return container.Children;
            }
        }

        /// <summary>
        /// Returns an empty dictionary unless DataName is set, there is at least one child, and
        /// outcomePath appears in RequiredOnOutputs or OptionalOnOutputs. For example, with
        /// RequiredOnOutputs {"Done"}, a call for "Cancel" yields nothing.
        /// </summary>
        public Dictionary<string, object> ProduceData(string outcomePath)
        {
            Dictionary<string, object> produceData = new Dictionary<string, object>();
            if (!string.IsNullOrWhiteSpace(this.DataName) && this.Children != null && this.Children.Count >0)
            {
                if (((this.RequiredOnOutputs != null && Array.IndexOf(this.RequiredOnOutputs, outcomePath) != -1) ||
                    (this.OptionalOnOutputs != null && Array.IndexOf(this.OptionalOnOutputs, outcomePath) != -1)))
                {
                    produceData = GetValue();
                }
            }

            return produceData;
        }

        /// <summary>
        /// Before collecting the list, pulls each child surface's current values back into that
        /// child's data instance. Every data producer on the surface is asked for its "Completed"
        /// data. Each key containing a dot whose second segment names a member of the instance type
        /// is written into that member. Children with a null DataInstance are skipped here but
        /// still appear, as null, in the result.
        /// </summary>
        internal override Dictionary<string, object> GetValue()
        {
            Dictionary<string, object> produceData = new Dictionary<string, object>();

            foreach (var item in Children)
            {
                if (item.DataInstance != null)
                {
                    var enumerableComponent = item.FormSurface.RootContainer.EnumerateChildrenAndSelf();
                    foreach (var dataProducer in enumerableComponent.OfType<ISilverFormDataProducer>())
                    {
                        if (dataProducer != null)
                        {
                            var dataValue = dataProducer.ProduceData("Completed");
                            //Now here set data value to the user control child instance
                            foreach (KeyValuePair<string, object> kvp in dataValue)
                            {
                                if (!string.IsNullOrEmpty(kvp.Key) && kvp.Key.Contains("."))
                                {
                                    // Only the segment after the first dot is used:
                                    // "Row.Address.City" gives "Address", and anything after the
                                    // second dot is dropped.
                                    string dataKey = kvp.Key.Split(new string[] { "." }, StringSplitOptions.None)[1];
                                    if (DataUtilities.GetDataMemberAccessor(item.DataInstance.GetType(), dataKey) != null)
                                    {
                                        DataUtilities.SetValue(item.DataInstance, dataKey, kvp.Value);
                                        // The clone is refreshed after every member set, so it
                                        // always matches the latest written value.
                                        item.SetDataInstanceClone();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The array is created with element type object, so callers receive an object[] in
            // child order whatever the rows' actual types are.
            IEnumerable<object> DataInstanceValue = Children.Select(ch => ch.DataInstance);

            Array children = Array.CreateInstance(typeof(object), DataInstanceValue.Count());
            Array.Copy(DataInstanceValue.ToArray(), children, DataInstanceValue.Count());

            produceData[this.DataName] = children;

            return produceData;
        }

        public object ConsumeDataReturnValue { get; set; }

        /// <summary>
        /// Passes data to SetValue only when it contains a DataName key. The control is marked
        /// initialized even when nothing was consumed.
        /// </summary>
        public void ConsumeData(IDictionary<string, object> data)
        {
            if (!string.IsNullOrEmpty(this.DataName))
            {
                if (data.ContainsKey(this.DataName))
                    this.SetValue(data);
            }

            this.isControlInitialized = true;
        }

        private FormSurface GetFormSurfaceByType(Type type)
        {
            // Maps the CLR type to a DecisionsType through its full name, so both overloads share
            // one cache.
            DecisionsType decisionsType = DataStructureService.GetDecisionsTypeByFullName(type.FullName);
            return GetFormSurfaceByType(decisionsType);
        }

        /// <summary>
        /// Resolution order: cached surface, then FormIds registrations whose only input matches
        /// the type, then a configuration-storage query restricted to UserDefinedFormBehavior. It
        /// throws BusinessRuleException when two FormIds registrations match, when storage returns
        /// more than one registration, or when nothing is found. The cached template is returned as
        /// is; AddRow and GetInitialFormSurface clone it before use.
        /// </summary>
        private FormSurface GetFormSurfaceByType(DecisionsType type)
        {
            FillFormRegistrations();

            if (typeSurfaceMap.ContainsKey(type))
                return typeSurfaceMap[type];

            string formId = null;

            foreach (var formRegistrationKVP in this.elementRegistrations)
            {
                // Registrations with zero or several inputs are never matched, even if one of the
                // inputs has the requested type.
                if (formRegistrationKVP.Value?.InputData?.Length == 1)
                {
                    var input = formRegistrationKVP.Value.InputData[0];
                    // Types are compared by their string form rather than by reference.
                    if (input != null && input.Type.ToString() == type.ToString())
                    {
                        if (formId != null)
                        {
                            throw new BusinessRuleException($"Type:'{type.GetTypeName()}' found on multiple user controls");
                        }
                                            
                        formId = formRegistrationKVP.Key;
                    }
                }
            }

            //This is possible the configuration has not been loaded in time
            if (formId == null)
            {
                ElementRegistration[] typeRegistrations = ConfigurationStorageService.GetRegistrationsByInputAndBehaviourType(type, typeof(UserDefinedFormBehavior));

                if (typeRegistrations != null)
                {
                    if (typeRegistrations.Length > 1)
                        throw new BusinessRuleException($"Multiple Element Registrations found for type:'{type.Name}'");

                    // An empty array from storage leaves formId null, which leads to the "not
                    // found" exception below.
                    formId = typeRegistrations.FirstOrDefault()?.ComponentRegistrationId;
                }
            }
            if (formId == null)
                throw new BusinessRuleException($"UserControl for type:'{type.GetTypeName()}' not found");

            // The assignment both stores the template in the cache and returns it.
            return typeSurfaceMap[type] = FormSurfaceHelpers.GetFormSurfaceById(formId);
        }

        private void FillFormRegistrations()
        {
            // With no FormIds configured, the lookup relies entirely on the configuration-storage
            // fallback.
            if (ArrayUtilities.IsEmpty(this.FormIds))
                return;

            // Loading happens only once: after any entry exists, later changes to FormIds are not
            // reloaded here.
            if (!elementRegistrations.Any())
            {
                foreach (var uc in this.FormIds)
                {
                    if (!string.IsNullOrEmpty(uc.FormId))
                    {
                        elementRegistrations[uc.FormId] = ConfigurationStorageService.GetInternal(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), uc.FormId, false);
                    }
                }
            }
        }

        /// <summary>
        /// Creates or updates the child surface for one row and returns true unless an existing
        /// child with rowId reports that the row's value changed. A null row, or a row with no
        /// surface, returns true and adds nothing. A matching child whose data instance has a
        /// different runtime type is removed, and its replacement is inserted at the same position
        /// through index.
        /// </summary>
        internal override bool AddRow(object row, IEnumerable<KeyValuePair<string, object>> additionalData, string rowId = null)
        {
            bool skipDataFromSurface = true;

            if (row != null)
            {
                // Get form surface to display
                object value = row;
                // The surface is chosen by the row's runtime type, not by any declared element
                // type of the list.
                DecisionsType dataType = DataStructureService.GetDecisionsTypeByFullName(row.GetType().FullName);
                FormSurface muiSurface = GetFormSurfaceByType(dataType);
                if (muiSurface != null)
                {
                    int? index = null;

                    // rowId may be null, in which case only a child whose Id is null can match.
                    RuntimeChildrenProviderChildInfo childInfo = this.Children.FirstOrDefault(s => s.Id == rowId);

                    if ((childInfo != null) && childInfo.CheckIfValueChangedAndSetDataInstanceCopy(value))
                    {
                        skipDataFromSurface = false;
                    }

                    if (childInfo != null)
                    {
                        if (row.GetType() != childInfo.DataInstance?.GetType())
                        {
                            // The position is taken before removal, so the new surface can be
                            // inserted where the old one was.
                            index = Array.IndexOf(this.Children.ToArray(), childInfo);
                            this.Children = this.Children.RemoveItem(childInfo);
                            childInfo = null;
                        }
                    }

                    // An existing child keeps its own surface; only new rows get a fresh clone of
                    // the cached template.
                    FormSurface surfaceInstance = childInfo != null ? childInfo.FormSurface : muiSurface.Clone();

                    // additionalData must not be null and must not contain duplicate keys, since
                    // LINQ's ToDictionary throws in both cases.
                    FormDataDictionary surfaceData = new FormDataDictionary(new Dictionary<string, object>(additionalData.ToDictionary(kvp => kvp.Key, kvp => kvp.Value)));

                    // The row is offered to the surface under the name of its first input; a
                    // surface with no inputs gets only the additional data.
                    if (surfaceInstance?.InputData?.Length > 0)
                        surfaceData.Add(surfaceInstance.InputData[0].Name, value);

                    this.AddOrUpdateChildSurface(value, surfaceData, surfaceInstance, childInfo, index);
                
                    return skipDataFromSurface;
                }
            }

            return skipDataFromSurface;
        }

        /// <summary>
        /// New children start with no data pairs and carry this form's session id, so session
        /// lookups can find them.
        /// </summary>
        protected override RuntimeChildrenProviderChildInfo GetRunTimeChildFormSurfaceInfo(FormSurface formSurface)
        {
            return new UserControlListContainerChildInfo(this, formSurface, new DataPair[0], null, null)
            {
                FormSessionInfoId = this.FormSessionInfoID
            };
        }

        /// <summary>
        /// Every child gets its own copy of the shared surface data without the DataName entry,
        /// plus its own row under its first input name. For example, {DataName: list, "User": u}
        /// gives each child {"User": u, input: its row}.
        /// </summary>
        public override void UpdateSurfaceData(IDictionary<string, object> surfaceData)
        {
            if (this.Children != null)
            {
                Dictionary<string, object> updateSurfaceData = surfaceData.Where(pair => pair.Key != this.DataName).ToDictionary(pair => pair.Key, pair => pair.Value);

                foreach (var i in this.Children)
                {
                    i.SurfaceData = new Dictionary<string, object>(updateSurfaceData);
                    if (i.FormSurface.InputData.Length != 0)
                    {
                        i.SurfaceData[i.FormSurface.InputData[0].Name] = i.DataInstance;
                    }
                }
            }
        }

        /// <summary>
        /// Looks up a child by Id; returns null when there are no children or no match.
        /// </summary>
        public override IFormSessionSurface GetSurface(string id)
        {
            return this.Children?.FirstOrDefault(t => t.Id == id);
        }

        public override IFormSessionSurface[] GetAllSurfaces()
        {
            // An empty array stands in for a null child list.
            return (Children?.ToArray() ?? new IFormSessionSurface[0]);
        }
        /// <summary>
        /// The getter sends two pairs: the children keyed by ComponentId (an empty string when
        /// null), and DataName with a null value.
        /// </summary>
        [PropertyHidden]
        public override DataPair[] ClientData
        {
            get
            {
                return new DataPair[]
                {
                    new DataPair(ComponentId ?? "", this.Children?.ToArray()),
                    new DataPair(DataName, null)
                };
            }
            // A null value is ignored. The DataName pair is expected to hold an object[] of
            // DataPairs, one per child and keyed by the child's Id. Each of those holds an
            // object[] of DataPairs that is given to every component on that child's surface. A
            // value of any other type makes the object[] cast throw.
            set
            {
                if(value == null)
                {
                    return;
                }

                DataPair dataPairValue = value.FirstOrDefault(t => t.Name == DataName);
                if (dataPairValue != null)
                {
                    DataPair[] childDataPairs = ((object[])dataPairValue.OutputValue)?.Cast<DataPair>()?.ToArray() ?? new DataPair[0];
                    foreach (var childDataPair in childDataPairs)
                    {
                        // Children whose incoming value is null are left untouched.
                        if (childDataPair.OutputValue !=  null)
                        {
                            var i = GetSurface(childDataPair.Name);
                            // Here is where input properties etc should get set into the component
                            if(i != null )
                            {
                                foreach (var surfaceComponent in i.FormSurface.RootContainer.EnumerateChildrenAndSelf())
                                {
                                    if (surfaceComponent is IControlDataToClientDataConverter)
                                    {
                                        (surfaceComponent as IControlDataToClientDataConverter).ClientData = ((object[])childDataPair.OutputValue).Cast<DataPair>()?.ToArray();
                                    }
                                    else
                                    {
                                        surfaceComponent.SetControlValue(new FormDataDictionary(((object[])childDataPair.OutputValue).Cast<DataPair>()?.ToArray().ToDictionary()));
                                    }
                                }

                                // When server data exists, the child's row is put back under its
                                // first input name after the components were updated.
                                if (this.GetServerData() != null)
                                {
                                    if (i.FormSurface?.InputData?.Length > 0)
                                        i.SurfaceData[i.FormSurface.InputData[0].Name] = (i as RuntimeChildrenProviderChildInfo).DataInstance;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a fatal issue when DataName is empty, then lets the owning surface, if any, filter
        /// the combined list.
        /// </summary>
        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>(base.GetValidationIssues() ?? new ValidationIssue[0]);

            if (String.IsNullOrEmpty(this.DataName))
            {
                issues.Add(
                    new ValidationIssue(
                        this, "DataName is required", null, BreakLevel.Fatal, nameof(DataName)));
            }

            var validationIssues = issues.ToArray();

            if (this.Surface != null)
                validationIssues = this.Surface.FilterValidationIssues(validationIssues);

            return validationIssues;
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Copies posted values whose key starts with FORM_DATA_NAME_WITH_DOT into the child's data
        /// instance. The member name is the text between the first and second occurrence of that
        /// prefix. Other surface types are ignored.
        /// </summary>
        public override void ProcessSurfaceData(IFormSessionSurface surface, FormDataDictionary formDataDictionary)
        {
            var component = surface as RuntimeChildrenProviderChildInfo;
            if (component != null)
            {
                foreach (var kvp in formDataDictionary)
                {
                    if (kvp.Key.StartsWith(FORM_DATA_NAME_WITH_DOT))
                    {
                        DataUtilities.SetValue(component.DataInstance, kvp.Key.Split(new string[] { FORM_DATA_NAME_WITH_DOT }, StringSplitOptions.None)[1], kvp.Value);
                        // The clone is refreshed after each write, matching GetValue.
                        component.SetDataInstanceClone();
                    }
                }
            }
        }

        /// <summary>
        /// Exports the ElementRegistration entities for all configured FormIds; with none
        /// configured, the result is empty.
        /// </summary>
        public override IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            if (ArrayUtilities.IsNotEmpty(this.FormIds))
            {
                DynamicORM orm = new DynamicORM();
                return orm.Fetch(typeof(ElementRegistration), this.FormIds.Select(t => t.FormId).ToArray(), false, false);
            }
            return new IORMEntity[0];
        }

        /// <summary>
        /// Returns a clone so callers never change the cached template. A type with no user control
        /// throws from GetFormSurfaceByType rather than returning null.
        /// </summary>
        public override FormSurface GetInitialFormSurface(object instance)
        {
            if (instance != null)
            {
                var formSurface = GetFormSurfaceByType(instance.GetType());
                if (formSurface != null)
                {
                    return formSurface.Clone();
                }
            }
            return null;
        }


        /// <summary>
        /// Collects document ids from every configured user control, whatever the current rows are.
        /// Ids from several controls are concatenated without removing duplicates.
        /// </summary>
        public override string[] GetSurfaceDocumentIds(IDictionary<string, object> formDataDictionary)
        {
            List<string> results = new List<string>();
            foreach (var ucID in this.FormIds ?? new UserControlIdWrapper[0])
            {
                if (!string.IsNullOrEmpty(ucID.FormId))
                {
                    var muiSurface = FormSurfaceHelpers.GetFormSurfaceById(ucID.FormId);
                    if (muiSurface != null)
                    {
                        results.AddRange(FormSurfaceHelpers.GetSurfaceDocumentIds(muiSurface, formDataDictionary));
                    }
                }
            }
            return results.ToArray();
        }

    }

}
