using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Form;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Helpers.Silverdark.Designers.Forms.Runtime;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Client;
using TorveNor.ServiceLayer.Services.Client.Event;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Messaging;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor.ServiceLayer.Utilities;

namespace ZalvoVia.Mvc.Host.Helpers
{
    /// <summary>
    /// A run-time view of a view model representation of a forms.
    /// </summary>
    [Writable]
    public class BaseFormRunSurface
    {

        /// <summary>
        /// Static property that can be thread-local and used to access the current surface
        /// Useful when running RunTimeValidation code (can get at the 'currentsurface')
        /// </summary>
        [ThreadStatic]
        internal static BaseFormRunSurface CurrentSurface = null;

        /// <summary>
        /// Constructor for Root Flow Login Form.
        /// </summary>
        public BaseFormRunSurface(SilverlightPageViewModel root)
        {
            // FormObject must be assigned first because GetComponents reads FormObject.Root. Every
            // component reachable from the root is sorted into the consumer and producer lists,
            // which are used whenever no controller component is set. Each component's Surface is
            // pointed at the root view model.
            FormObject = root;
            InputData = FormObject.InputData;

            // Starts with an empty button history. ProcessFormRules passes its contents to rules
            // under the key "___postbackButtons".
            postbackButtonsHistory = new List<string>();
            SurfaceValidationSetting = new FormSurfaceValidationSetting(root.FormValidationSetting);
            foreach (var component in GetComponents())
            {
                AddAsConsumerOrProducer(component);
                component.Surface = root;
            }

            // Only data flows marked AutoRun get a timer facade. CheckRulesToBeRun later matches
            // an event name against a timer's Key and runs that timer's DataFlow. A null DataFlows
            // array leaves the list empty rather than null.
            DataFlowTimers = new List<DataFlowTimerFacade>();
            if (FormObject.DataFlows != null)
            {
                foreach (var formDataFlow in FormObject.DataFlows.Where(formDataFlow => formDataFlow.AutoRun))
                {
                    DataFlowTimers.Add(new DataFlowTimerFacade(formDataFlow));
                }
            }
        }


        /// <summary>
        /// Leaves FormObject, DataFlowTimers, InputData and SurfaceValidationSetting null and the
        /// producer and consumer lists empty. Callers fill these members before calling
        /// GetComponents or running rules.
        /// </summary>
        public BaseFormRunSurface()
        {
        }

        [WritableValue]
        public FormInputDataDescription[] InputData { get; set; }

        /// <summary>
        /// The private backing property carries the field-level Writable attribute. Code that reads
        /// formCollection directly bypasses the public setter and its tracking-id updates.
        /// </summary>
        [field: Writable()]
        private FormCollection formCollection { get; set; }


        /// <summary>
        /// Used by CheckRulesToBeRun only when no controller component is set; otherwise the
        /// controller's DataFlowTimers are used.
        /// </summary>
        public List<DataFlowTimerFacade> DataFlowTimers { get; set; }


        [WritableValue]
        public SilverlightPageViewModel FormObject { get; set; }


        /// <summary>
        /// The client is registered for this event id before non-blocking handlers start, and the
        /// same id is broadcast once they finish.
        /// </summary>
        public string ProcessingInBackgroundEventId { get; set; }

        /// <summary>
        /// Style Sheet Id for the Top Level Form
        /// </summary>
        public string FormStyle { get; set; }

        /// <summary>
        /// When set, its CurrentFormData fills keys missing from rule data in ProcessFormRules, and
        /// SelectPath marks it as submitted with the same instruction.
        /// </summary>
        public BaseFormRunSurface ParentFormSurface { get; set; }

        /// <summary>
        /// Allows the surface to disable judging.
        /// </summary>
        public FormSurfaceValidationSetting SurfaceValidationSetting { get; set; }

        /// <summary>
        /// The _ISilverFormController instance of the component that contains the user controlled form.
        /// </summary>
        public NorbeTix.UI.Core.FormDesignerModel.IFormController FormControllerComponent;

        /// <summary>
        /// Both ids are written only by the FormCollection setter and are passed to rule execution
        /// and to ProcessForm. They stay null until a collection is assigned.
        /// </summary>
        public string flowTrackingId;
        public string stepTrackingId;

        public FormCollection FormCollection
        {
            get
            {
                return formCollection;
            }

            set
            {
                formCollection = value;
                // The tracking ids and the form instance id come from the posted collection
                // through FormController helpers. FormIssues.FormInstanceId therefore follows
                // whichever collection was assigned last, including assignments from a parent
                // surface in SelectPath.
                flowTrackingId = FormController.GetInstanceSpecificValueFromFormCollection(value, "_flowTrackingId_");
                stepTrackingId = FormController.GetInstanceSpecificValueFromFormCollection(value, "_flowStepTrackingId_");
                this.FormIssues.FormInstanceId = FormController.GetInstanceIdFromCollection(value);
            }
        }

        /// <summary>
        /// The ID of the Item Used to Generate the Collection View Model is using that representation. Null if the form is using the FormObject representation.
        /// </summary>
        public string ControllerComponentItemId { get; set; }

        /// <summary>
        /// With a controller, each read asks it for the components of ControllerComponentItemId and
        /// builds a new filtered list. Without a controller, each read returns the same list
        /// instance filled in the constructor.
        /// </summary>
        public List<ISilverFormDataProducer> GetProducers
        {
            get
            {
                if (FormControllerComponent != null)
                {
                    return FormControllerComponent.GetComponents(ControllerComponentItemId).Where(s => s is ISilverFormDataProducer).OfType<ISilverFormDataProducer>().ToList();
                }
                return currentFormDataProducers;
            }
        }

        /// <summary>
        /// Resolves consumers the same way as GetProducers: a fresh list from the controller's
        /// components for the current item, or the constructor-filled list otherwise.
        /// </summary>
        public List<ISilverFormDataConsumer> GetConsumers
        {
            get
            {
                if (FormControllerComponent != null)
                {
                    return FormControllerComponent.GetComponents(ControllerComponentItemId).Where(s => s is ISilverFormDataConsumer).OfType<ISilverFormDataConsumer>().ToList();
                }
                return currentFormDataConsumers;
            }
        }

        /// <summary>
        /// Each rule getter returns a new list, empty when the source array is null. The rules come
        /// from the controller when one is set, otherwise from FormObject. Some callers read
        /// FormObject.CustomRules directly instead of using these getters.
        /// </summary>
        public List<FormVisibilityRule> GetVisibilityRules
        {
            get
            {
                if (FormControllerComponent != null)
                {
                    return (FormControllerComponent.VisibilityRules ?? new FormVisibilityRule[0]).ToList();
                }
                return (FormObject.VisibilityRules ?? new FormVisibilityRule[0]).ToList();
            }
        }

        public List<FormDataFlow> GetDataFlows
        {
            get
            {
                if (FormControllerComponent != null)
                {
                    return (FormControllerComponent.DataFlows ?? new FormDataFlow[0]).ToList();
                }
                return (FormObject.DataFlows ?? new FormDataFlow[0]).ToList();
            }
        }

        public List<FormCustomRule> GetCustomRules
        {
            get
            {
                if (FormControllerComponent != null)
                {
                    return (FormControllerComponent.CustomRules ?? new FormCustomRule[0]).ToList();
                }

                return (FormObject.CustomRules ?? new FormCustomRule[0]).ToList();
            }
        }

        /// <summary>
        /// Goes through the property setter, so the tracking ids and FormIssues.FormInstanceId are
        /// refreshed along with the collection.
        /// </summary>
        public void UpdateFormCollection(FormCollection formCollection)
        {
            FormCollection = formCollection;
        }


        /// <summary>
        /// These lists are filled once in the constructor and never cleared. They serve
        /// GetProducers and GetConsumers when no controller is set, and SelectPath reads the
        /// producer list directly.
        /// </summary>
        private readonly List<ISilverFormDataConsumer> currentFormDataConsumers = new List<ISilverFormDataConsumer>();
        private readonly List<ISilverFormDataProducer> currentFormDataProducers = new List<ISilverFormDataProducer>();

        /// <summary>
        /// A component that implements both interfaces is added to both lists.
        /// </summary>
        private void AddAsConsumerOrProducer(SilverFormComponentBase component)
        {
            if (component is ISilverFormDataConsumer)
                currentFormDataConsumers.Add((ISilverFormDataConsumer)component);
            if (component is ISilverFormDataProducer)
                currentFormDataProducers.Add((ISilverFormDataProducer)component);
        }

        /// <summary>
        /// Walks the tree depth-first with an explicit stack and yields each node lazily, so every
        /// enumeration re-reads the current tree. Children are pushed in order and popped in
        /// reverse. For example, a root with children A then B yields root, then B and its
        /// descendants, then A and its descendants. Null entries are skipped, and a null root
        /// yields nothing.
        /// </summary>
        public IEnumerable<SilverFormComponentBase> GetComponents()
        {
            var components = new Stack<SilverFormComponentBase>();

            if (FormObject.Root != null)
            {
                components.Push(FormObject.Root);
            }

            while (components.Count > 0)
            {
                var component = components.Pop();

                if (component == null)
                {
                    continue;
                }

                yield return component;

                if (component is IFormContainer)
                {
                    foreach (var child in ((IFormContainer)component).Children)
                    {
                        components.Push(child);
                    }
                }
            }
        }

        /// <summary>
        /// This is the per-surface result sent back to the client. It holds custom validation
        /// messages keyed by component id, visibility and enable states, the consume-data bag,
        /// submission and background-processing flags, and the instance id.
        /// </summary>
        public FormIssues FormIssues = new FormIssues();

        /// <summary>
        /// Custom-rule handlers are cached under "RuleName-RuleId" for expression rules, or
        /// "RuleName-FlowId" otherwise. Reusing them across calls keeps their issues available to
        /// GetComponentCutomValidations, RefreshValidationUI and SelectPath.
        /// </summary>
        internal SyncDictionary<string, ValidationRuleHandler> validationRuleHandlers = new SyncDictionary<string, ValidationRuleHandler>();

        /// <summary>
        /// Built on the first UpdateVisibilityRules call. It maps each rule name to the rule and
        /// its latest result. The two component dictionaries map a component name to the rule names
        /// that affect it, split by show/hide or enable/disable behavior.
        /// </summary>
        internal Dictionary<string, Tuple<FormVisibilityRule, bool>> visibilityRulesCache = null;
        internal Dictionary<string, List<string>> componentVisibilityRules = null;
        internal Dictionary<string, List<string>> componentEnableRules = null;

        /// <summary>
        /// SelectPath sets this flag. Once it is true, CheckRulesToBeRun returns null immediately.
        /// </summary>
        public bool IsFormSumbit = false;

        public FlowExecutionStateInstruction SubmitInstruction = null;


        public void RunStartupValidation()
        {
            // Only outcome paths that are both listed in RunOutcomeRulesAtStartup and offered by
            // some component or the controller are checked. For example, startup
            // ["Submit","Cancel"] with available ["Submit","Back"] validates the producers for
            // ["Submit"] only. An empty intersection does nothing.
            var involvedOutcomePaths = (FormObject.RunOutcomeRulesAtStartup ?? new string[0])
                .Intersect(GetOutcomePaths()).ToArray();

            if (involvedOutcomePaths == null || involvedOutcomePaths.Length == 0)
                return;
            UpdateComponentsValidation(GetProducers.OfType<SilverFormComponentBase>(), involvedOutcomePaths);
        }

        string[] cachedOutcomePaths = null;
        /// <summary>
        /// Used only to guard the reset of FormIssues.ConsumeDataBag in CheckRulesToBeRun.
        /// </summary>
        private object lockobj = new object();

        /// <summary>
        /// Recomputes on every call from the surface's own component tree, even when a controller
        /// is set, and adds the controller's PossibleOutcomeNames. Null name lists count as empty,
        /// and Union and Distinct leave each name once. The result is stored in cachedOutcomePaths
        /// and also returned.
        /// </summary>
        public string[] GetOutcomePaths()
        {
            cachedOutcomePaths = GetComponents().OfType<ISilverFormOutcomePathProvider>()
            .Select(pp => pp.PossibleOutcomeNames ?? new string[0])
            .ExpandLists()
            .Union(FormControllerComponent?.PossibleOutcomeNames ?? new string[0])
            .Distinct()
            .ToArray();
            return cachedOutcomePaths;
        }

        /// <summary>
        /// This is the event entry point. Each RunRuleObject either describes one component's
        /// comma-separated events, or asks for every startup rule through RunAllRule. Matching
        /// rules are paired with the object that triggered them and resolved to handlers. Only the
        /// producers whose outputs the handlers need are gathered, and the rules are then
        /// processed. The result carries component keys the client should treat as blocking, the
        /// surface's FormIssues, and the dependent controls whose FormDataChanged asked for a
        /// client call.
        /// </summary>
        public RunRulesResult CheckRulesToBeRun(params RunRuleObject[] runRuleObjects)
        {
            if (IsFormSumbit == true)
            {
                return null;
            }

            // Path validation displays are rebuilt from the cached handlers before any rule runs,
            // so outcome components start this call showing only the issues those handlers already
            // hold.
            ClearPathValidations();

            if (FormObject == null)
            {
                throw new Exception("FormObject is Null");
            }

            var root = FormObject.Root;

            if (root == null)
            {
                throw new Exception("Model Root is Null");
            }

            // A new bag per call means the consume-data results reported are only those added
            // during this run, by UpdateDataFlowsData.
            lock (lockobj)
            {
                FormIssues.ConsumeDataBag = new ConcurrentBag<ConsumeDataExecutionList>();
            }

            if (FormIssues == null)
            {
                throw new Exception("Form Issues is Null");
            }

            if (FormIssues.ConsumeDataBag == null)
            {
                throw new Exception("Consume Data Execution List is Null");
            }

            var rulesToRun = new List<IFormRule>();
            var originalRuleRuleObjectsList = new List<Tuple<RunRuleObject, IFormRule>>();
            List<FormDataChangedControls> formDataChangedControls = new List<FormDataChangedControls>();

            var componentKeys = new List<string>();

            if (runRuleObjects == null)
            {
                throw new Exception("Run Rule Objects List is Null");
            }

            foreach (var ruleObject in runRuleObjects)
            {
                // Events is a comma-separated list that is not trimmed, so "Value Changed,Exit"
                // gives two events but "Value Changed, Exit" gives a second name of " Exit". A
                // null Events string becomes a single event with an empty name.
                var events = GetFormEvents((ruleObject.Events ?? "").Split(','));
                if (!ruleObject.RunAllRule)
                {
                    SilverFormComponentBase component = null;

                    // With an empty ComponentId, component stays null. In that case
                    // OnComponentValueChanged does nothing, eventKeys is empty and the
                    // dependent-data section is skipped.
                    if (!string.IsNullOrEmpty(ruleObject.ComponentId))
                    {
                        if (FormControllerComponent != null)
                        {
                            // In controller mode, the component is looked up among the
                            // controller's components for the current item. The controller's
                            // ValueObject is set to that item id, and the controller converts the
                            // event list for that item before rules are matched.
                            component = FormControllerComponent.GetComponents(this.ControllerComponentItemId).FirstOrDefault(c => c.ComponentId == ruleObject.ComponentId);
                            (FormControllerComponent as SilverFormComponentBase).ValueObject = this.ControllerComponentItemId;
                            events = FormControllerComponent.ConvertEvents(events, this.ControllerComponentItemId);
                        }
                        else
                        {
                            FormControllerComponent = null;
                            component = root.GetChildren<SilverFormComponentBase>().FirstOrDefault(c => c.ComponentId == ruleObject.ComponentId);
                        }
                    }

                    ISilverFormDataProducer dp = component as ISilverFormDataProducer;

                    #region Addding Custom Rule
                        // Named rules from a runtime-validation component are put in rulesToRun,
                        // which the loop below uses only to skip duplicates. Handlers are built
                        // only for pairs recorded in originalRuleRuleObjectsList.
                        if (component is IRuntimeValidationRulesProvider)
                        {
                            var ruleNames = ((IRuntimeValidationRulesProvider)component).RunCustomRulesOnValueChange ?? new string[0];
                            var componentRules = (FormObject.CustomRules ?? new FormCustomRule[0])
                                .Where(r => r != null && ruleNames.Contains(r.RuleName))
                                .ToArray();

                            rulesToRun.AddRange(componentRules);
                        }
                    #endregion

                    // This is true when any event is something other than Click, Exit, Enter or
                    // SelectionChanged. For example, "Exit" alone gives false and "Value Changed"
                    // gives true. It decides whether the component is revalidated and whether
                    // data-input rules are considered.
                    bool componentHasValueChangedEvent = events.Any(a => a.Name != SilverFormEvents.Click.Name && a.Name != SilverFormEvents.Exit.Name && a.Name != SilverFormEvents.Enter.Name && a.Name != SilverFormEvents.SelectionChanged.Name);
                    if (componentHasValueChangedEvent)
                    {
                        //Update the component vaidation.
                        OnComponentValueChanged(component);
                        componentKeys.Add(ruleObject.ComponentId + ruleObject.Events);
                    }

                    //Add Dynamic Rules.
                    var componentRulesToRun = new List<IFormRule>();
                    // Candidate rules are gathered in a fixed order: custom rules, visibility
                    // rules ordered by descending Behavior, data flows, then FormObject's outcome
                    // rule groups.
                    componentRulesToRun.AddRange(this.GetCustomRules);
                    componentRulesToRun.AddRange(this.GetVisibilityRules.OrderByDescending(s => s.Behavior));
                    componentRulesToRun.AddRange(this.GetDataFlows);
                    componentRulesToRun.AddRange(FormObject.OutcomeRuleGroups ?? new FormOutcomeRuleGroup[0]);

                    // Lists the data names this component produces across all its outcome
                    // scenarios. The list is filled only when the component is a producer and at
                    // least one event carries the ValueChanged flag. For example, scenarios
                    // outputting ["Amount","Currency"] and ["Amount"] give ["Amount","Currency"].
                    string[] outcomeDataNames = (dp == null || events.All(ev => !ev.ValueChanged))
                        ? new string[0]
                        : (dp.OutcomeScenarios ?? new OutcomeScenarioData[0]).Select(os => os.OutputData ?? new DataDescription[0])
                                             .ExpandLists()
                                             .Where(dd => dd != null && !string.IsNullOrWhiteSpace(dd.Name))
                                             .Select(dd => dd.Name)
                                             .Distinct()
                                             .ToArray();

                    // Builds one "Name : Event" key per event plus the bare component name, and
                    // rule triggers are compared against these keys. For example, component
                    // "Total" with events Click and Exit gives "Total : Click", "Total : Exit" and
                    // "Total".
                    string[] eventKeys = component == null || string.IsNullOrWhiteSpace(component.ComponentName)
                            ? new string[0]
                            : (events ?? new SilverFormEvent[0]).Select(e => string.Format("{0} : {1}", component.ComponentName, e.Name))
                                    .Union(new[] { component.ComponentName })
                                    .ToArray();

                    foreach (var formRule in componentRulesToRun)
                    {
                        // For custom rules that execute a flow, FlowId stands in as the
                        // identifier. Rules with no identifier, and rules already placed in
                        // rulesToRun, are skipped.
                        var ruleId = formRule.RuleId;
                        if (formRule is FormCustomRule)
                        {
                            var customRule = formRule as FormCustomRule;
                            if (customRule.ValidationSource == FormValidationSource.ExecuteFlow)
                            {
                                ruleId = customRule.FlowId;
                            }
                        }
                        if (formRule == null || string.IsNullOrWhiteSpace(ruleId) || rulesToRun.Contains(formRule))
                            continue;

                        // A rule runs when one of its Triggers equals an event key, or, for data
                        // flows and custom rules, when a custom trigger is a substring of any
                        // event name. For example, custom trigger "Row" matches both "Row Added"
                        // and "Row Removed". Otherwise, on a value change, the rule runs when a
                        // Data input marked RunOnValueChanged names data this component outputs.
                        bool shouldRunRule = false;

                        // Standard event or custom trigger is set. MUST run.
                        if ((formRule.Triggers ?? new string[0])
                            .Any(t => eventKeys.Contains(t))
                            || (formRule is FormDataFlow &&
                              ((formRule as FormDataFlow).CustomTriggers ?? new string[0])
                                .Any(s => events.Any(x => x.Name.Contains(s)))
                            )
                        ||
                        ((formRule is FormCustomRule) &&
                                ((formRule as FormCustomRule).CustomTriggers ?? new string[0])
                                .Any(s => events.Any(x => x.Name.Contains(s)))
                            )
                        )
                        {
                            shouldRunRule = true;
                        }
                        else if (componentHasValueChangedEvent)
                        {
                            //if component is data producer and is in one of the relevent custom rules, then also use this rule.
                            if ((formRule.RuleInputs ?? new FormCustomRuleInput[0]).Any(r => r != null && r.InputType == FormCustomRuleInputType.Data && r.RunOnValueChanged && outcomeDataNames.Contains(r.FormDataName)))
                            {
                                shouldRunRule = true;
                            }
                        }

                        if (shouldRunRule == true)
                        {
                            // Each accepted rule is paired with the RunRuleObject that triggered
                            // it, so a blocking handler can later add that object's component key.
                            rulesToRun.Add(formRule);
                            originalRuleRuleObjectsList.Add(new Tuple<RunRuleObject, IFormRule>(ruleObject, formRule));
                        }
                    }

                    #region Adding Instant Data Flow.
                        // Timers come from the controller when one is set. Only the first timer
                        // whose Key equals one of the event names is added, so each RunRuleObject
                        // contributes at most one instant data flow.
                        var eventTimers = this.FormControllerComponent != null ? FormControllerComponent.DataFlowTimers : this.DataFlowTimers;

                        if (events != null && eventTimers.Any())
                        {
                            var dataFlowTimer = eventTimers.FirstOrDefault(t => events.Any(s => s.Name == t.Key));
                            if (dataFlowTimer != null)
                            {
                                rulesToRun.Add(dataFlowTimer.DataFlow);
                                originalRuleRuleObjectsList.Add(new Tuple<RunRuleObject, IFormRule>(ruleObject, dataFlowTimer.DataFlow));
                            }
                        }
                    #endregion

                    #region Run OnDataChange
                        // Collects every output data name of the producer, whatever the events, in
                        // first-seen order without repeats. These names are the changed names
                        // passed to dependent components.
                        var uniqueProducerNames = new List<string>();
                        if (dp != null)
                        {
                            foreach (var ctx in dp.OutcomeScenarios ?? new OutcomeScenarioData[0])
                            {
                                foreach (var dfd in ctx.OutputData ?? new DataDescription[0])
                                {
                                    if (!uniqueProducerNames.Contains(dfd.Name))
                                        uniqueProducerNames.Add(dfd.Name);
                                }
                            }
                        }
                        var changedProducerNames = uniqueProducerNames.ToArray();

                        // Dependent components come from the controller's current item or from the
                        // root's children. Form data from all non-async producers is computed
                        // once, and only when at least one dependent component exists.
                        var involvedDataConsumers = this.FormControllerComponent != null
                                                                ? this.FormControllerComponent.GetComponents(this.ControllerComponentItemId).Where(s => s is IDataDependentComponent).OfType<IDataDependentComponent>()
                                                                : root.GetChildren<IDataDependentComponent>();
                        Dictionary<string, object> formData = null;
                        if (involvedDataConsumers != null && involvedDataConsumers.Count() > 0)
                        {
                            formData = GetFormData(this.GetProducers.Where(p => !(p is ISilverFormAsyncDataProducer)));
                        }

                        if (component != null)
                        {
                            foreach (var dataComponent in involvedDataConsumers)
                            {
                                if (dataComponent == null)
                                {
                                    continue;
                                }

                                // The component that raised the event is not notified about its
                                // own change.
                                if ((dataComponent as SilverFormComponentBase).ComponentId == component.ComponentId)
                                {
                                    continue;
                                }

                                // Each dependent component gets the computed form data and its own
                                // copy of CurrentFormData. RunFormDataChanged is reset before the
                                // call, so only components that set it during FormDataChanged are
                                // reported, together with their parameter.
                                dataComponent.Data = new DataDependentComponentHelper() { FormData = formData, CurrentFormData = this.CurrentFormData.ToDictionary(entry => entry.Key, entry => entry.Value) };
                                dataComponent.RunFormDataChanged = false;
                                dataComponent.FormDataChanged(changedProducerNames, this.formCollection);
                                if (dataComponent.RunFormDataChanged)
                                {
                                    formDataChangedControls.Add(new FormDataChangedControls { ComponentId = ((SilverFormComponentBase)dataComponent).ComponentId, FunctionParameter = dataComponent.FormDataChangedParameter });
                                }
                            }
                        }
                    #endregion
                }
                else
                {
                    // In run-all mode, custom rules flagged ProcessOnFormShow run first. When
                    // startup outcome paths intersect the available ones, rules for all outcomes
                    // or for an intersecting outcome are added too, and duplicates are removed by
                    // reference. For example, with startup path "Submit", a rule whose
                    // ProcessForOutcomes is ["Submit"] is added.
                    var pathOutcomes = this.GetOutcomePaths();
                    var involvedOutcomePaths = (FormObject.RunOutcomeRulesAtStartup ?? new string[0])
                            .Intersect(pathOutcomes).ToArray();

                    var rules = (FormObject.CustomRules ?? new FormCustomRule[0]).Where(r => r.ProcessOnFormShow).ToArray();
                    if (involvedOutcomePaths != null && involvedOutcomePaths.Length > 0)
                    {
                        rules = rules
                            .Concat((FormObject.CustomRules ?? new FormCustomRule[0])
                            .Where(r => r.ProcessOnAllOutcomes || (r.ProcessForOutcomes ?? new string[0]).Any(o => involvedOutcomePaths.Contains(o))))
                            .Distinct()
                            .ToArray();
                    }

                    rulesToRun.AddRange(rules ?? new FormCustomRule[0]);
                    originalRuleRuleObjectsList.AddRange(rules.Select(rule => new Tuple<RunRuleObject, IFormRule>(ruleObject, rule)));

                    //Add show visibility
                    rulesToRun.AddRange(this.GetVisibilityRules.Where(df => df != null && df.RunAtStartup));
                    originalRuleRuleObjectsList.AddRange(this.GetVisibilityRules
                                                            .Where(df => df != null && df.RunAtStartup)
                                                            .Select(rule => new Tuple<RunRuleObject, IFormRule>(ruleObject, rule)));

                    rulesToRun.AddRange(this.GetDataFlows.Where(df => df != null && df.RunAtStartup));
                    originalRuleRuleObjectsList.AddRange(this.GetDataFlows
                                                            .Where(df => df != null && df.RunAtStartup)
                                                            .Select(rule => new Tuple<RunRuleObject, IFormRule>(ruleObject, rule)));

                }
            }

            // For custom rules, a cached handler is reused so its issues persist between calls. On
            // first use, the factory's handler is cached only if it is a ValidationRuleHandler.
            // For example, rule "AgeCheck" with RuleId "r1" is cached as "AgeCheck-r1". Other rule
            // types get a new handler on every call. A blocking handler adds its triggering
            // component key once.
            var handlers = originalRuleRuleObjectsList.Select(r =>
            {
                IFormRuleHandler handler = null;

                if (r.Item2 is FormCustomRule)
                {
                    var customRule = r.Item2 as FormCustomRule;
                    var ruleId = string.Format("{0}-{1}", customRule.RuleName, (customRule.ValidationSource == FormValidationSource.EvaluateExpression ? customRule.RuleId : customRule.FlowId));

                    if (!validationRuleHandlers.ContainsKey(ruleId))
                    {
                        var h = FormRuleHandlerFactory.GetHandler(r.Item2);
                        if (h is ValidationRuleHandler)
                        {
                            validationRuleHandlers.Add(ruleId, h as ValidationRuleHandler);
                        }
                        handler = h;
                    }
                    else
                        handler = validationRuleHandlers[ruleId];
                }
                else
                {
                    handler = FormRuleHandlerFactory.GetHandler(r.Item2);
                }

                if (handler != null && handler.IsBlocking)
                {
                    var componentKey = (r.Item1.ComponentId + r.Item1.Events);
                    if (!componentKeys.Contains(componentKey))
                        componentKeys.Add(componentKey);
                }

                return handler;
            }).ToArray();

            var result = new RunRulesResult();
            result.ComponentKeys = componentKeys.ToArray();
            // Required inputs are the union of all handler inputs, deduplicated with
            // FormCustomRuleInputDataComparer. Only the producers whose outcome scenarios output a
            // required Data name are gathered. When no Data inputs are needed, the empty list
            // later makes GetFormData fall back to every producer.
            var requiredInputs = handlers.Select(h => h.Inputs).Where(i => i != null && i.Length > 0).ExpandLists().Distinct(new FormCustomRuleInputDataComparer()).ToArray();
            var requiredFormData = requiredInputs.Where(i => i.InputType == FormCustomRuleInputType.Data).Select(i => i.FormDataName).ToArray();
            var allProducers = this.GetProducers;
            var involvedProducers = requiredFormData.Length == 0
                ? new List<ISilverFormDataProducer>()
                : allProducers.Where(p => (p.OutcomeScenarios ?? new OutcomeScenarioData[0]).Any(o => (o.OutputData ?? new DataDescription[0]).Any(d => requiredFormData.Contains(d.Name))))
                            .ToList();

            // In controller mode, the controller itself is added as a producer whenever form data
            // is needed.
            if (requiredFormData.Length > 0 && FormControllerComponent != null)
            {
                involvedProducers.Add(this.FormControllerComponent as ISilverFormDataProducer);
            }
            this.ProcessFormRules(involvedProducers.ToArray(), handlers, this);

            result.FormIssues = FormIssues;
            result.DataChangedControls = formDataChangedControls.ToArray();

            return result;
        }


        /// <summary>
        /// Only runtime-validation components are revalidated. A component that is also a consumer
        /// first consumes data from every producer, with CurrentSurface set. Its runtime issues,
        /// startup-outcome issues and cached handler issues are then combined. The final display
        /// replaces whatever UpdateComponentValidation displayed while computing the outcome
        /// issues.
        /// </summary>
        private void OnComponentValueChanged(SilverFormComponentBase component)
        {
            if (component is IRuntimeValidationProvider)
            {
                List<ValidationIssue> issues;

                if (component is ISilverFormDataConsumer)
                {
                    var data = GetFormData((IEnumerable<ISilverFormDataProducer>)null);
                    try
                    {
                        CurrentSurface = this;
                        ((ISilverFormDataConsumer)component).ConsumeData(data);
                    }
                    finally
                    {
                        CurrentSurface = null;
                    }
                }

                issues = ((IRuntimeValidationProvider)component).GetRuntimeValidationIssues().ToList();
                var componentIssues = GetComponentDefaultOutomeIssues(component);
                if (componentIssues != null)
                {
                    issues.AddRange(componentIssues);
                }
                // Shown whether issues exist or not, so issues that are gone are cleared too.
                List<ValidationIssue> fieldIssues = new List<ValidationIssue>();

                ValidationIssue[] customRuleIssues = GetComponentCutomValidations(component);
                fieldIssues.AddRange(issues);
                fieldIssues.AddRange(customRuleIssues);

                DisplayComponentValidation(component, fieldIssues.ToArray());
            }
        }

        /// <summary>
        /// Returns null when none of the startup outcome paths is offered by the form. Otherwise it
        /// validates the component against those paths, which also refreshes its display.
        /// </summary>
        private ValidationIssue[] GetComponentDefaultOutomeIssues(SilverFormComponentBase component)
        {
            var involvedOutcomePaths = (FormObject.RunOutcomeRulesAtStartup ?? new string[0]).Intersect(this.GetOutcomePaths()).ToArray();
            if (involvedOutcomePaths != null && involvedOutcomePaths.Any())
            {
                return UpdateComponentValidation(component, involvedOutcomePaths);
            }
            return null;
        }

        /// <summary>
        /// For every outcome-path provider, each of its outcome names is reshown with that
        /// provider's handler issues. Each ShowPathValidationIssues call rewrites the display of
        /// every provider, so the final display comes from the last provider and path enumerated.
        /// </summary>
        private void ClearPathValidations()
        {
            var providers = GetComponents().OfType<ISilverFormOutcomePathProvider>();
            foreach (var provider in providers)
            {
                var componentCustomValidations = GetComponentCutomValidations(provider as SilverFormComponentBase);
                foreach (var path in provider.PossibleOutcomeNames ?? new string[0])
                {
                    ShowPathValidationIssues(path, componentCustomValidations);
                }
            }
        }

        /// <summary>
        /// Only the producers that output a requested Data name are asked for data. With no Data
        /// inputs, the null producer list makes GetFormData use every producer. All of
        /// CurrentFormData is included before the inputs are mapped to data pairs.
        /// </summary>
        public DataPair[] GetInputData(FormCustomRuleInput[] inputs)
        {
            var requiredFormData = inputs.Where(i => i.InputType == FormCustomRuleInputType.Data).Select(i => i.FormDataName).ToArray();

            var involvedProducers = requiredFormData.Length == 0
                ? null
                : GetProducers.Where(p => (p.OutcomeScenarios ?? new OutcomeScenarioData[0]).Any(o => (o.OutputData ?? new DataDescription[0]).Any(d => requiredFormData.Contains(d.Name)))).ToArray();

            Dictionary<string, object> formData = GetFormData(involvedProducers, useAllInputData: true);

            return BaseFormRuleHandler.GetInputData(formData, inputs);
        }

        /// <summary>
        /// Each output is matched to a data pair by a case-insensitive OutputName. For example,
        /// OutputName "total" and FormDataName "OrderTotal" with pair "Total"=5 writes
        /// OrderTotal=5. A missing pair writes null, and ignored or unnamed outputs are skipped.
        /// </summary>
        public void ProcessSubFlowData(FormDataFlowOutput[] outputs, DataPair[] data)
        {
            var results = new List<Tuple<string, object>>();
            foreach (var output in (outputs ?? new FormDataFlowOutput[0]))
            {
                if (output == null || output.Ignore || string.IsNullOrWhiteSpace(output.FormDataName))
                    continue;

                var pair = (data ?? new DataPair[0]).FirstOrDefault(dp => dp != null && string.Equals(dp.Name, output.OutputName, StringComparison.OrdinalIgnoreCase));
                object value = pair == null ? null : pair.OutputValue;

                results.Add(new Tuple<string, object>(output.FormDataName, value));
            }

            UpdateDataFlowsData(results.ToArray());
        }

        /// <summary>
        /// Rule data is all current form data plus producer data in rule mode. Parent data fills
        /// only keys that are missing, and the button history goes under a reserved key. Blocking
        /// and non-blocking handlers then share this same dictionary.
        /// </summary>
        private void ProcessFormRules(ISilverFormDataProducer[] involvedProducers, IFormRuleHandler[] handlers, BaseFormRunSurface baseFormRunSurface)
        {
            if (handlers == null || handlers.Length == 0)
                return;

            var formData = GetFormData(involvedProducers, useAllInputData: true, forRules: true);

            if (baseFormRunSurface.ParentFormSurface != null)
            {
                foreach (var cd in baseFormRunSurface.ParentFormSurface.CurrentFormData)
                {
                    if (!formData.ContainsKey(cd.Key))
                        formData.Add(cd.Key, cd.Value);
                }
            }
            formData["___postbackButtons"] = baseFormRunSurface.postbackButtonsHistory == null
                ? new string[0]
                : baseFormRunSurface.postbackButtonsHistory.ToArray();

            IFormRuleHandler[] blockingHandlers = handlers.Where(h => h.IsBlocking).ToArray();
            IFormRuleHandler[] nonBlockingHandlers = handlers.Where(h => !h.IsBlocking).ToArray();

            // The request's HttpContext is captured and set on the new thread, which does not
            // inherit it. FormIssues is flagged as processing before the thread starts. The
            // completion event is broadcast only when the rules finish without an exception, while
            // the finally block always clears both processing fields.
            if (nonBlockingHandlers.Length > 0)
            {
                baseFormRunSurface.FormIssues.IsProcessingInBackground = true;
                ServiceHolder.ClientEventService.RegisterForEvent(UserContextHolder.GetCurrent(), UserContextHolder.GetCurrent().ClientEventSessionId, baseFormRunSurface.ProcessingInBackgroundEventId);
                var ctx = HttpContext.Current;
                var eventId = baseFormRunSurface.ProcessingInBackgroundEventId;
                new Thread((() => {
                    try
                    {
                        HttpContext.Current = ctx;
                        FormRuleHandlerFactory.RunRules(nonBlockingHandlers, baseFormRunSurface.flowTrackingId, baseFormRunSurface.stepTrackingId, formData);
                        FormRuleHandlerFactory.ProcessRules(nonBlockingHandlers, baseFormRunSurface, null);
                        var userContext = UserContextHolder.GetCurrent();
                        ServiceHolder.ClientEventService.BroadcastEvent(userContext, null, eventId, new ActionMessage());
                    }
                    catch (Exception ex)
                    {
                        log.LogException(null, ex, "Error when processing Data Rules in Non Blocking Mode");
                    }
                    finally
                    {
                        baseFormRunSurface.FormIssues.ProcessingInBackgroundEventId = null;
                        baseFormRunSurface.FormIssues.IsProcessingInBackground = false;
                        Thread.Yield();
                    }
                })).Start();
            }

            // Blocking handlers run on the request thread, possibly while non-blocking handlers
            // are still running in the background.
            if (blockingHandlers.Length > 0)
            {
                FormRuleHandlerFactory.RunRules(blockingHandlers, baseFormRunSurface.flowTrackingId, baseFormRunSurface.stepTrackingId, formData);
                FormRuleHandlerFactory.ProcessRules(blockingHandlers, baseFormRunSurface, null);
            }
        }

        private static Log log = new Log("BaseFormRunSurface");

        /// <summary>
        /// These event names get the ValueChanged flag, compared exactly and case-sensitively. The
        /// flag is distinct from componentHasValueChangedEvent, which excludes Click and Exit.
        /// </summary>
        private static readonly string[] valueChangeEvents = new string[] { "Click", "Clear", "Exit", "Stopped Typing", "Value Changed", "Selection Changed", "Row Added", "Row Removed" };


        /// <summary>
        /// The setter of CurrentFormData keeps a copy of the assigned data in initialFormData.
        /// </summary>
        private SyncDictionary<string, object> currentFormData = null;
        private SyncDictionary<string, object> initialFormData = null;

        public System.Collections.Generic.List<string> postbackButtonsHistory = new List<string>();

        /// <summary>
        /// Child surfaces are revalidated in SelectPath and merged in GetFormIssues.
        /// </summary>
        internal List<BaseFormRunSurface> ChildFormSurfaces = new List<BaseFormRunSurface>();

        /// <summary>
        /// When no dictionary is set, the getter returns a new empty one each time, so writes
        /// through it are lost. UpdateDataFlowsData creates the backing field before writing.
        /// Assigning null clears both the current and the initial data.
        /// </summary>
        public SyncDictionary<string, object> CurrentFormData
        {
            get
            {
                return currentFormData ?? new SyncDictionary<string, object>();
            }
            set
            {
                currentFormData = value;
                if (value == null)
                    initialFormData = null;
                else
                {
                    initialFormData = new SyncDictionary<string, object>();
                    foreach (var kv in value)
                        initialFormData[kv.Key] = kv.Value;
                }
            }
        }

        /// <summary>
        /// Pushes the current form data into every consumer in the component tree, with
        /// CurrentSurface set for the duration.
        /// </summary>
        public void SetIncomeData()
        {
            try
            {
                CurrentSurface = this;
                FormDataDictionary data = new FormDataDictionary(this.CurrentFormData);
                foreach (SilverFormComponentBase item in this.GetComponents())
                {
                    ISilverFormDataConsumer consumer = item as ISilverFormDataConsumer;
                    if (consumer == null)
                    {
                        continue;
                    }

                    consumer.ConsumeData(data);
                }
            }
            finally
            {
                CurrentSurface = null;
            }
        }

        /// <summary>
        /// The paths are every outcome name in the controller's current item or the surface's own
        /// tree, plus the controller's names, deduplicated with the current culture's comparer.
        /// </summary>
        public Dictionary<string, object> GetFormData(IEnumerable<ISilverFormDataProducer> involvedProducers = null, bool useAllInputData = false, bool forRules = false)
        {
            string[] paths = null;
            IEnumerable<SilverFormComponentBase> components = null;
            if (FormControllerComponent != null)
            {
                components = FormControllerComponent.GetComponents(this.ControllerComponentItemId);
            }
            else
            {
                components = this.GetComponents();
            }
            paths = components.OfType<ISilverFormOutcomePathProvider>()
            .Select(pp => pp.PossibleOutcomeNames)
            .ExpandLists()
            .Union(FormControllerComponent?.PossibleOutcomeNames ?? new string[0])
            .Distinct(StringComparer.CurrentCulture)
            .ToArray();
            return GetFormData(paths, involvedProducers, useAllInputData, forRules);
        }

        /// <summary>
        /// The data starts from all of CurrentFormData when useAllInputData is true, or otherwise
        /// from only the InputData entries whose OutputScenarios share a path. For example, entry
        /// "Customer" with scenarios ["Submit"] and paths ["Submit","Cancel"] is included, with
        /// null if absent. In the first mode, producer output is written straight into the current
        /// data dictionary. The caller receives a copy.
        /// </summary>
        protected Dictionary<string, object> GetFormData(string[] paths, IEnumerable<ISilverFormDataProducer> involvedProducers = null, bool useAllInputData = false, bool forRules = false)
        {
            try
            {
                CurrentSurface = this;

                SyncDictionary<string, object> rawFormData = this.CurrentFormData ?? new SyncDictionary<string, object>();

                //Get Input Data.
                SyncDictionary<string, object> formData;
                if (useAllInputData)
                {
                    formData = rawFormData;
                }
                else
                {
                    formData = new SyncDictionary<string, object>();
                    foreach (var fidd in InputData ?? new FormInputDataDescription[0])
                    {
                        if (fidd == null || !paths.Any(p => (fidd.OutputScenarios ?? new string[0]).Contains(p)))
                            continue;

                        object value = rawFormData.ContainsKey(fidd.Name) ? rawFormData[fidd.Name] : null;
                        if (rawFormData != null)
                            formData.Add(fidd.Name, value);
                    }
                }

                //Run all consumer Data.
                var consumerFormData = formData;
                if (involvedProducers == null || involvedProducers.Count() == 0)
                    involvedProducers = GetProducers;
                foreach (ISilverFormDataProducer producer in involvedProducers)
                {
                    // A producer's ValueObject is refreshed from the posted value under its
                    // ComponentId before it produces data.
                    if (FormCollection != null && FormCollection[((SilverFormComponentBase)producer).ComponentId] != null)
                    {
                        ((SilverFormComponentBase)producer).ValueObject = FormCollection[((SilverFormComponentBase)producer).ComponentId];
                    }

                    Dictionary<string, Dictionary<string, object>> consumerData = null;

                    if (producer is ISilverFormDataProducerEx)
                    {
                        consumerData = GetDataFromProducerEx((ISilverFormDataProducerEx)producer, paths ?? new string[0], forRules);
                    }
                    else
                    {
                        consumerData = GetDataFromProducer(producer, paths ?? new string[0], forRules);
                    }

                    // Synchronous data is merged first, then async data, so async values win on
                    // the same key. A producer later in the list overwrites earlier ones.
                    UpdateFormData(consumerFormData, consumerData);

                    if (producer is ISilverFormAsyncDataProducerEx)
                    {
                        consumerData = ((ISilverFormAsyncDataProducerEx)producer).ProduceAsyncData(paths ?? new string[0]);
                    }
                    else if (producer is ISilverFormAsyncDataProducer)
                    {
                        consumerData = new Dictionary<string, Dictionary<string, object>>();
                        foreach (var p in paths ?? new string[0])
                        {
                            var data = ((ISilverFormAsyncDataProducer)producer).ProduceAsyncData(p);
                            if (data != null)
                                consumerData[p] = data;
                        }
                    }

                    UpdateFormData(consumerFormData, consumerData);
                }


                return formData.ToDictionary(entry => entry.Key, entry => entry.Value);
            }
            finally
            {
                CurrentSurface = null;
            }
        }

        /// <summary>
        /// Flattens per-path dictionaries into one. A key that appears under several paths keeps
        /// the value from whichever path is enumerated last, and blank keys are dropped.
        /// </summary>
        private static void UpdateFormData(IDictionary<string, object> formData, Dictionary<string, Dictionary<string, object>> producerData)
        {
            if (producerData != null)
            {
                foreach (var componentData in producerData.Values)
                {
                    if (componentData == null)
                        continue;

                    foreach (var entry in componentData)
                    {
                        if (string.IsNullOrWhiteSpace(entry.Key))
                            continue;

                        formData[entry.Key] = entry.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Produces data once per path and keeps only non-null results. When building rule data,
        /// producers that support it use ProduceDataForRules.
        /// </summary>
        private Dictionary<string, Dictionary<string, object>> GetDataFromProducer(ISilverFormDataProducer producer, string[] paths, bool forRules = false)
        {
            Dictionary<string, Dictionary<string, object>> producerData = null;
            producerData = new Dictionary<string, Dictionary<string, object>>();
            foreach (string p in paths ?? new string[0])
            {
                var data = forRules && producer is ISilverFormRuleDataProducer
                    ? ((ISilverFormRuleDataProducer)producer).ProduceDataForRules(p)
                    : producer.ProduceData(p);
                if (data != null)
                    producerData[p] = data;
            }

            return producerData;
        }

        /// <summary>
        /// Extended producers receive all paths in one call and return the per-path dictionaries
        /// themselves.
        /// </summary>
        private Dictionary<string, Dictionary<string, object>> GetDataFromProducerEx(ISilverFormDataProducerEx producer, string[] paths, bool forRules = false)
        {
            Dictionary<string, Dictionary<string, object>> producerData = null;
            producerData = forRules && producer is ISilverFormRuleDataProducerEx
                ? ((ISilverFormRuleDataProducerEx)producer).ProduceDataForRules(paths)
                : producer.ProduceData(paths);
            return producerData;
        }

        /// <summary>
        /// An empty string array gives an empty event array. Each name keeps its text as given and
        /// is flagged as a value change only when it is listed in valueChangeEvents.
        /// </summary>
        public static SilverFormEvent[] GetFormEvents(string[] events)
        {
            return events.Select(eventString => new SilverFormEvent(eventString, valueChangeEvents.Contains(eventString))).ToArray();
        }

        /// <summary>
        /// Collects, from every cached validation handler, the non-null issues addressed to this
        /// component's name.
        /// </summary>
        private ValidationIssue[] GetComponentCutomValidations(SilverFormComponentBase component)
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            if (validationRuleHandlers != null && validationRuleHandlers.Any())
            {
                foreach (var handler in validationRuleHandlers.Select(s => s.Value))
                {
                    var compIssues = handler.GetIssuesForComponent(component.ComponentName).Where(s => s != null).ToList();
                    issues.AddRange(compIssues);
                }
            }

            return issues.ToArray();
        }

        /// <summary>
        /// Gathers the component names the handlers ask to update. Every component with each
        /// distinct name is revalidated against the startup outcome paths, and its display is
        /// refreshed with handler issues.
        /// </summary>
        internal void UpdateValidationRules(string outcomeName = null, ValidationRuleHandler[] handlers = null)
        {
            List<string> updateComponentNames = new List<string>();

            foreach (ValidationRuleHandler handler in handlers)
            {
                updateComponentNames.AddRange(handler.GetComponentsToUpdate());
            }

            if (updateComponentNames.Count > 0)
            {
                IEnumerable<SilverFormComponentBase> affectedComponents = null;
                var components = FormControllerComponent?.GetComponents(ControllerComponentItemId) ?? GetComponents();
                var tempList = new List<SilverFormComponentBase>();
                foreach (var componentName in updateComponentNames.Distinct())
                {
                    affectedComponents = components.Where(s => s.ComponentName == componentName);

                    if (affectedComponents == null)
                    {
                        continue;
                    }

                    foreach (SilverFormComponentBase affectedComponent in affectedComponents)
                    {
                        tempList.Add(affectedComponent);
                    }
                }
                if (tempList.Count > 0)
                {
                    foreach (var affectedComponent in tempList)
                    {
                        var componentIssues = GetComponentDefaultOutomeIssues(affectedComponent);
                        RefreshValidationUI(affectedComponent, componentIssues);
                    }
                }
            }
        }

        /// <summary>
        /// Each result pairs a rule name with its latest outcome. Components named in that rule's
        /// ApplyToControls are re-evaluated, and a component is visible or enabled only when all
        /// its rules of that behavior are currently true. For example, "Address" with show rules R1
        /// and R2 is hidden when R1 is false, even if R2 is true.
        /// </summary>
        internal void UpdateVisibilityRules(Tuple<string, bool>[] results)
        {
            if (results == null || results.Length == 0)
                return;

            // Rules without a name or id never enter the cache, and results for them are ignored.
            var visibilityRules = GetVisibilityRules.Where(r => r != null && !string.IsNullOrWhiteSpace(r.RuleName) && !string.IsNullOrWhiteSpace(r.RuleId)).ToArray();
            if (visibilityRules == null || visibilityRules.Length == 0)
                return;

            // The cache is built once per surface, and every rule starts as true. With duplicate
            // rule names, only the first rule is kept.
            if (visibilityRulesCache == null)
            {
                visibilityRulesCache = new Dictionary<string, Tuple<FormVisibilityRule, bool>>();
                componentVisibilityRules = new Dictionary<string, List<string>>();
                componentEnableRules = new Dictionary<string, List<string>>();

                foreach (var rule in visibilityRules)
                {
                    if (visibilityRulesCache.ContainsKey(rule.RuleName))
                    {
                        continue;
                    }

                    visibilityRulesCache[rule.RuleName] = new Tuple<FormVisibilityRule, bool>(rule, true);

                    var dic = (rule.Behavior == FormVisibilityRuleType.EnableDisable ? componentEnableRules : componentVisibilityRules);

                    foreach (var componentName in (rule.ApplyToControls ?? new string[0]))
                    {
                        if (string.IsNullOrWhiteSpace(componentName))
                        {
                            continue;
                        }

                        if (!dic.ContainsKey(componentName))
                            dic[componentName] = new List<string>();

                        if (!dic[componentName].Contains(rule.RuleName))
                            dic[componentName].Add(rule.RuleName);

                    }
                }
            }

            var updateComponentNames = new List<string>();

            foreach (var result in results)
            {
                if (string.IsNullOrEmpty(result.Item1))
                {
                    continue;
                }

                if (!visibilityRulesCache.ContainsKey(result.Item1))
                {
                    continue;
                }

                var cachedRule = visibilityRulesCache[result.Item1];
                // Only the stored result changes; the cached rule object stays the same.
                visibilityRulesCache[result.Item1] = new Tuple<FormVisibilityRule, bool>(cachedRule.Item1, result.Item2);
                updateComponentNames.AddRange((cachedRule.Item1.ApplyToControls ?? new string[0]));
            }

            if (updateComponentNames.Count == 0 && updateComponentNames.Count == 0)
                return;

            var components = FormControllerComponent?.GetComponents(ControllerComponentItemId) ?? GetComponents();


            foreach (var componentName in updateComponentNames)
            {
                if (string.IsNullOrWhiteSpace(componentName))
                {
                    continue;
                }

                var component = components.FirstOrDefault(s => s.ComponentName == componentName);

                if (component == null)
                {
                    continue;
                }

                if (componentVisibilityRules.ContainsKey(componentName))
                {
                    bool isVisible = componentVisibilityRules[componentName].Where(r => visibilityRulesCache.ContainsKey(r))
                        .Select(r => visibilityRulesCache[r].Item2)
                        .All(b => b);

                    SetComponentVisibility(component, isVisible);
                    RefreshValidationUI(component);
                }

                if (componentEnableRules.ContainsKey(componentName))
                {
                    bool isEnabled = componentEnableRules[componentName].Where(r => visibilityRulesCache.ContainsKey(r))
                        .Select(r => visibilityRulesCache[r].Item2)
                        .All(b => b);

                    SetComponentEnabledState(component, isEnabled);
                }
            }
        }

        /// <summary>
        /// The outcome is recorded in FormIssues.VisibilityIssueses by component id. A new entry
        /// gets false enable fields, while an existing entry keeps its enable fields and has only
        /// the show/hide fields updated.
        /// </summary>
        private void SetComponentVisibility(SilverFormComponentBase component, bool visibility)
        {
            if (component.IsComponentVisible && !visibility)
            {
                component.IsComponentVisible = false;
            }
            else if (!component.IsComponentVisible && visibility)
            {
                component.IsComponentVisible = true;
            }

            if (!this.FormIssues.VisibilityIssueses.ContainsKey(component.ComponentId))
            {
                this.FormIssues.VisibilityIssueses.Add(component.ComponentId, new VisibilityIssues { EnableDisableControl = false, EnableDisableResult = false, ShowHideControl = true, ShowHideResult = IsFormComponentVisible(component) });
            }
            else
            {
                var val = this.FormIssues.VisibilityIssueses[component.ComponentId];
                val.ShowHideControl = true;
                val.ShowHideResult = IsFormComponentVisible(component);
                this.FormIssues.VisibilityIssueses[component.ComponentId] = val;
            }
        }

        /// <summary>
        /// Disabling a component also clears its displayed validation messages. Updating an
        /// existing entry refreshes ShowHideResult from current visibility but leaves
        /// ShowHideControl unchanged.
        /// </summary>
        private void SetComponentEnabledState(SilverFormComponentBase component, bool enabled)
        {
            if (component.IsEnabled && !enabled)
            {
                component.IsEnabled = false;
                ShowValidationAdorner(component, new ValidationIssue[0]);
            }
            else if (!component.IsEnabled && enabled)
            {
                component.IsEnabled = true;
            }

            if (!this.FormIssues.VisibilityIssueses.ContainsKey(component.ComponentId))
            {
                this.FormIssues.VisibilityIssueses.Add(component.ComponentId, new VisibilityIssues { EnableDisableControl = true, EnableDisableResult = component.IsEnabled, ShowHideControl = false, ShowHideResult = false });
            }
            else
            {
                var val = this.FormIssues.VisibilityIssueses[component.ComponentId];
                val.EnableDisableControl = true;
                val.ShowHideResult = IsFormComponentVisible(component);
                val.EnableDisableResult = component.IsEnabled;
                this.FormIssues.VisibilityIssueses[component.ComponentId] = val;
            }
        }

        /// <summary>
        /// Marks the data as coming from data flows and writes each named result. Every consumer
        /// whose inputs match a changed name, or a child of it, then re-consumes the full data. Its
        /// ValueObject is written back into FormCollection, and its return value is recorded in the
        /// consume-data bag once per component id.
        /// </summary>
        internal void UpdateDataFlowsData(Tuple<string, object>[] results)
        {
            if (currentFormData == null)
                currentFormData = new SyncDictionary<string, object>();
            currentFormData["__fromDataFlows"] = true;
            HashSet<string> changedData = new HashSet<string>();
            foreach (var result in results ?? new Tuple<string, object>[0])
            {
                if (result == null || string.IsNullOrWhiteSpace(result.Item1))
                {
                    continue;
                }

                this.CurrentFormData[result.Item1] = result.Item2;
                changedData.Add(result.Item1);
            }

            var consumersToRunTouch = new List<ISilverFormDataConsumer>();
            foreach (var consumer in this.GetConsumers ?? new List<ISilverFormDataConsumer>())
            {
                if ((consumer.InputData ?? new DataDescription[0])
                    .Any(dd => dd != null && !string.IsNullOrEmpty(dd.Name) && IsDataNameInList(changedData, dd.Name)))
                {
                    consumersToRunTouch.Add(consumer);
                }
            }

            if (consumersToRunTouch != null && consumersToRunTouch.Count() > 0)
            {
                FormDataDictionary data = new FormDataDictionary(this.CurrentFormData);
                foreach (var consumer in consumersToRunTouch)
                {
                    try
                    {
                        CurrentSurface = this;
                        consumer.ConsumeData(data);
                    }
                    finally
                    {
                        CurrentSurface = null;
                    }

                    if (consumer is SilverFormComponentBase)
                    {
                        var component = consumer as SilverFormComponentBase;
                        if (component.ValueObject != null)
                            FormCollection[component.ComponentId] = component.ValueObject.ToString();
                    }

                    var consumerComponentId = ((SilverFormComponentBase)consumer).ComponentId;
                    if (FormIssues.ConsumeDataBag.Any(t => t.ComponentId == consumerComponentId))
                    {
                        var componentValidationIssue = FormIssues.ConsumeDataBag.FirstOrDefault(t => t.ComponentId == consumerComponentId);
                        if (componentValidationIssue != null)
                        {
                            componentValidationIssue.ConsumeDataParameter = consumer.ConsumeDataReturnValue;
                        }
                    }
                    else
                    {
                        FormIssues.ConsumeDataBag.Add(new ConsumeDataExecutionList() { ComponentId = consumerComponentId, ConsumeDataParameter = consumer.ConsumeDataReturnValue });
                    }
                }
            }


        }

        /// <summary>
        /// Matches a name exactly, or as a child with a dot. For example, changed "Customer"
        /// matches "Customer.Name" but not "CustomerId".
        /// </summary>
        internal static bool IsDataNameInList(IEnumerable<string> data, string dataName)
        {
            if (data.Contains(dataName))
                return true;
            else
                return data.Any(cd => dataName.StartsWith(cd + "."));
        }

        public void SelectPath(string outcomeName, bool runValidation = true)
        {
            // Uses the constructor-filled producer list, not the controller's. It picks producers
            // that have a scenario for this exit point and runtime-validating producers that
            // require it, and gathers data for this single path.
            var outcomeProducersWithDataFlow = currentFormDataProducers.Where(p => (p.OutcomeScenarios ?? new OutcomeScenarioData[0]).Any(s => s != null && s.ExitPointName == outcomeName)).ToArray();

            var producersWithTouch = currentFormDataProducers.Where(p => (p.RequiredOnOutputs ?? new string[0]).Contains(outcomeName)).OfType<IRuntimeValidationProvider>().ToArray();

            var data = GetFormData(new string[] { outcomeName });

            // With validation off, or with no producer tied to this outcome, the form is submitted
            // directly.
            if (!runValidation || ((outcomeProducersWithDataFlow == null || outcomeProducersWithDataFlow.Length == 0) && (producersWithTouch == null || producersWithTouch.Length == 0)))
            {
                SelectPath(outcomeName, data);
            }
            else
            {
                // These locals read the same ids from FormCollection that the fields hold.
                var flowTrackingId = FormController.GetInstanceSpecificValueFromFormCollection(FormCollection, "_flowTrackingId_");
                var stepTrackingId = FormController.GetInstanceSpecificValueFromFormCollection(FormCollection, "_flowStepTrackingId_");
                RunValidationRules(this, outcomeName,
                                            this.FormObject.CustomRules ?? new FormCustomRule[0],
                                            flowTrackingId,
                                            stepTrackingId);

                List<ValidationIssue> issues = new List<ValidationIssue>();

                foreach (var handler in this.validationRuleHandlers)
                {
                    issues.AddRange(handler.Value.GetIssuesForPath(outcomeName));
                }

                var producerIssues = new List<ValidationIssue>();
                // Issues from validating the outcome's data producers are keyed
                // "ComponentId-ComponentName". Only producers with a non-empty entry are collected
                // and redisplayed.
                var producersToTouchComponentIssues = this.UpdateComponentsValidation(outcomeProducersWithDataFlow.OfType<SilverFormComponentBase>(), new string[] { outcomeName });

                foreach (var producer in this.GetProducers.OfType<SilverFormComponentBase>())
                {
                    var key = string.Format("{0}-{1}", producer.ComponentId, producer.ComponentName);
                    if (producersToTouchComponentIssues != null && producersToTouchComponentIssues.ContainsKey(key))
                    {
                        if (ArrayUtilities.IsNotEmpty(producersToTouchComponentIssues[key]))
                        {
                            var componentIssues = producersToTouchComponentIssues[key];
                            producerIssues.AddRange(componentIssues);

                            this.RefreshValidationUI(producer, componentIssues.ToArray());
                        }
                    }
                }

                // sub flows results
                if (this.ChildFormSurfaces.Count > 0)
                {
                    // Each child surface receives this collection, so its tracking ids follow it.
                    // If the child controller offers this exit point, the child's rules run for
                    // "Completed" and their issues are joined. The child controller's own
                    // validation issues are always collected.
                    foreach (var childSurface in this.ChildFormSurfaces)
                    {
                        childSurface.FormCollection = this.FormCollection;
                        var producer = childSurface.FormControllerComponent as ISilverFormDataProducer;
                        if (producer != null && (producer.OutcomeScenarios ?? new OutcomeScenarioData[0]).Any(s => s != null && s.ExitPointName == outcomeName))
                        {
                            this.RunValidationRules(childSurface, "Completed",
                                                childSurface.FormControllerComponent.CustomRules,
                                                flowTrackingId,
                                                stepTrackingId);
                            foreach (var handler in childSurface.validationRuleHandlers)
                            {
                                issues.AddRange(handler.Value.GetIssuesForPath("Completed"));
                            }
                        }

                        var subFlowsResults = childSurface.FormControllerComponent.GetValidationIssues(childSurface);
                        var childIssues = subFlowsResults.Values.SelectMany(s => s);
                        if (ArrayUtilities.IsNotEmpty(childIssues.ToArray())) producerIssues.AddRange(childIssues);
                    }
                }

                // When producer issues exist, they are placed before the rule issues.
                if (producerIssues.Count > 0)
                {
                    producerIssues.AddRange(issues);
                    issues = producerIssues;
                }

                // For a named outcome, only a Fatal issue blocks submission. For example, warnings
                // alone submit, while one Fatal issue shows the issues instead. For an empty
                // outcome name, any issue blocks.
                bool showIssues = true;
                if (!String.IsNullOrWhiteSpace(outcomeName) && issues != null)
                {
                    showIssues = issues.Any(i => i != null && i.Level == BreakLevel.Fatal);
                }

                if (showIssues && issues != null && issues.Count > 0)
                {
                    this.ShowPathValidationIssues(outcomeName, issues.ToArray());
                }
                else
                {
                    SelectPath(outcomeName, data);
                }
            }
        }

        /// <summary>
        /// Only rules for all outcomes or for this outcome run, using data for that single path in
        /// rule mode. Handlers are cached as in CheckRulesToBeRun. A new handler that is not a
        /// ValidationRuleHandler is dropped, and the factory is called again at the end.
        /// </summary>
        private void RunValidationRules(BaseFormRunSurface surface, string outcomeName, FormCustomRule[] rules, string flowTrackingId, string stepTrackingId)
        {
            rules = (rules ?? new FormCustomRule[0]).Where(r => r != null && (r.ProcessOnAllOutcomes || (r.ProcessForOutcomes ?? new string[0]).Contains(outcomeName))).ToArray();
            if (rules != null)
            {
                var data = surface.GetFormData(new string[] { outcomeName }, useAllInputData: true, forRules: true);

                var handlers = rules.Select(r =>
                {
                    if (r != null)
                    {
                        var ruleId = string.Format("{0}-{1}", r.RuleName, (r.ValidationSource == FormValidationSource.EvaluateExpression ? r.RuleId : r.FlowId));
                        if (!surface.validationRuleHandlers.ContainsKey(ruleId))
                        {
                            var h = FormRuleHandlerFactory.GetHandler(r);
                            if (h is ValidationRuleHandler)
                            {
                                surface.validationRuleHandlers.Add(ruleId, h as ValidationRuleHandler);
                                return h;
                            }
                        }
                        else
                            return surface.validationRuleHandlers[ruleId];
                    }
                    return FormRuleHandlerFactory.GetHandler(r);
                }).ToArray();

                FormRuleHandlerFactory.RunRules(handlers, flowTrackingId, stepTrackingId, data);
                FormRuleHandlerFactory.ProcessRules(handlers, surface, outcomeName);
            }
        }

        /// <summary>
        /// Submits through the form service with the surface's tracking ids and stores the returned
        /// instruction. The surface and its direct parent are marked as submitted, which makes
        /// later CheckRulesToBeRun calls return null.
        /// </summary>
        public void SelectPath(string outcomePath, Dictionary<string, object> data)
        {
            var innerClient = ServiceHolder.FormService;
            var instruction = innerClient.ProcessForm(UserContextHolder.GetCurrent(), flowTrackingId, stepTrackingId, outcomePath, Extenders.ToDataPairArray(data));
            this.SubmitInstruction = instruction;
            this.IsFormSumbit = true;
            this.FormIssues.IsFormSumbit = true;
            if (ParentFormSurface != null)
            {
                ParentFormSurface.IsFormSumbit = true;
                ParentFormSurface.FormIssues.IsFormSumbit = true;
                ParentFormSurface.SubmitInstruction = instruction;
            }
        }
        #region UpdateComponentsValidation

        /// <summary>
        /// Results are keyed "ComponentId-ComponentName", for example "c12-Email". A repeated key
        /// keeps the later result, and unnamed components are skipped.
        /// </summary>
        private Dictionary<string, ValidationIssue[]> UpdateComponentsValidation(IEnumerable<SilverFormComponentBase> components, string[] paths)
        {
            var componentIssues = new Dictionary<string, ValidationIssue[]>();
            foreach (var component in components ?? new SilverFormComponentBase[0])
            {
                if (component == null || string.IsNullOrWhiteSpace(component.ComponentName))
                    continue;

                var key = string.Format("{0}-{1}", component.ComponentId, component.ComponentName);
                var issues = this.UpdateComponentValidation(component, paths);
                if (!componentIssues.ContainsKey(key))
                    componentIssues.Add(key, null);

                componentIssues[key] = issues;
            }

            return componentIssues;
        }

        private ValidationIssue[] UpdateComponentValidation(SilverFormComponentBase component, string[] paths)
        {
            // A component that is hidden, either itself or through any container, returns no
            // issues, based on posted "_isVisible" flags. Otherwise its issues for each path are
            // combined, deduplicated and displayed together with handler issues.
            if (component == null || string.IsNullOrWhiteSpace(component.ComponentName) || !IsFormComponentAndParentVisible(component, this.formCollection))
                return new ValidationIssue[0];

            var issues = new List<ValidationIssue>();
            //Get Component Output Issues.
            foreach (var path in (paths ?? new string[0]))
            {
                if (component is ISilverFormDataProducer)
                    issues.AddRange(GetComponentIssues(component as ISilverFormDataProducer, path) ?? new ValidationIssue[0]);
            }

            var outcomeIssues = issues.Distinct().ToArray();

            RefreshValidationUI(component, outcomeIssues);

            return outcomeIssues;
        }

        /// <summary>
        /// The posted value is copied into the component first, so missing-data and runtime checks
        /// see what the client sent.
        /// </summary>
        private IEnumerable<ValidationIssue> GetComponentIssues(ISilverFormDataProducer producer, string outcomePath)
        {
            if (FormCollection != null && FormCollection[((SilverFormComponentBase)producer).ComponentId] != null)
            {
                ((SilverFormComponentBase)producer).ValueObject = FormCollection[((SilverFormComponentBase)producer).ComponentId];
            }

            var issues = GetDataValidationIssues(producer, outcomePath);
            var details = GetRuntimeValidationIssues(producer, outcomePath);

            var allIssues = issues.Concat(details).Distinct();
            return allIssues;
        }

        /// <summary>
        /// Only the first scenario whose exit point equals the path is checked. Each non-nullable
        /// output that is absent or null yields a translated "must be specified" issue, so output
        /// "Email" gives "'Email' must be specified". Async data is merged before the check.
        /// </summary>
        private IEnumerable<ValidationIssue> GetDataValidationIssues(ISilverFormDataProducer producer, string outcomePath)
        {
            var mapping = (producer.OutcomeScenarios ?? new OutcomeScenarioData[0]).FirstOrDefault(s => s.ExitPointName == outcomePath);
            if (mapping == null)
                return new ValidationIssue[0];

            var invalidFields = new List<ValidationIssue>();

            Dictionary<string, object> producerData = null;
            producerData = producer.ProduceData(outcomePath);

            if (producerData == null)
                producerData = new Dictionary<string, object>();

            if (producer is ISilverFormAsyncDataProducer)
            {
                foreach (var kv in (((ISilverFormAsyncDataProducer)producer).ProduceAsyncData(outcomePath) ?? new Dictionary<string, object>()))
                {
                    producerData[kv.Key] = kv.Value;
                }
            }

            foreach (var output in mapping.OutputData)
            {
                if (!output.CanBeNull && (!producerData.ContainsKey(output.Name) || producerData[output.Name] == null))
                {
                    var issueMessage = string.Format(TranslationHelper.GetTranslation("'{0}' must be specified"), output.Name ?? "");
                    invalidFields.Add(new ValidationIssue(producer, issueMessage, ""));
                }
            }
            return invalidFields.AsEnumerable();
        }

        /// <summary>
        /// Runtime issues count only when the producer lists this outcome in RequiredOnOutputs.
        /// </summary>
        private IEnumerable<ValidationIssue> GetRuntimeValidationIssues(ISilverFormDataProducer producer, string outcomePath)
        {
            if (producer == null
                || !(producer is IRuntimeValidationProvider)
                || producer.RequiredOnOutputs == null
                || !producer.RequiredOnOutputs.Contains(outcomePath))
                return new ValidationIssue[0];

            return ((IRuntimeValidationProvider)producer).GetRuntimeValidationIssues();
        }

        /// <summary>
        /// Outcome components offering this path show the given issues, and every other outcome
        /// component has its messages cleared.
        /// </summary>
        private void ShowPathValidationIssues(string outcomePath, ValidationIssue[] issues)
        {
            var allOutcomeComponents = GetComponents().OfType<ISilverFormOutcomePathProvider>();
            foreach (var comp in allOutcomeComponents)
            {
                if (comp == null)
                    continue;

                var component = comp as SilverFormComponentBase;
                if (component == null)
                    continue;

                if ((comp.PossibleOutcomeNames ?? new string[0]).Contains(outcomePath))
                {
                    DisplayComponentValidation(component, issues);
                }
                else
                {
                    DisplayComponentValidation(component, new ValidationIssue[0]);
                }
            }
        }
        #endregion
        /// <summary>
        /// Handler issues for the component are added only while it is visible, and the combined
        /// list replaces its displayed messages.
        /// </summary>
        internal void RefreshValidationUI(SilverFormComponentBase component, ValidationIssue[] issues = null)
        {
            if (component == null || string.IsNullOrWhiteSpace(component.ComponentName))
                return;
            var newIssues = new List<ValidationIssue>(issues ?? new ValidationIssue[0]);
            if (IsFormComponentVisible(component))
            {
                foreach (var handler in validationRuleHandlers)
                {
                    newIssues.AddRange(handler.Value.GetIssuesForComponent(component.ComponentName));
                }
            }

            DisplayComponentValidation(component, newIssues.ToArray());
        }

        /// <summary>
        /// Only the component's own flag is checked here. Containers and posted flags are handled
        /// by IsFormComponentAndParentVisible.
        /// </summary>
        public static bool IsFormComponentVisible(IFormComponent component)
        {
            if (component == null)
                return false;

            if (!component.IsComponentVisible)
                return false;

            return true;
        }

        /// <summary>
        /// A posted "{ComponentId}_isVisible" value overwrites the component's own flag before it
        /// is checked, and the check then repeats for each container. For example,
        /// "c7_isVisible"="false" hides c7. Convert.ToBoolean throws FormatException for text other
        /// than true or false.
        /// </summary>
        public static bool IsFormComponentAndParentVisible(IFormComponent component, FormCollection formCollection)
        {
            if (component == null)
                return false;

            string nameOfKey = string.Format("{0}{1}", component.ComponentId, "_isVisible");
            if (formCollection.AllKeys.Contains(nameOfKey))
            {
                string value = formCollection[nameOfKey];
                component.IsComponentVisible = Convert.ToBoolean(value);
            }

            if (!component.IsComponentVisible)
                return false;

            if (component.Container != null)
                return IsFormComponentAndParentVisible(component.Container, formCollection);

            return true;
        }

        /// <summary>
        /// Issues are deduplicated by Reason text, with the later issue kept. For example, a
        /// warning and a fatal issue that both read "Required" leave only the second. Null issues
        /// and issues with blank reasons are dropped.
        /// </summary>
        private void DisplayComponentValidation(SilverFormComponentBase comp, ValidationIssue[] issues)
        {
            if (comp == null)
                throw new ArgumentNullException("comp");

            var uniqueKeyIssues = new Dictionary<string, ValidationIssue>();

            foreach (var item in (issues ?? new ValidationIssue[0]))
            {
                if (item == null || string.IsNullOrWhiteSpace(item.Reason))
                {
                    continue;
                }
                uniqueKeyIssues[item.Reason] = item;
            }
            issues = uniqueKeyIssues.Values.ToArray();
            this.ShowValidationAdorner(comp, issues);
        }

        /// <summary>
        /// Empty issues or a hidden component remove the component's entry. Otherwise the entry is
        /// replaced with the messages and their levels.
        /// </summary>
        private void ShowValidationAdorner(SilverFormComponentBase comp, ValidationIssue[] issues)
        {
            if (ArrayUtilities.IsEmpty(issues) || !IsFormComponentVisible(comp))
            {
                if (FormIssues.CustomValidations.ContainsKey(comp.ComponentId))
                {
                    FormIssues.CustomValidations.Remove(comp.ComponentId);
                }
            }
            else
            {
                if (!FormIssues.CustomValidations.ContainsKey(comp.ComponentId))
                {
                    FormIssues.CustomValidations.Add(comp.ComponentId, issues.Select(t => new CustomValidation() { Message = t.Reason, BreakLevel = t.Level }).ToArray());
                }
                else
                {
                    FormIssues.CustomValidations[comp.ComponentId] = issues.Select(t => new CustomValidation() { Message = t.Reason, BreakLevel = t.Level }).ToArray();
                }
            }
        }

        /// <summary>
        /// Without child surfaces, this returns the live FormIssues object. With children, it
        /// returns a copy made by a serializer round trip and merges in child validations, with the
        /// parent winning on the same id. Visibility entries are added when not already contained,
        /// and consume-data results are appended. The copy is flagged as processing only if some
        /// child is still processing.
        /// </summary>
        public FormIssues GetFormIssues()
        {
            var formIssues = this.FormIssues;
            if (this.ChildFormSurfaces.Count > 0)
            {
                //Clone originalIssues to newFormIssues
                var javaScriptSerializer = new JavaScriptSerializer();
                var serialized = javaScriptSerializer.Serialize(this.FormIssues);
                formIssues = javaScriptSerializer.Deserialize<FormIssues>(serialized);

                //Merge ValidationIssues
                var newCustomValidations = new SyncDictionary<string, CustomValidation[]>();
                foreach (var validation in formIssues.CustomValidations)
                {
                    newCustomValidations.Add(validation);
                }
                var newVisibilityValidations = new SyncDictionary<string, VisibilityIssues>();
                foreach (var validation in formIssues.VisibilityIssueses)
                {
                    newVisibilityValidations.Add(validation);
                }
                // The merged bag starts from the live bag rather than the serialized copy.
                var newConsumeDataBag = new ConcurrentBag<ConsumeDataExecutionList>(this.FormIssues.ConsumeDataBag);

                foreach (var baseFormRunSurface in ChildFormSurfaces)
                {
                    foreach (var childValidation in baseFormRunSurface.FormIssues.CustomValidations)
                    {
                        if (!newCustomValidations.ContainsKey(childValidation.Key))
                        {
                            newCustomValidations.Add(childValidation);
                        }
                    }

                    foreach (var childVisibilityIssue in baseFormRunSurface.FormIssues.VisibilityIssueses)
                    {
                        if (!newVisibilityValidations.Contains(childVisibilityIssue))
                        {
                            newVisibilityValidations.Add(childVisibilityIssue);
                        }
                    }

                    //Merge ConcubeBag.
                    newConsumeDataBag = new ConcurrentBag<ConsumeDataExecutionList>(newConsumeDataBag.Concat(baseFormRunSurface.FormIssues.ConsumeDataExecutionList));
                }
                formIssues.CustomValidations = newCustomValidations;
                formIssues.VisibilityIssueses = newVisibilityValidations;
                formIssues.ConsumeDataBag = newConsumeDataBag;

                formIssues.IsProcessingInBackground = this.ChildFormSurfaces.Any(s => s.FormIssues.IsProcessingInBackground);
            }

            return formIssues;
        }



        /// <summary>
        /// Lists every rule from FormObject, even in controller mode, in the same order
        /// CheckRulesToBeRun uses for candidate rules, and converts each one through
        /// FormRuleInfoFactory.
        /// </summary>
        public IFormRuleInfo[] GetFormRuleInfos()
        {
            List<IFormRule> rules = new List<IFormRule>();

            rules.AddRange(FormObject.CustomRules ?? new FormCustomRule[0]);
            rules.AddRange((FormObject.VisibilityRules ?? new FormVisibilityRule[0]).OrderByDescending(s => s.Behavior));
            rules.AddRange(FormObject.DataFlows ?? new FormDataFlow[0]);
            rules.AddRange(FormObject.OutcomeRuleGroups ?? new FormOutcomeRuleGroup[0]);

            var infos = rules.Select(FormRuleInfoFactory.GetRuleInfo).ToArray();

            return infos;
        }

    }
}
