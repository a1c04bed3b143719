/*
 * Turns one list in the form data into rows and turns the rows back into data. Each row is a
 * private copy of a designed form surface, kept in the Children queue. SetValue and AddRow build
 * or update rows from the value under DataName, giving each row its item under "Form Data" along
 * with the other data. GetValue gathers what the rows produce and renames keys through
 * GetDataName, and edits come back through ProcessSurfaceData and ClientData. The designed surface
 * is loaded and serialized once, until OnFormSurfaceSave clears both caches; the setters keep the
 * required and optional outcome lists disjoint.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using TorveNor.Data.ORMapper;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Form.ComponentData.CompositeControls;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.Folder;
using DataPair = TorveNor.ServiceLayer.Services.ContextData.DataPair;
using Newtonsoft.Json;
using TorveNor.ComponentData;
using TorveNor.Design.Form;
using TorveNor.Design.Form.ComponentData.FormRules;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Extensions;

namespace Welnotec.Components
{
    /// <summary>
    /// Base for user-built form controls: splits outcome scenarios into required, optional and
    /// unused, exposes the rules and data flows of its form, and runs that form as child
    /// surfaces (rows) in the form session.
    /// </summary>
    public class UserDefinedControlBase : SilverFormComponentBase, IChildSurfaceProvider, IChildEventsProvider, IControlDataToClientDataConverter, IExportable, IOnFormSurfaceSaved
    {
        /// <summary>
        /// The only outcome this control uses: GetValue asks producers for it, and HasRunAtStartup
        /// checks startup outcome rules against it.
        /// </summary>
        protected const string DEFAULT_OUTCOME_SCENARIO = "Completed";
        /// <summary>
        /// Key under which each row's surface sees its own item; GetDataName maps it to DataName on
        /// the way out.
        /// </summary>
        public const string FORM_DATA_NAME = "Form Data";
        /// <summary>
        /// Prefix for members of a row's item, such as "Form Data.Total", which ProcessSurfaceData
        /// writes into the item and GetDataName renames.
        /// </summary>
        public const string FORM_DATA_NAME_WITH_DOT = FORM_DATA_NAME + ".";
        public const string CURRENT_INSTANCE_ITEM = "CURRENT ITEM";
        private bool isReadOnly;
        /// <summary>
        /// Both outcome lists may be null until set; every reader here substitutes an empty array,
        /// and the two property setters keep the lists disjoint.
        /// </summary>
        protected string[] requiredOnOutputs;
        protected string[] optionalOnOutputs;
        protected string[] paths;
        protected string[] outcomePaths;
        protected string dataName;

        /// <summary>
        /// Set once the control has consumed its input data.
        /// </summary>
        protected bool isControlInitialized;

        private string formSessionInfoId;

        /// <summary>
        /// The form session the control runs in; child surfaces are created in the same session.
        /// </summary>
        [PropertyHidden]
        public string FormSessionInfoID
        {
            get { return formSessionInfoId; }
            // The id is copied into each row when the row is created, so rows made before a change
            // keep the old id.
            set
            {
                formSessionInfoId = value;
                OnPropertyChanged("FormSessionInfoID");
            }
        }

        /// <summary>
        /// Raised by RaiseControlEvents with the given events and by CheckAndRaiseValueChangedEvent
        /// with the whole list of row items.
        /// </summary>
        public event ControlValueChangedEventHandler ValueChanged;

        /// <summary>
        /// Set when a control inside one of the child surfaces changed its value.
        /// </summary>
        [PropertyHidden]
        public bool RaiseValueChangedEvent { get; set; }

        /// <summary>
        /// Tells the listeners about the changes; nothing is raised when there are no events.
        /// </summary>
        public void RaiseControlEvents(params IDecisionsControlServerEvent[] events)
        {
            // Nothing is raised when no listener is attached or every event is null; when at least
            // one is non-null, the whole array, nulls included, goes to the listeners.
            if ((events ?? new IDecisionsControlServerEvent[0]).Any(ev => ev != null) && ValueChanged != null)
            {
                ValueChanged(this, new ControlValueChangedEventArgs(this, events));
            }
        }

        /// <summary>
        /// The rows; every row method in this class reads and writes this queue.
        /// </summary>
        [PropertyHidden] [Obsolete("Please use ChildSurface instead of Children")]
        public ConcurrentQueue<RuntimeChildrenProviderChildInfo> Children { get; set; } = new ConcurrentQueue<RuntimeChildrenProviderChildInfo>();
        
        /// <summary>
        /// A separate queue from Children; the row methods here neither fill it nor read it.
        /// </summary>
        [PropertyHidden] 
        public virtual ConcurrentQueue<RuntimeChildrenProviderChildInfo> ChildSurfaces {
            get { return childSurfaces; }
            set { childSurfaces = value; }
        }

        ConcurrentQueue<RuntimeChildrenProviderChildInfo> childSurfaces = new ConcurrentQueue<RuntimeChildrenProviderChildInfo>();

        [WritableValue]
        [ClientOption]
        [PropertyClassification(2, "Data Name", new string[] {"Common Properties"})]
        [PropertyEditor("Silverdark.Designers.Forms.Editors.FormDataPickerEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor")]
        public string DataName
        {
            get { return dataName; }
            set { ChangeProperty(ref dataName, value, "DataName"); }
        }

        [WritableValue]
        [PropertyClassification(5, "Is Read Only", new string[] {"Common Properties"})]
        public virtual bool IsReadOnly
        {
            get { return isReadOnly; }
            set { ChangeProperty(ref isReadOnly, value, "IsReadOnly"); }
        }

        public virtual string FormId { get; set; }
        [PropertyHidden] public SilverFormComponentBase ContentRoot { get; set; }

        [PropertyHidden]
        public string[] Paths
        {
            // A null array reads back as an empty one, so callers can enumerate it directly.
            get { return paths == null ? new string[0] : paths; }
            set
            {
                paths = value;
                OnPropertyChanged("Paths");
            }
        }

        [PropertyHidden]
        public string[] OutcomePaths
        {
            get
            {
                FillOutcomePaths();
                return outcomePaths;
            }
            set { }
        }

        /// <summary>
        /// The outcome paths with whether each is required, optional or not used; setting it
        /// sets the required and optional lists.
        /// </summary>
        [PropertyHidden]
        public OutcomeScenario[] OutcomePathsWithOutcomeType
        {
            get
            {
                return OutcomeScenario.GetOutcomeScenarios(this.OutcomePaths, this.RequiredOnOutputs, this.OptionalOnOutputs);
            }
            set
            {
                // A null value empties both lists. Required is set first, which also drops those
                // paths from the old optional list. The optional list is then replaced, and
                // scenarios of any other type end up in neither list, that is, not used.
                this.RequiredOnOutputs = (value ?? new OutcomeScenario[0]).Where(os => os.OutcomeType == OutcomeType.Required).Select(os => os.OutcomePath).ToArray();
                this.OptionalOnOutputs = (value ?? new OutcomeScenario[0]).Where(os => os.OutcomeType == OutcomeType.Optional).Select(os => os.OutcomePath).ToArray();
                OnPropertyChanged(nameof(OutcomePathsWithOutcomeType));
            }
        }

        [PropertyClassification(3, "Required Outcome Scenarios", new string[] {"Output Data"})]
        [StringList("OutcomePaths", "no outcome paths")]
        public string[] RequiredOnOutputs
        {
            get { return requiredOnOutputs; }
            set
            {
                // When ArrayUtilities.AreEqual reports the new array equal to the current one, the
                // setter returns without notifications.
                if (ArrayUtilities.AreEqual(requiredOnOutputs, value)) return;
                requiredOnOutputs = value;
                OnPropertyChanged("RequiredOnOutputs");
                // The new required paths are taken out of the optional list. Example: required {A,
                // C} against optional {A, B} leaves {B}, so OptionalOnOutputs is set to {B}. Its
                // setter then finds nothing of {B} in {A, C} and stops. A path listed twice among
                // the optional ones loses one copy for each time it appears in the required list.
                List<string> optionals = new List<string>(optionalOnOutputs ?? new string[0]);
                foreach (string path in requiredOnOutputs ?? new string[0])
                {
                    if (optionals.Contains(path)) optionals.Remove(path);
                }

                // The optional list is reassigned only when something was removed, which keeps the
                // two setters from calling each other in a loop.
                if ((optionalOnOutputs ?? new string[0]).Length != optionals.Count) OptionalOnOutputs = optionals.ToArray();
                // Not-used paths are derived from both lists, so they are announced as changed
                // too.
                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyClassification(4, "Optional Outcome Scenarios", new string[] {"Output Data"})]
        [StringList("OutcomePaths", "no outcome paths")]
        public virtual string[] OptionalOnOutputs
        {
            get { return optionalOnOutputs; }
            set
            {
                // Mirrors the required setter: the new optional paths are taken out of the
                // required list, and the required list is reassigned only when it shrank.
                if (ArrayUtilities.AreEqual(optionalOnOutputs, value)) return;
                optionalOnOutputs = value;
                OnPropertyChanged("OptionalOnOutputs");
                OnPropertyChanged("UseAdditionalOutputProperties");
                List<string> optionals = new List<string>(requiredOnOutputs ?? new string[0]);
                foreach (string path in optionalOnOutputs ?? new string[0])
                {
                    if (optionals.Contains(path)) optionals.Remove(path);
                }

                // Example: optional {B} against required {A, B} leaves {A}, so RequiredOnOutputs
                // becomes {A}; its setter then finds no A among the optional paths and stops.
                if ((requiredOnOutputs ?? new string[0]).Length != optionals.Count) RequiredOnOutputs = optionals.ToArray();
                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }
        [PropertyClassification(5, "Not Used Outcome Scenarios", new string[] {"Output Data"})]
        [StringList("OutcomePaths", "no outcome paths")]
        public string[] NotUsedOnOutputs
        {
            get
            {
                // A path counts as used if it is in either list; the result keeps OutcomePaths
                // order and drops every required or optional path.
                string[] usedPaths = 
                    (optionalOnOutputs ?? new string[0]).Concat(requiredOnOutputs ?? new string[0]).ToArray();
                return (OutcomePaths ?? new string[0]).Where(p => !usedPaths.Contains(p)).ToArray();
            }
            set
            {
                // Marking a path as not used removes it from both lists; paths absent from the
                // value stay where they are, so this never moves a path back into use.
                List<string> requires = new List<string>(requiredOnOutputs ?? new string[0]);
                List<string> optionals = new List<string>(optionalOnOutputs ?? new string[0]);
                foreach (string path in value ?? new string[0])
                {
                    if (requires.Contains(path)) requires.Remove(path);
                    if (optionals.Contains(path)) optionals.Remove(path);
                }

                // Each list is reassigned only if it lost a path, and each assignment runs that
                // list's own setter with its notifications.
                if ((requiredOnOutputs ?? new string[0]).Length != requires.Count) RequiredOnOutputs = requires.ToArray();
                if ((optionalOnOutputs ?? new string[0]).Length != optionals.Count) OptionalOnOutputs = optionals.ToArray();
                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        

        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            // The fields are set directly, so stored lists are taken as they are, without the
            // setters' disjointness step or change notifications.
            requiredOnOutputs = stream.GetValue<string[]>("RequiredOnOutputs");
            optionalOnOutputs = stream.GetValue<string[]>("OptionalOnOutputs");
        }

        public override void Save(WriteStream stream)
        {
            base.Save(stream);
            // Only the two outcome lists are written here, under the same keys Read takes them
            // from; everything else goes through the base Save.
            stream.Add("RequiredOnOutputs", requiredOnOutputs);
            stream.Add("OptionalOnOutputs", optionalOnOutputs);
        }



        [PropertyHidden]
        public override bool ShowKeyTriggers
        {
            get { return true; }
        }

       

        [PropertyHidden]
        [ClientOption]
        public string[] AllDataNames
        {
            get { return GetDataNames(); }
        }
        /// <summary>
        /// Virtual; the base version offers no data names to AllDataNames.
        /// </summary>
        public virtual string[] GetDataNames()
        {
            return new string[0];
        }

        [ClientOption]
        [PropertyHidden]
        [WritableValue]
        public string RuleInfoJson { get; set; }

        /// <summary>
        /// Form components mapped to an associated object; GetComponents reads only the keys.
        /// </summary>
        protected Dictionary<IFormComponent, object> rootComponents = new Dictionary<IFormComponent, object>();

        public Dictionary<IFormComponent, object> RootComponents
        {
            get { return rootComponents; }
        }

        private FormSurface formSurface;
        private byte[] serializedFormSurface;

        public DataPair[] FormCollection { get; set; }
        public string ParentFormId { get; set; }
        public string ParentFormInstanceId { get; set; }

        public IEnumerable<SilverFormComponentBase> GetComponents(string controllerComponentItemId = null)
        {
            // A stack hands back the last pushed component first, so the result runs in reverse of
            // the order in which roots and their children were visited.
            Stack<SilverFormComponentBase> components = new Stack<SilverFormComponentBase>();

            // An empty or null id takes every root; otherwise only roots whose ComponentId matches
            // are taken.
            IEnumerable<KeyValuePair<IFormComponent, object>> items = rootComponents.Where(x =>
                string.IsNullOrEmpty(controllerComponentItemId) ||
                x.Key.ComponentId == controllerComponentItemId);
            foreach (KeyValuePair<IFormComponent, object> rootItem in items)
            {
                foreach (SilverFormComponentBase formComponent in rootItem.Key.GetChildrenAndSelf<SilverFormComponentBase>())
                {
                    components.Push(formComponent);
                }
            }

            return components;
        }

        public string[] PossibleOutcomeNames
        {
            // A new single-item array on each read, holding only "Completed".
            get { return new[]
            {
                DEFAULT_OUTCOME_SCENARIO
            }; }
        }
        public virtual FormCustomRule[] CustomRules
        {
            get { return FormSurface?.CustomRules; }
        }

        public virtual FormDataFlow[] DataFlows
        {
            get { return FormSurface?.DataFlows; }
        }

        public virtual FormVisibilityRule[] VisibilityRules
        {
            get { return FormSurface?.VisibilityRules; }
        }
        
        public virtual FormOutcomeRuleGroup[] OutcomeRuleGroups
        {
            get { return FormSurface?.OutcomeRuleGroups; }
        }
        public List<DataFlowTimerFacade> DataFlowTimers
        {
            get
            {
                // A new list on each read: one facade for each data flow marked AutoRun, and empty
                // when there is no surface.
                List<DataFlowTimerFacade> timers = new List<DataFlowTimerFacade>();
                if (DataFlows != null)
                {
                    foreach (FormDataFlow formDataFlow in DataFlows.Where(formDataFlow => formDataFlow.AutoRun))
                    {
                        timers.Add(new DataFlowTimerFacade(formDataFlow));
                    }
                }
                return timers;
            }
        }

        /// <summary>
        /// The surface of the form named by FormId, loaded once and then kept; while FormId is
        /// empty it stays null, and the rule getters then return null.
        /// </summary>
        [PropertyHidden]
        public FormSurface FormSurface
        {
            get
            {
                // Loaded at the first read that has a FormId, then kept; a later change of FormId
                // does not reload it until OnFormSurfaceSave clears the cache.
                if(formSurface == null && !string.IsNullOrEmpty(FormId)) formSurface = FormSurfaceHelpers.GetFormSurfaceById(FormId);
                return formSurface;
            }
        }

        /// <summary>
        /// FormSurface serialized once; each new row deserializes its own copy from it.
        /// </summary>
        protected byte[] SerializedFormSurface
        {
            get
            {
                // Serialized once from the cached surface; GetInitialFormSurface deserializes this
                // snapshot for each new row.
                if (serializedFormSurface == null && FormSurface != null) serializedFormSurface = ObjectGraphSerializer.Serialize(FormSurface);
                return serializedFormSurface;
            }
        }

        [ClientOption]
        public IFormRuleInfo[] RuleInfo
        {
            get
            {
                // Order given to the client: custom rules, then visibility rules by Behavior
                // descending, then data flows, then outcome rule groups.
                List<IFormRule> toProcess = new List<IFormRule>();
                toProcess.AddRange(CustomRules ?? new FormCustomRule[0]);
                toProcess.AddRange((VisibilityRules ?? new FormVisibilityRule[0]).OrderByDescending(s => s.Behavior));
                toProcess.AddRange(DataFlows ?? new FormDataFlow[0]);
                toProcess.AddRange(OutcomeRuleGroups ?? new FormOutcomeRuleGroup[0]);

                // Data flows get a FormDataFlowInfo; every other rule gets a FormRuleInfo.
                IFormRuleInfo[] ruleInfos = toProcess.Select(r => r is FormDataFlow ? new FormDataFlowInfo((FormDataFlow)r) : new FormRuleInfo(r)).ToArray();
                return ruleInfos;
            }
        }

        [ClientOption]
        public KeyTriggerDefinition[] SurfaceKeyTriggers
        {
            get
            {
                // Empty rather than null when there is no form or the form has no key triggers.
                if (String.IsNullOrEmpty(FormId) || FormSurface == null) return new KeyTriggerDefinition[0];
                return FormSurface.KeyTriggers ?? new KeyTriggerDefinition[0];
            }
        }

        public void FillOutcomePaths()
        {
            
        }

        public const string OUTCOMESCENARIO_NAME = "Completed";

        /// <summary>
        /// By default the events pass through unchanged.
        /// </summary>
        public virtual SilverFormEvent[] ConvertEvents(SilverFormEvent[] events, string controllerComponentItemId)
        {
            return events;
        }

        #region form session runtime

        /// <summary>
        /// The value for the data name, taken from the rows: the values the producers of each row
        /// give for "Completed", merged by data name.
        /// </summary>
        internal virtual Dictionary<string, object> GetValue()
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            foreach (RuntimeChildrenProviderChildInfo child in Children)
            {
                // The row's root container and all its descendants are searched, and only data
                // producers contribute values.
                foreach (ISilverFormDataProducer producer in child.FormSurface.RootContainer.EnumerateChildrenAndSelf().OfType<ISilverFormDataProducer>())
                {
                    foreach (KeyValuePair<string, object> result in producer.ProduceData(DEFAULT_OUTCOME_SCENARIO))
                    {
                        // Keys are renamed by GetDataName, and a later row overwrites an earlier
                        // one under the same key. Example with DataName "Orders": two rows that
                        // both give "Form Data.Total" leave only the second row's total under
                        // "Orders.Total".
                        data[GetDataName(result.Key)] = result.Value;
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// Takes the value under DataName as the rows (an array gives one row per item, any other
        /// value one row), keeps the existing rows in order and drops the rows past the new
        /// count. Returns true when a row was added, changed or dropped.
        /// </summary>
        public bool SetValue(IDictionary<string, object> data)
        {
            object value;
            // Returns false, touching no rows, when DataName is empty, data is null or data has no
            // entry for DataName.
            if (string.IsNullOrEmpty(DataName) || data == null || !data.TryGetValue(DataName, out value))
                return false;

            bool changed = false;
            // Every other entry goes to each row as well; ToArray fixes that set once for all
            // rows.
            IEnumerable<KeyValuePair<string, object>> additionalData = data.Where(kvp => kvp.Key != DataName).ToArray();
            // An array gives one row per element, null gives none, and any other value gives a
            // single row. Example: a three-item array makes rows 0 to 2, and a lone object makes
            // one row.
            object[] rows = value is Array ? ((Array)value).Cast<object>().ToArray() : (value == null ? new object[0] : new object[] { value });
            // A snapshot of the current rows: item i of the new value is matched to snapshot row i
            // by Id, and past the end of the snapshot no id is passed.
            RuntimeChildrenProviderChildInfo[] existing = Children.ToArray();
            for (int i = 0; i < rows.Length; i++)
            {
                if (AddRow(rows[i], additionalData, existing.ElementAtOrDefault(i)?.Id))
                    changed = true;
            }
            // Rows past the new count are dropped. Example: three existing rows and a two-item
            // array update rows 0 and 1 and remove row 2; a null value removes them all.
            foreach (RuntimeChildrenProviderChildInfo removed in existing.Skip(rows.Length))
            {
                Children = Children.RemoveItem(removed);
                changed = true;
            }
            return changed;
        }

        /// <summary>
        /// Adds a row for the value, or updates the row with rowId. Returns false only when that
        /// row exists and its value did not change.
        /// </summary>
        internal virtual bool AddRow(object row, IEnumerable<KeyValuePair<string, object>> additionalData, string rowId = null)
        {
            // A null item counts as a change but neither creates nor updates a row, so an existing
            // row at that position stays as it was.
            if (row == null)
                return true;

            // The row to update is looked up by Id in Children; when none matches, a new row is
            // made further down.
            RuntimeChildrenProviderChildInfo childInfo = Children.FirstOrDefault(s => s.Id == rowId);
            // False only when the row exists and CheckIfValueChangedAndSetDataInstanceCopy returns
            // true for the new item; a new row always counts as a change.
            bool hasRowChange = !(childInfo != null && childInfo.CheckIfValueChangedAndSetDataInstanceCopy(row));
            // An existing row keeps its own surface; a new row gets a fresh copy of the designed
            // one.
            FormSurface surface = childInfo?.FormSurface ?? GetInitialFormSurface(row);
            // With no surface to use, no row is created, yet a new item still reports a change.
            if (surface == null)
                return hasRowChange;

            // The other form data plus the item under "Form Data"; an incoming key named "Form
            // Data" is overwritten by the item.
            FormDataDictionary surfaceData = new FormDataDictionary(additionalData.ToDictionary(kvp => kvp.Key, kvp => kvp.Value));
            surfaceData[FORM_DATA_NAME] = row;
            // Existing rows are fed again even when their value did not change.
            AddOrUpdateChildSurface(row, surfaceData, surface, childInfo);
            return hasRowChange;
        }

        /// <summary>
        /// A new row gets its own copy of the form surface, so rows never share components.
        /// </summary>
        public virtual FormSurface GetInitialFormSurface(object instance)
        {
            // Null when no designed surface is available, in which case AddRow makes no row.
            return SerializedFormSurface == null ? null : ObjectGraphSerializer.Deserialize<FormSurface>(SerializedFormSurface);
        }

        protected virtual RuntimeChildrenProviderChildInfo GetRunTimeChildFormSurfaceInfo(FormSurface formSurface)
        {
            // The new row starts with no data pairs and carries the current FormSessionInfoID.
            return new RuntimeChildrenProviderChildInfo(this, formSurface, new DataPair[0], null, null)
            {
                FormSessionInfoId = this.FormSessionInfoID
            };
        }

        /// <summary>
        /// Gives a component of a new row its own id; the design-time id is kept in
        /// OriginalComponentId.
        /// </summary>
        public virtual IFormComponent UpdateComponentId(IFormComponent child, string surfaceId)
        {
            SilverFormComponentBase component = child as SilverFormComponentBase;
            if (component != null)
            {
                // The design-time id is saved before ResetComponentId replaces it; components not
                // derived from SilverFormComponentBase keep their id.
                component.OriginalComponentId = component.ComponentId;
                component.ResetComponentId();
            }
            return child;
        }

        /// <summary>
        /// Creates the row for a new value (at index when given, else at the end) or updates the
        /// given row, and feeds the surface data to the row's consumers.
        /// </summary>
        protected void AddOrUpdateChildSurface(object dataInstance, FormDataDictionary surfaceData, FormSurface surface, RuntimeChildrenProviderChildInfo childInfo, int? index = null)
        {
            if (childInfo == null)
            {
                childInfo = GetRunTimeChildFormSurfaceInfo(surface);
                // The components are gathered into an array first and then each gets its own id,
                // so two rows never share component ids.
                foreach (IFormComponent component in surface.RootContainer.EnumerateChildrenAndSelf().ToArray())
                {
                    UpdateComponentId(component, childInfo.Id);
                }
                // With an index the row is inserted at that position; otherwise it is appended, so
                // row order follows the order of adding.
                if (index.HasValue)
                    Children.InsertAt(childInfo, index.Value);
                else
                    Children.Enqueue(childInfo);
            }
            // Set before the consumers run, for new and updated rows alike.
            childInfo.DataInstance = dataInstance;
            childInfo.SurfaceData = surfaceData;

            // Every data consumer in the row's surface receives the same dictionary, and
            // ResetRootContainer follows once all of them have consumed it.
            foreach (ISilverFormDataConsumer consumer in surface.RootContainer.EnumerateChildrenAndSelf().OfType<ISilverFormDataConsumer>())
            {
                consumer.ConsumeData(surfaceData);
            }
            childInfo.ResetRootContainer();
        }

        /// <summary>
        /// The rows, each carrying this control serialized as its parent.
        /// </summary>
        public RuntimeChildrenProviderChildInfo[] GetChildInfo()
        {
            // Serialized once, and every row receives the same byte array as its Parent; the array
            // holds the row objects themselves, so the rows keep it after the call.
            byte[] parent = ObjectGraphSerializer.Serialize(this);
            RuntimeChildrenProviderChildInfo[] childInfos = Children.ToArray();
            foreach (RuntimeChildrenProviderChildInfo childInfo in childInfos)
            {
                childInfo.Parent = parent;
            }
            return childInfos;
        }

        public RuntimeChildrenProviderChildInfoWrapper GetChildInfoForClient()
        {
            // Unlike GetChildInfo, this leaves the rows' Parent as it was and hands over the
            // serialized control alongside them.
            return new RuntimeChildrenProviderChildInfoWrapper(Children.ToArray(), ObjectGraphSerializer.Serialize(this));
        }

        #endregion

        #region IChildSurfaceProvider

        public virtual IFormSessionSurface GetSurface(string id)
        {
            // Null when no row has the id.
            return Children.FirstOrDefault(t => t.Id == id);
        }

        public virtual IFormSessionSurface[] GetAllSurfaces()
        {
            return Children.ToArray();
        }

        /// <summary>
        /// The form data of the session reaches every row; each row keeps its own item.
        /// </summary>
        public void UpdateFormData(DataPair[] formData)
        {
            // A null array is treated as empty, which leaves each row with only its own item under
            // "Form Data".
            UpdateSurfaceData((formData ?? new DataPair[0]).ToDictionary());
        }

        /// <summary>
        /// Values a row's surface produced under FORM_DATA_NAME go into that row's item.
        /// </summary>
        public virtual void ProcessSurfaceData(IFormSessionSurface surface, FormDataDictionary formDataDictionary)
        {
            RuntimeChildrenProviderChildInfo childInfo = surface as RuntimeChildrenProviderChildInfo;
            // Only rows of this control that hold an item can take values.
            if (childInfo == null || childInfo.DataInstance == null)
                return;
            foreach (KeyValuePair<string, object> kvp in formDataDictionary)
            {
                // Only members of the item are written: "Form Data.Address.City" sets Address.City
                // on the row's item, while a plain "Form Data" key and keys without the prefix are
                // skipped.
                if (kvp.Key.StartsWith(FORM_DATA_NAME_WITH_DOT))
                    DataUtilities.SetValue(childInfo.DataInstance, kvp.Key.Substring(FORM_DATA_NAME_WITH_DOT.Length), kvp.Value);
            }
            // Runs even when no entry matched.
            childInfo.SetDataInstanceClone();
        }

        /// <summary>
        /// A data name of a row's surface under this control's name: FORM_DATA_NAME (or its
        /// members) maps to DataName.
        /// </summary>
        public virtual string GetDataName(string dataName)
        {
            // Examples with DataName "Orders": "Form Data" becomes "Orders", "Form Data.Total"
            // becomes "Orders.Total", and "Customer" stays "Customer". With no DataName every name
            // is returned unchanged.
            if (string.IsNullOrEmpty(DataName) || dataName == null)
                return dataName;
            if (dataName == FORM_DATA_NAME)
                return DataName;
            if (dataName.StartsWith(FORM_DATA_NAME_WITH_DOT))
                return DataName + "." + dataName.Substring(FORM_DATA_NAME_WITH_DOT.Length);
            return dataName;
        }

        public void UpdateControlsState(string[] hiddenControlIds, string[] disableControlIds)
        {
            // Ids are compared with each row's own component ids, the ones set for that row, not
            // with OriginalComponentId. Both arrays must be non-null.
            foreach (IFormSessionSurface surface in GetAllSurfaces())
            {
                foreach (SilverFormComponentBase component in surface.FormSurface.RootContainer.EnumerateChildrenAndSelf().OfType<SilverFormComponentBase>())
                {
                    // This only hides and disables; components not listed keep their current
                    // state, so nothing is shown or enabled again here.
                    if (hiddenControlIds.Contains(component.ComponentId))
                        component.IsComponentVisible = false;
                    if (disableControlIds.Contains(component.ComponentId))
                        component.IsEnabled = false;
                }
            }
        }

        public virtual string[] GetSurfaceDocumentIds(IDictionary<string, object> formDataDictionary)
        {
            // Empty when there is no designed surface.
            return FormSurface == null ? new string[0] : FormSurfaceHelpers.GetSurfaceDocumentIds(FormSurface, formDataDictionary);
        }

        /// <summary>
        /// Each row gets a copy of the data without this control's own list, plus its item under
        /// FORM_DATA_NAME.
        /// </summary>
        public virtual void UpdateSurfaceData(IDictionary<string, object> surfaceData)
        {
            foreach (RuntimeChildrenProviderChildInfo child in Children)
            {
                // Each row gets its own new dictionary, so setting "Form Data" below changes only
                // that row. Example with DataName "Orders": {Orders, Customer} becomes {Customer,
                // "Form Data": the row's item}.
                child.SurfaceData = surfaceData.Where(pair => pair.Key != DataName).ToDictionary(pair => pair.Key, pair => pair.Value);
                child.SurfaceData[FORM_DATA_NAME] = child.DataInstance;
            }
        }

        /// <summary>
        /// Raises a value change of the rows when the caller says data changed or a control in a
        /// row changed its value since the last check.
        /// </summary>
        public void CheckAndRaiseValueChangedEvent(bool isDataChanged)
        {
            if (isDataChanged || RaiseValueChangedEvent)
            {
                // The flag is cleared first, so a change is reported once even when no listener is
                // attached.
                RaiseValueChangedEvent = false;
                if (ValueChanged != null)
                {
                    // The event carries the items of all rows, in row order, under DataName.
                    ValueChanged(this, new ChildSurfaceValueChangedEventArgs(this,
                        new DataChangedServerEvent(new[] { new DataPair(DataName, Children.Select(c => c.DataInstance).ToArray()) })));
                }
            }
        }

        #endregion

        #region IControlDataToClientDataConverter

        /// <summary>
        /// The rows go to the client under ComponentId; from the client each pair under DataName
        /// holds a row id with the values of that row's controls.
        /// </summary>
        [PropertyHidden]
        public virtual DataPair[] ClientData
        {
            get
            {
                // One pair under the control's ComponentId, or under an empty name when that is
                // null, holding all rows.
                return new DataPair[] { new DataPair(ComponentId ?? "", Children.ToArray()) };
            }
            set
            {
                // Only the pair named DataName is read; without it, nothing is set.
                DataPair rows = value?.FirstOrDefault(t => t.Name == DataName);
                // Its value holds one pair per row, whose Name is the row id and whose value is
                // the pairs for that row's controls.
                foreach (DataPair row in ((object[])rows?.OutputValue)?.Cast<DataPair>().ToArray() ?? new DataPair[0])
                {
                    // Rows with no values, or with an id that matches no current row, are skipped.
                    IFormSessionSurface surface = row.OutputValue == null ? null : GetSurface(row.Name);
                    if (surface == null)
                        continue;
                    DataPair[] rowValues = ((object[])row.OutputValue).Cast<DataPair>().ToArray();
                    foreach (IFormComponent component in surface.FormSurface.RootContainer.EnumerateChildrenAndSelf())
                    {
                        // Nested converters get all of the row's pairs; other components get them
                        // as a form data dictionary.
                        if (component is IControlDataToClientDataConverter converter)
                            converter.ClientData = rowValues;
                        else
                            component.SetControlValue(new FormDataDictionary(rowValues.ToDictionary()));
                    }
                }
            }
        }

        public virtual bool SetServerData(IDictionary<string, object> serverData)
        {
            // Both directions use the same row logic as SetValue and GetValue, so false here means
            // no row changed.
            return SetValue(serverData);
        }

        public IDictionary<string, object> GetServerData()
        {
            return GetValue();
        }

        private string RowsStateKey
        {
            // One key per control, such as "grid1_rows" for ComponentId "grid1".
            get { return ComponentId + "_rows"; }
        }

        /// <summary>
        /// Keeps the row ids. After a reload the rows are built again from the form data, and
        /// take back their ids in order, so the ids the client holds stay valid.
        /// </summary>
        public virtual DataPair[] GetServerStateData()
        {
            return new DataPair[] { new DataPair(RowsStateKey, Children.Select(c => c.Id).ToArray()) };
        }

        public virtual void SetServerStateData(IDictionary<string, object> serverStateData)
        {
            object rowIds;
            // Nothing happens unless an array is stored under the key.
            if (!serverStateData.TryGetValue(RowsStateKey, out rowIds) || !(rowIds is Array))
                return;
            // Items that are not strings are dropped, which moves later ids forward: ["r1", 5,
            // "r3"] gives ["r1", "r3"].
            string[] ids = ((Array)rowIds).OfType<string>().ToArray();
            RuntimeChildrenProviderChildInfo[] rows = Children.ToArray();
            // Ids are matched by position up to the shorter list, so three rows and two ids leave
            // the third row's id as it was.
            for (int i = 0; i < rows.Length && i < ids.Length; i++)
            {
                rows[i].Id = ids[i];
            }
        }

        #endregion

        /// <summary>
        /// The registration of the form this control shows goes with the export.
        /// </summary>
        public virtual IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            // Without a FormId the export adds nothing; otherwise it adds what the ORM returns for
            // that single id.
            if (string.IsNullOrEmpty(FormId))
                return new IORMEntity[0];
            return new DynamicORM().Fetch(typeof(ElementRegistration), new[] { FormId }, false, false);
        }

        /// <summary>
        /// After the form is saved the kept surface is dropped, so it is loaded again.
        /// </summary>
        internal virtual void OnFormSurfaceSave()
        {
            // Both caches are cleared together, so the next snapshot is not taken from the old
            // surface; rows already made keep their own copies.
            formSurface = null;
            serializedFormSurface = null;
        }

        /// <summary>
        /// The interface call lands on the virtual method, so subclasses can change what happens
        /// after a save.
        /// </summary>
        void IOnFormSurfaceSaved.AfterFormSurfaceSaved()
        {
            OnFormSurfaceSave();
        }

        public bool HasRunAtStartup
        {
            get
            {
                // Answers whether anything must run when the form shows; one qualifying rule is
                // enough.
                List<IFormRule> toProcess = new List<IFormRule>();
                string[] outcomes = new[]
                {
                    DEFAULT_OUTCOME_SCENARIO
                };
                // Startup outcome rules count only for "Completed".
                string[] paths = (FormSurface?.RunOutcomeRulesAtStartup ?? new string[0]).Intersect(outcomes).ToArray();
                // Custom rules marked to run on form show always count.
                FormCustomRule[] customRules = (CustomRules ?? new FormCustomRule[0]).Where(r => r.ProcessOnFormShow).ToArray();
                if (paths != null && paths.Length > 0)
                {
                    // If "Completed" runs at startup, rules for all outcomes or naming "Completed"
                    // are added, and Distinct drops the ones already taken.
                    customRules = customRules.Concat((CustomRules ?? new FormCustomRule[0]).Where(r =>
                        r.ProcessOnAllOutcomes || (r.ProcessForOutcomes ?? new string[0]).Any(o => paths.Contains(o)))).Distinct().ToArray();
                }

                toProcess.AddRange(customRules ?? new FormCustomRule[0]);
                // Visibility rules and data flows count only when flagged to run at startup; null
                // data flows are skipped.
                toProcess.AddRange((VisibilityRules ?? new FormVisibilityRule[0]).Where(r => r.RunAtStartup));
                toProcess.AddRange((DataFlows ?? new FormDataFlow[0]).Where(df => df != null && df.RunAtStartup));

                if (toProcess.Count > 0) return true;
                return false;
            }
        }
    }
}
