using NorbeTix.UI.Core.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using TorveNor.Data.ORMapper;
using ZalvoVia.Mvc.Host.Helpers;
using NorbeTix.UI.Forms.Components;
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
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers;
using Newtonsoft.Json;

namespace Welnotec.Components
{
    /// <summary>
    /// Base for user-built form controls: splits outcome scenarios into required, optional and
    /// unused, exposes the page's rules and data flows, and checks required outputs.
    /// </summary>
    public class UserDefinedControlBase : SilverFormComponentBase, IFormController
    {
        protected const string DEFAULT_OUTCOME_SCENARIO = "Completed";
        public const string FORM_DATA_NAME = "Form Data";
        public const string FORM_DATA_NAME_WITH_DOT = FORM_DATA_NAME + ".";
        public const string CURRENT_INSTANCE_ITEM = "CURRENT ITEM";
        private bool isReadOnly;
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
            set
            {
                formSessionInfoId = value;
                OnPropertyChanged("FormSessionInfoID");
            }
        }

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
            if ((events ?? new IDecisionsControlServerEvent[0]).Any(ev => ev != null) && ValueChanged != null)
            {
                ValueChanged(this, new ControlValueChangedEventArgs(this, events));
            }
        }

        [PropertyHidden] [Obsolete("Please use ChildSurface instead of Children")]
        public ConcurrentQueue<RuntimeChildrenProviderChildInfo> Children { get; set; } = new ConcurrentQueue<RuntimeChildrenProviderChildInfo>();
        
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
                // Returning on an equal array stops the recursion with OptionalOnOutputs, whose
                // setter can write back here.
                if (ArrayUtilities.AreEqual(requiredOnOutputs, value)) return;
                requiredOnOutputs = value;
                OnPropertyChanged("RequiredOnOutputs");
                // A scenario can't be both required and optional, so any path now required is
                // removed from the optional list.
                List<string> optionals = new List<string>(optionalOnOutputs ?? new string[0]);
                foreach (string path in requiredOnOutputs ?? new string[0])
                {
                    if (optionals.Contains(path)) optionals.Remove(path);
                }

                // Only writes back when something was removed, so the two setters settle after one
                // round trip instead of looping.
                if ((optionalOnOutputs ?? new string[0]).Length != optionals.Count) OptionalOnOutputs = optionals.ToArray();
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
                // Same guard as RequiredOnOutputs; the two setters call each other and this ends
                // the cycle.
                if (ArrayUtilities.AreEqual(optionalOnOutputs, value)) return;
                optionalOnOutputs = value;
                OnPropertyChanged("OptionalOnOutputs");
                OnPropertyChanged("UseAdditionalOutputProperties");
                // Mirror of the required setter: paths made optional drop out of the required
                // list.
                List<string> optionals = new List<string>(requiredOnOutputs ?? new string[0]);
                foreach (string path in optionalOnOutputs ?? new string[0])
                {
                    if (optionals.Contains(path)) optionals.Remove(path);
                }

                if ((requiredOnOutputs ?? new string[0]).Length != optionals.Count) RequiredOnOutputs = optionals.ToArray();
                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }
        [PropertyClassification(5, "Not Used Outcome Scenarios", new string[] {"Output Data"})]
        [StringList("OutcomePaths", "no outcome paths")]
        public string[] NotUsedOnOutputs
        {
            // Unused means every outcome path that is in neither the required nor the optional
            // list; nothing stores it.
            get
            {
                string[] usedPaths = 
                    (optionalOnOutputs ?? new string[0]).Concat(requiredOnOutputs ?? new string[0]).ToArray();
                // Example: with paths {A, B, C}, required {A} and optional {B}, this yields {C}.
                return (OutcomePaths ?? new string[0]).Where(p => !usedPaths.Contains(p)).ToArray();
            }
            // Setting a path as unused removes it from both the required and optional lists; paths
            // not already in either are ignored.
            set
            {
                List<string> requires = new List<string>(requiredOnOutputs ?? new string[0]);
                List<string> optionals = new List<string>(optionalOnOutputs ?? new string[0]);
                foreach (string path in value ?? new string[0])
                {
                    if (requires.Contains(path)) requires.Remove(path);
                    if (optionals.Contains(path)) optionals.Remove(path);
                }

                if ((requiredOnOutputs ?? new string[0]).Length != requires.Count) RequiredOnOutputs = requires.ToArray();
                if ((optionalOnOutputs ?? new string[0]).Length != optionals.Count) OptionalOnOutputs = optionals.ToArray();
                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        

        /// <summary>
        /// Only the backing fields are read, so loading raises no change events and skips the
        /// cross-list cleanup in the setters.
        /// </summary>
        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            requiredOnOutputs = stream.GetValue<string[]>("RequiredOnOutputs");
            optionalOnOutputs = stream.GetValue<string[]>("OptionalOnOutputs");
        }

        public override void Save(WriteStream stream)
        {
            base.Save(stream);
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
        public virtual string[] GetDataNames()
        {
            return new string[0];
        }

        [ClientOption]
        [PropertyHidden]
        [WritableValue]
        public string RuleInfoJson { get; set; }

        /// <summary>
        /// Maps each root component to its data object; GetValidationIssues uses that object as the
        /// "Form Data" when one is present.
        /// </summary>
        protected Dictionary<IFormComponent, object> rootComponents = new Dictionary<IFormComponent, object>();

        public Dictionary<IFormComponent, object> RootComponents
        {
            get { return rootComponents; }
        }

        private SilverlightPageViewModel model = null;

        public DataPair[] FormCollection { get; set; }
        public string ParentFormId { get; set; }
        public string ParentFormInstanceId { get; set; }

        /// <summary>
        /// Null or empty id takes every root; otherwise only the root whose ComponentId matches is
        /// used.
        /// </summary>
        public IEnumerable<SilverFormComponentBase> GetComponents(string controllerComponentItemId = null)
        {
            Stack<SilverFormComponentBase> components = new Stack<SilverFormComponentBase>();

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

            // A stack is returned, so enumeration yields components in the reverse order they were
            // pushed.
            return components;
        }

        public string[] PossibleOutcomeNames
        {
            get { return new[]
            {
                DEFAULT_OUTCOME_SCENARIO
            }; }
        }
        public virtual FormCustomRule[] CustomRules
        {
            get { return PageViewModel?.CustomRules; }
        }

        public virtual FormDataFlow[] DataFlows
        {
            get { return PageViewModel?.DataFlows; }
        }

        public virtual FormVisibilityRule[] VisibilityRules
        {
            get { return PageViewModel?.VisibilityRules; }
        }
        
        public virtual FormOutcomeRuleGroup[] OutcomeRuleGroups
        {
            get { return PageViewModel?.OutcomeRuleGroups; }
        }
        /// <summary>
        /// Builds a fresh list on every read with one timer for each auto-run data flow; empty when
        /// there are no flows.
        /// </summary>
        public List<DataFlowTimerFacade> DataFlowTimers
        {
            get
            {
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

        public SilverlightPageViewModel PageViewModel
        {
            get
            {
                // Loaded from the cache once and then kept; while FormId is empty it stays null,
                // and the rule getters then return null.
                if(model == null && !string.IsNullOrEmpty(FormId)) model = UserDataCache.GetModelValue(FormId);
                return model;
            }
        }

        [ClientOption]
        public IFormRuleInfo[] RuleInfo
        {
            // Order is custom rules, then visibility rules by descending Behavior, then data
            // flows, then outcome groups.
            get
            {
                List<IFormRule> toProcess = new List<IFormRule>();
                toProcess.AddRange(CustomRules ?? new FormCustomRule[0]);
                toProcess.AddRange((VisibilityRules ?? new FormVisibilityRule[0]).OrderByDescending(s => s.Behavior));
                toProcess.AddRange(DataFlows ?? new FormDataFlow[0]);
                toProcess.AddRange(OutcomeRuleGroups ?? new FormOutcomeRuleGroup[0]);

                IFormRuleInfo[] ruleInfos = toProcess.Select(FormRuleInfoFactory.GetRuleInfo).ToArray();
                return ruleInfos;
            }
        }

        [ClientOption]
        public KeyTriggerDefinition[] SurfaceKeyTriggers
        {
            get
            {
                // Unlike PageViewModel this reads the cache on every call and doesn't keep the
                // model.
                if (String.IsNullOrEmpty(FormId)) return new KeyTriggerDefinition[0];
                SilverlightPageViewModel pageViewModel = UserDataCache.GetModelValue(FormId);
                return pageViewModel.KeyTriggers ?? new KeyTriggerDefinition[0];
            }
        }

        public void FillOutcomePaths()
        {
            
        }

        public const string OUTCOMESCENARIO_NAME = "Completed";

        public virtual SilverFormEvent[] ConvertEvents(SilverFormEvent[] events, string controllerComponentItemId)
        {
            return events;
        }

        /// <summary>
        /// Checks each visible data producer under the surface's root: every non-nullable output of
        /// the "Completed" scenario must have a non-null value in the form data.
        /// </summary>
        public virtual Dictionary<SilverFormComponentBase, ValidationIssue[]> GetValidationIssues(BaseFormRunSurface surface)
        {
            Dictionary<SilverFormComponentBase, ValidationIssue[]> wholeValidationIssues =
                new Dictionary<SilverFormComponentBase, ValidationIssue[]>();

            KeyValuePair<IFormComponent, object> rootComponent = rootComponents.Where(s => s.Key.ComponentId == surface.ControllerComponentItemId).FirstOrDefault();

            IDictionary<string, object> formData = surface.ParentFormSurface.CurrentFormData;

            // A root with a data object is checked against that object under "Form Data" instead
            // of the parent form's current data.
            if (rootComponent.Value != null)
            {
                formData = new FormDataDictionary(
                    new Dictionary<string, object>() { { "Form Data", rootComponent.Value } });
            }

            var components = GetComponents(surface.ControllerComponentItemId)
            .Where(cmp => cmp is ISilverFormDataProducer && BaseFormRunSurface.IsFormComponentAndParentVisible(cmp, surface.ParentFormSurface.FormCollection)); ;
            if (components != null && components.Count() > 0)
            {
                foreach (SilverFormComponentBase component in components)
                {
                    if (!wholeValidationIssues.ContainsKey(component))
                    {
                        // Every checked component gets an entry, empty if it has no issues, so the
                        // UI refresh below can clear old errors.
                        wholeValidationIssues[component] = new ValidationIssue[0];
                    }
                    ISilverFormDataProducer producer = component as ISilverFormDataProducer;

                    OutcomeScenarioData successOutcome = (producer.OutcomeScenarios ?? new OutcomeScenarioData[0])
                        .FirstOrDefault(item => item.ExitPointName == DEFAULT_OUTCOME_SCENARIO);
                    if (successOutcome != null)
                    {
                        foreach (DataDescription description in successOutcome.OutputData)
                        {
                            if (!description.CanBeNull && (!formData.ContainsKey(description.Name) || formData[description.Name] == null))
                            {
                                string message = String.Format(TranslationServiceHelper.GetMyTranslatedText("'{0}' must be specified"),
                                    (description.Name ?? ""));

                                wholeValidationIssues[component] = wholeValidationIssues[component].Concat(
                                    new ValidationIssue[] {new ValidationIssue(
                                    producer,
                                message, "")}).ToArray();
                            }
                        }
                    }
                    if(producer != null && producer is IRuntimeValidationProvider) 
                    {
                        ValidationIssue[] runtimeIssues = ((IRuntimeValidationProvider) producer).GetRuntimeValidationIssues();
                        if(runtimeIssues.IsNotEmpty())
                        {
                            wholeValidationIssues[component] = wholeValidationIssues[component].Concat(runtimeIssues).ToArray();
                        }
                        
                    }
                    // Runs for every checked component, including those with no issues.
                    surface.RefreshValidationUI(component, wholeValidationIssues[component]);
                }
            }
            return wholeValidationIssues;
        }

        protected void AddChildFormSurface(string controllerItemId)
        {
            if (BaseFormRunSurface.CurrentSurface != null)
            {
                FormController.AddChildFormSurface(FormId, BaseFormRunSurface.CurrentSurface, this, controllerItemId);
            }
        }

        /// <summary>
        /// True if anything would run when the form is shown: show-time custom rules, visibility
        /// rules and data flows flagged to run at startup, or outcome rules that run at startup for
        /// "Completed".
        /// </summary>
        public bool HasRunAtStartup
        {
            get
            {
                List<IFormRule> toProcess = new List<IFormRule>();
                string[] outcomes = new[]
                {
                    DEFAULT_OUTCOME_SCENARIO
                };
                string[] paths = (PageViewModel?.RunOutcomeRulesAtStartup ?? new string[0]).Intersect(outcomes).ToArray();
                FormCustomRule[] customRules = (CustomRules ?? new FormCustomRule[0]).Where(r => r.ProcessOnFormShow).ToArray();
                if (paths != null && paths.Length > 0)
                {
                    // Distinct drops rules already picked because they process on form show.
                    customRules = customRules.Concat((CustomRules ?? new FormCustomRule[0]).Where(r =>
                        r.ProcessOnAllOutcomes || (r.ProcessForOutcomes ?? new string[0]).Any(o => paths.Contains(o)))).Distinct().ToArray();
                }

                toProcess.AddRange(customRules ?? new FormCustomRule[0]);
                toProcess.AddRange((VisibilityRules ?? new FormVisibilityRule[0]).Where(r => r.RunAtStartup));
                toProcess.AddRange((DataFlows ?? new FormDataFlow[0]).Where(df => df != null && df.RunAtStartup));

                if (toProcess.Count > 0) return true;
                return false;
            }
        }
    }
}
