/*
 * Backs the rule designer. Most public methods first resolve a rule-editing session id to its
 * in-memory Rule. They then check arguments, change the rule's step tree, actions, outputs or
 * display settings, and flag the rule as changed. OpenRuleForEditing creates a session and hooks
 * the rule's events; CancelRuleEdit, or a save with dispose set, unhooks and unregisters it, so
 * most other calls need an open session in between. Step add and remove events and property
 * changes flow back through the handlers here as client notifications, and the *WithEvents
 * wrappers collect those notifications on a thread event sink and return them. Saving writes the
 * rule's settings, validation flags and search phrases into its stored registration, and this
 * shared static state is set up by Initialize.
 */
using TorveNor.Design.ConfigurationStorage;
using static TorveNor.Design.ConfigurationStorage.DataGraph;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Logging;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Design.Flow.Service.RuleStepFactories;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Services.ContextData;
using static TorveNor.Utilities.Extenders;
using System.Data;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using System.Linq;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Flow.Service.Debugging.Samples;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.Service.TruthTable;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.RuleAction;
using TorveNor.Utilities.Logging;
using TorveNor.Design.Flow.Service.Edit.Mapping;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Flow.Service.Contexts;

namespace TorveNor.Design.Flow.Service
{
    /// <summary>
    /// The interface type given to the registration attribute is the same one Instance asks
    /// ServicesHolder for.
    /// </summary>
    [AutoRegisterService("Rule Edit Service", typeof(IRuleEditService))]
    [RegisterUser]
    public class RuleEditService : BaseEditService<Rule, RuleStep>, IRuleEditService, IInitializableService, IInitializable
    {
        /// <summary>
        /// Adds a RunFlowRuleAction under the given group on the True output path. Both ids must be
        /// non-empty. The action/step pair returned by the rule is discarded, so no
        /// RuleActionChangeNotification is sent from this method.
        /// </summary>
        public void AddTrueAction(AbstractUserContext userContext, String ruleSessionId, String parentGroupId)
        {
            if (String.IsNullOrEmpty(ruleSessionId))
            {
                throw new ArgumentNullException("ruleSessionId");
            }
            if (String.IsNullOrEmpty(parentGroupId))
            {
                throw new ArgumentNullException("parentGroupId");
            }
            Rule rule = GetFlowFromSession(ruleSessionId);

            rule.AddActionOfType(typeof(RunFlowRuleAction).FullName, parentGroupId, RuleOutputPath.True);
        }
        /// <summary>
        /// Same checks and behaviour as AddTrueAction, but the action is placed on the False output
        /// path.
        /// </summary>
        public void AddFalseAction(AbstractUserContext userContext, String ruleSessionId, String parentGroupId)
        {
            if (String.IsNullOrEmpty(ruleSessionId))
            {
                throw new ArgumentNullException("ruleSessionId");
            }
            if (String.IsNullOrEmpty(parentGroupId))
            {
                throw new ArgumentNullException("parentGroupId");
            }
            Rule rule = GetFlowFromSession(ruleSessionId);

            rule.AddActionOfType(typeof(RunFlowRuleAction).FullName, parentGroupId, RuleOutputPath.False);
        }

        /// <summary>
        /// Runs AddActionOfType inside a thread event sink and returns every event collected during
        /// the add. GetEvents is called here without a session id, while the other wrappers pass
        /// ruleSessionId.
        /// </summary>
        public FlowEditServiceEventsReturn AddActionOfTypeWithEvents(AbstractUserContext userContext, String ruleSessionId,
            String parentGroupId, String actionTypeName, RuleOutputPath outputPath)
        {
            // The sink exists before the edit starts so it can capture the events it raises, and
            // the events are read inside the using block.
            using (ThreadEventSink collector = ClientEventsService.GetThreadEventSink())
            {
                this.AddActionOfType(userContext, ruleSessionId, parentGroupId, actionTypeName, outputPath);
                return new FlowEditServiceEventsReturn { Events = collector.GetEvents() };
            }
        }

        /// <summary>
        /// Adds an action of the named type under a group on the chosen output path, then tells the
        /// client session about it. All three string arguments must be non-empty, checked in order:
        /// session, group, type name.
        /// </summary>
        public void AddActionOfType(AbstractUserContext userContext, String ruleSessionId, String parentGroupId, String actionTypeName, RuleOutputPath outputPath)
        {
            if (String.IsNullOrEmpty(ruleSessionId))
            {
                throw new ArgumentNullException("ruleSessionId");
            }
            if (String.IsNullOrEmpty(parentGroupId))
            {
                throw new ArgumentNullException("parentGroupId");
            }
            if (String.IsNullOrEmpty(actionTypeName))
            {
                throw new ArgumentNullException("actionTypeName");
            }
            Rule rule = GetFlowFromSession(ruleSessionId);

            // Rule.AddActionOfType returns a pair: Item1 is the created action and Item2 is the
            // rule step that hosts it. Both are needed for the notification that follows.
            var result = rule.AddActionOfType(actionTypeName, parentGroupId, outputPath);
            IRuleAction action = result.Item1;
            RuleStep stepForAction = result.Item2;
            // The notification carries the hosting step's id and display data built from the rule
            // and the new action, and goes to this rule session only.
            ClientEventsService.SendEvent(ruleSessionId, new RuleActionChangeNotification()
            {
                RuleStepId = stepForAction.Id,
                ActionData = new RuleActionDisplayData(rule, action)
            });
        }

        /// <summary>
        /// Passes the raw string straight to Rule.ChangeActionValue. Only the session and action
        /// ids are checked; a null or empty value reaches the rule unchanged.
        /// </summary>
        public void ChangeActionValue(AbstractUserContext userContext, String ruleSessionId, String actionId, String value)
        {
            if (String.IsNullOrEmpty(ruleSessionId))
            {
                throw new ArgumentNullException("ruleSessionId");
            }

            if (String.IsNullOrEmpty(actionId))
            {
                throw new ArgumentNullException("actionId");
            }
            Rule rule = GetFlowFromSession(ruleSessionId);

            rule.ChangeActionValue(actionId, value);
        }

        /// <summary>
        /// Same argument checks as ChangeActionValue, but the value goes to Rule.SetActionDataValue
        /// instead.
        /// </summary>
        public void SetActionConstantValue(AbstractUserContext userContext, String ruleSessionId, String actionId, String value)
        {
            if (String.IsNullOrEmpty(ruleSessionId))
            {
                throw new ArgumentNullException("ruleSessionId");
            }

            if (String.IsNullOrEmpty(actionId))
            {
                throw new ArgumentNullException("actionId");
            }
            Rule rule = GetFlowFromSession(ruleSessionId);

            rule.SetActionDataValue(actionId, value);
        }

        /// <summary>
        /// Removes the action with the given id from the session's rule. Both ids must be
        /// non-empty; what happens for an id that matches no action is up to Rule.RemoveAction.
        /// </summary>
        public void RemoveAction(AbstractUserContext userContext, String ruleSessionId, String actionId)
        {
            if (String.IsNullOrEmpty(ruleSessionId))
            {
                throw new ArgumentNullException("ruleSessionId");
            }

            if (String.IsNullOrEmpty(actionId))
            {
                throw new ArgumentNullException("actionId");
            }
            Rule rule = GetFlowFromSession(ruleSessionId);

            rule.RemoveAction(actionId);
        }

        /// <summary>
        /// Only turns the session and action ids into a context id through
        /// RuleActionContextRegistrator. No arguments are checked and the rule is not loaded here.
        /// </summary>
        public String GetEditContextForAction(AbstractUserContext userContext, String ruleSessionId, String actionId)
        {
            string contextId = RuleActionContextRegistrator.GetRuleActionContextId(ruleSessionId, actionId);
            return contextId;
        }

        /// <summary>
        /// Starts the flow that an action links to, with the input data the action supplies. It
        /// fails on empty ids, on rules without AllowActions, on an unknown action id, and on
        /// actions that do not implement IFlowEditorRuleAction.
        /// </summary>
        public void RunFlowEditorForAction(AbstractUserContext userContext, String ruleSessionId, String actionId)
        {
            if (String.IsNullOrEmpty(ruleSessionId))
            {
                throw new ArgumentNullException("ruleSessionId");
            }

            if (String.IsNullOrEmpty(actionId))
            {
                throw new ArgumentNullException("actionId");
            }
            Rule rule = GetFlowFromSession(ruleSessionId);

            // Actions exist only on rules whose AllowActions flag is set, so other rules are
            // rejected before the action lookup.
            if (!rule.AllowActions)
            {
                throw new ArgumentException("You cannot add an action to a flow that doesn't have the ActionRule type.", "ruleSessionId");
            }
            IRuleAction action = rule.FindAction(actionId);
            if (action == null)
            {
                throw new ArgumentException("Specified rule action not found.", "actionId");
            }
            
            // The rule is marked changed before the type check. Even when a LoggedException
            // follows for a non-flow action, the session therefore reports changes.
            rule.SetChanged();
            
            if (action is IFlowEditorRuleAction)
            {
                IFlowEditorRuleAction linkedAction = (IFlowEditorRuleAction)action;
                // The flow runs for the calling user, using the flow id stored on the action and
                // the input data the action builds.
                FlowExecutionService.Instance.StartFlowWithData(userContext, linkedAction.FlowId, linkedAction.GetFlowInputData());
            }
            else
            {
                throw new LoggedException("Action must implement IFlowEditorRuleAction");
            }
        }

        /// <summary>
        /// Returns the data descriptions that an IChangeDataRuleAction can change below the given
        /// path. It has the same rejection rules as RunFlowEditorForAction, and any other action
        /// type ends in a LoggedException.
        /// </summary>
        public DataDescription[] GetActionDataDescriptions(AbstractUserContext userContext, String ruleSessionId, string actionId, string path)
        {
            if (String.IsNullOrEmpty(ruleSessionId))
            {
                throw new ArgumentNullException("ruleSessionId");
            }

            if (String.IsNullOrEmpty(actionId))
            {
                throw new ArgumentNullException("actionId");
            }
            Rule rule = GetFlowFromSession(ruleSessionId);

            if (!rule.AllowActions)
            {
                throw new ArgumentException("Actions are not allowed", "ruleSessionId");
            }
            IRuleAction action = rule.FindAction(actionId);
            if (action == null)
            {
                throw new ArgumentException("Specified rule action not found.", "actionId");
            }

            if (action is IChangeDataRuleAction)
            {
                IChangeDataRuleAction changeAction = (IChangeDataRuleAction)action;
                return changeAction.GetDataDescriptionsToChange(rule, path);
            }
            throw new LoggedException("Rule action has to implement IChangeDataRuleAction");
        }

        /// <summary>
        /// Links an existing flow to the rule as a RunFlowRuleAction at the given end step and
        /// outcome path. It returns the new action's display data and also pushes the events raised
        /// by the change to the client.
        /// </summary>
        public RuleActionDisplayData AddRunFlowActionWithFlow(AbstractUserContext userContext, String ruleSessionId, String endStepId, RuleOutputPath outcomeType, string flowId)
        {
            if (String.IsNullOrEmpty(ruleSessionId))
            {
                throw new ArgumentNullException("ruleSessionId");
            }
            if (String.IsNullOrEmpty(endStepId))
            {
                throw new ArgumentNullException("endStepId");
            }
            if (String.IsNullOrEmpty(flowId))
            {
                throw new ArgumentNullException("flowId");
            }
            Rule rule = GetFlowFromSession(ruleSessionId);
            if (!rule.AllowActions)
            {
                throw new ArgumentException("Actions are not allowed", "ruleSessionId");
            }
            using (ThreadEventSink threadEventSink = ClientEventsService.GetThreadEventSink())
            {
                // The rule creates the action at the end step on the chosen outcome path and
                // points it at the existing flow id.
                RunFlowRuleAction newAction = rule.AddRunFlowActionWithFlow(endStepId, outcomeType, flowId);
                // Events collected during the add go to the session as one SetEvents message. This
                // happens inside the using block, before the sink is left.
                ClientEventsService.SendEvent(ruleSessionId, new SetEvents { Events = threadEventSink.GetEvents(ruleSessionId) });
                return new RuleActionDisplayData(rule, newAction);
            }
        }

        /// <summary>
        /// Registers context that contains new linked action flow and the results of its run.
        /// </summary>
        public string GetContextToCreateLinkedActionFlow(AbstractUserContext userContext, String ruleSessionId, String endStepId, RuleOutputPath outcomeType)
        {
            // Same session and end-step checks as AddRunFlowActionWithFlow. No flow id is taken
            // because the flow is only created once the property dialog for the new context
            // completes.
            if (String.IsNullOrEmpty(ruleSessionId))
            {
                throw new ArgumentNullException("ruleSessionId");
            }
            if (String.IsNullOrEmpty(endStepId))
            {
                throw new ArgumentNullException("endStepId");
            }
            Rule rule = GetFlowFromSession(ruleSessionId);
            if (!rule.AllowActions)
            {
                // Rules without AllowActions fail here with the rule id in the message, before any
                // context is built.
                throw new LoggedException("Actions are not allowed for rule with Id: " + rule.Id);
            }

            // Here we wrap a CreateActionFlowContext class into the context provider with
            // AfterEditComplete hook, so that in the event handler below
            // we can access this instance to get teh flow name
            var prototypeForFlow = new CreateRuleActionFlowContext();
            // We create an instance of the context that has the flow's properties to be edited
            IContextProvider reflectionProvider = new RuleContextProvider(rule, new ReflectionContextProvider(prototypeForFlow));
            // Once the Edit Flow properties dialogue completes, this event will be called
            reflectionProvider.AfterEditComplete += (sender, args) =>
            {
                // The sender is the RuleContextProvider created above. The cast is needed to reach
                // its inner providers.
                var sn = sender as RuleContextProvider;
                // A cancelled edit creates no flow and adds no action.
                if(sender.CompletedType == EditCompleteType.Canceled)
                    return;
            
                // The first inner provider of the RuleContextProvider is the
                // ReflectionContextProvider wrapped above. Its Target is the prototype instance
                // the dialog edited.
                var targetProvider = sn.GetProviders().FirstOrDefault() as ReflectionContextProvider;

                if (targetProvider != null)
                {
                    // So we can get an instance of the context instance where the flow name has been set
                    var newFlowAction = targetProvider.Target as CreateRuleActionFlowContext;

                    // Events from creating the flow, adding the action and navigating are
                    // collected together and sent below as one SetEvents message.
                    using (ThreadEventSink collector = ClientEventsService.GetThreadEventSink())
                    {
                        // Now we create a new linked flow action with that name
                        var generatedFlowId = LinkedRuleActionFlowBehavior.CreateFlow(rule, newFlowAction.Name, rule.FolderId);

                        // Add Run Flow Actions
                        rule.AddRunFlowActionWithFlow(endStepId, outcomeType, generatedFlowId);

                        // Once the action points at the new flow, the designer is opened on the
                        // generated flow id. The second argument is null.
                        NavigateCurrentSession.OpenFlowDesigner(generatedFlowId, null);

                        // Send events
                        ClientEventsService.SendEvent(ruleSessionId, new SetEvents { Events = collector.GetEvents(ruleSessionId) });
                    }
                }                
            };

            // The provider is registered under a fresh GUID and the resulting context id is
            // returned. Completing the edit on that context is what fires the handler above.
            return ContextProviderRegistration.RegisterContext(Guid.NewGuid().ToString(), reflectionProvider);
        }

        /// <summary>
        /// Lists the action types that can be applied to the session's rule, as decided by
        /// RuleActionTypeRegistry. It rejects an empty session id and rules without AllowActions.
        /// </summary>
        public RuleActionTypeInfo[] GetAppliableActionTypes(AbstractUserContext userContext, String ruleSessionId)
        {
            if (String.IsNullOrEmpty(ruleSessionId))
            {
                throw new ArgumentNullException("ruleSessionId");
            }
            Rule rule = GetFlowFromSession(ruleSessionId);

            if (!rule.AllowActions)
            {
                throw new LoggedException("Actions are not allowed for rule with Id: " + rule.Id);
            }
            return RuleActionTypeRegistry.GetApplicableActions(rule);
        }
        /// <summary>
        /// Service accessor. ServicesHolder is asked for the registered IRuleEditService and given
        /// a factory that builds a new RuleEditService.
        /// </summary>
        public static IRuleEditService Instance
        {
            get
            {
                return ServicesHolder.GetService<IRuleEditService>(() => new RuleEditService());
            }
        }

        /// <summary>
        /// Loads the rule by id, registers it under a new GUID session id, and hooks its events so
        /// step and property changes are forwarded to the client. Each call opens a separate
        /// session, even for the same rule id.
        /// </summary>
        public RuleEditSession OpenRuleForEditing(AbstractUserContext userContext, String ruleId)
        {
            Rule rule = RuleEngine.LoadRuleByID(ruleId);
            String sessionId = Guid.NewGuid().ToString();
            RegisterFlow(userContext, sessionId, rule);
            HookAllEvents(rule);
            return new RuleEditSession(sessionId, rule);
        }

        /// <summary>
        /// Throws for an unknown session rather than returning false. Otherwise it returns the
        /// rule's IsChanged result, which SaveRuleWithPreview clears through ResetChanged once
        /// storage succeeds.
        /// </summary>
        public bool RuleHasChanges(AbstractUserContext userContext, String ruleSessionId)
        {
            if (!FlowSessionExists(ruleSessionId))
            {
                throw new InvalidOperationException("Unknown rule session.");
            }
            return GetFlowInfoFromSession(ruleSessionId).flow.IsChanged();
        }

        /// <summary>
        /// Opens a new session and returns its entities with applyFilter set, so the caller
        /// receives the new session and the filtered step list in one call.
        /// </summary>
        public DataPair[] OpenAndGetAllRuleEntities(AbstractUserContext userContext, String ruleId)
        {
            RuleEditSession session = OpenRuleForEditing(userContext, ruleId);
            return GetAllRuleEntities(userContext, session.RuleSessionId, true);
        }

        /// <summary>
        /// Hooks the rule's own editing events first, then subscribes this service to property
        /// changes and to step additions and removals. UnhookAllEvents detaches the same handlers.
        /// </summary>
        public override void HookAllEvents(Rule rule)
        {
            rule.HookEditingEvents();
            rule.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnFlowPropertyChanged);
            rule.FlowStepAdded += new FlowStepEventHandler<RuleStep>(OnRuleStepAdded);
            rule.FlowStepRemoved += new FlowStepEventHandler<RuleStep>(OnRuleStepRemoved);
        }

        /// <summary>
        /// Plain save with no preview, no thumbnail and the session kept open. With a null preview,
        /// SaveRuleWithPreview takes the branch that stores configuration data without history.
        /// </summary>
        public void SaveRule(AbstractUserContext userContext, String ruleSessionId)
        {
            SaveRuleWithPreview(userContext, ruleSessionId, null, null, false);
        }

        /// <summary>
        /// Records an optional save comment, then runs the full save. The session must exist or an
        /// InvalidOperationException is thrown before anything is written.
        /// </summary>
        public void SaveRuleWithPreviewAndComment(AbstractUserContext userContext, String ruleSessionId, byte[] preview, byte[] thumbnail, String comment, bool dispose)
        {
            if (!FlowSessionExists(ruleSessionId))
            {
                throw new InvalidOperationException("Unknown rule session.");
            }
            FlowInfo info = GetFlowInfoFromSession(ruleSessionId);
            
            // The static LastComment is set on every call, including a null or blank comment. Only
            // a non-blank comment is also added to the element's stored comments.
            ElementRegistration.LastComment = comment;
            if (!String.IsNullOrWhiteSpace(comment))
            {
                ConfigurationStorageService.Instance.AddComment(userContext, info.flowId, comment);
            }

            SaveRuleWithPreview(userContext, ruleSessionId, preview, thumbnail, dispose);
        }

        /// <summary>
        /// Writes the in-memory rule into its stored registration. It copies settings, recomputes
        /// element attributes from validation, replaces search phrases, stores the serialized rule,
        /// clears the changed flag, then generates or removes the rule's service code. With dispose
        /// set, it also ends the session.
        /// </summary>
        public void SaveRuleWithPreview(AbstractUserContext userContext, String ruleSessionId, byte[] preview, byte[] thumbnail, bool dispose)
        {
            if (!FlowSessionExists(ruleSessionId))
            {
                throw new InvalidOperationException("Unknown rule session.");
            }
            FlowInfo info = GetFlowInfoFromSession(ruleSessionId);

            // Fetches the stored registration for the rule's element id, so that its fields can be
            // overwritten from the in-memory rule.
            ElementRegistration registration = ConfigurationStorageService.GetInternal(userContext, info.flowId, false);
            // Dependency checks run against the rule's current inputs and outcome scenarios before
            // any field is copied.
            SystemDependencyValidation.CheckIssues(registration, info.flow.InputData, info.flow.OutcomeScenarios);
            
            // Designer info set through SetDesignerInfo is written into the registration before
            // the rule's own fields.
            info.DesignerInfo.UpdateRegistration(registration);
            registration.beginDate = info.flow.beginDate;
            registration.endDate = info.flow.endDate;
            registration.Enabled = !info.flow.disabled;
            // Null input or outcome arrays become empty, and entries whose IsValid is false are
            // left out, so only valid definitions reach the registration.
            registration.InputData = (info.flow.InputData ?? Array.Empty<DataDescription>()).Where(d => d.IsValid()).ToArray();
            registration.OutcomeData = (info.flow.OutcomeScenarios ?? Array.Empty<OutcomeScenarioData>()).Where(d => d.IsValid()).ToArray();
            registration.GeneratedServiceName = info.flow.GeneratedServiceName;
            registration.GeneratedServiceMethod = info.flow.GeneratedServiceMethodName;
            registration.IntegrationType = info.flow.IntegrationType;
            registration.ServiceDataFormat = info.flow.ServiceDataFormat;
            registration.ServiceReferenceType = info.flow.ServiceReferenceType;
            registration.OverrideServiceUrl = info.flow.OverrideServiceUrl;
            registration.ServiceUrl = info.flow.ServiceUrl;
            registration.ConfigureHttpMethods = info.flow.ConfigureHttpMethods;
            registration.AllowedHttpMethods = info.flow.AllowedHttpMethods;
            // REST calls are allowed for every integration type except None.
            registration.AllowRESTAPICalls = info.flow.IntegrationType != IntegrationType.None;

            // The element order is only overwritten when the rule has one; otherwise the stored
            // order stays.
            if(info.flow.Order.HasValue)
                registration.ElementOrder = info.flow.Order.Value;

            // The attribute list is rebuilt. Rule and Sync are always set, TruthTable, RuleTable
            // and Template are kept only if the stored registration had them, and IsInvalid and
            // HasBreakingIssues come from current validation. Example: stored {Rule, TruthTable,
            // IsInvalid} with no fatal or breaking issue becomes {Rule, TruthTable, Sync}.
            List<ElementType> elementTypeAttributes = new List<ElementType>();
            elementTypeAttributes.Add(ElementType.Rule);

            if (registration.ElementAttribute.Contains(ElementType.TruthTable))
            {
                elementTypeAttributes.Add(ElementType.TruthTable);
            }
            if (registration.ElementAttribute.Contains(ElementType.RuleTable))
            {
                elementTypeAttributes.Add(ElementType.RuleTable);
            }
            elementTypeAttributes.Add(ElementType.Sync);
            if (registration.ElementAttribute.Contains(ElementType.Template))
            {
                elementTypeAttributes.Add(ElementType.Template);
            }
            
            // A null issue list counts as no issues, and null entries are skipped when looking for
            // a Fatal one.
            var issues = GetValidationIssues(userContext, ruleSessionId) ?? Array.Empty<ValidationIssue>();
            var fatalIssue = issues.FirstOrDefault(issue => issue != null && issue.Level == BreakLevel.Fatal);
            if (fatalIssue != null)
            {
                elementTypeAttributes.Add(ElementType.IsInvalid);
            }

            // Any issue with IsBreakingIssue set adds HasBreakingIssues to the rebuilt list.
            var breakingIssue = issues.FirstOrDefault(v => v.IsBreakingIssue);
            if (breakingIssue != null)
            {
                elementTypeAttributes.Add(ElementType.HasBreakingIssues);
            }
            else
            {
                elementTypeAttributes.Remove(ElementType.HasBreakingIssues);
            }
            registration.ElementAttribute = elementTypeAttributes.ToArray();

            // The static save description is the rule's text, built with a note naming the current
            // account's email address and the current time.
            ElementRegistration.SaveCommentDescription = info.flow.GetRuleText($@"Saved by {userContext.GetAccount().EmailAddress} on {DateUtilities.Now()}");

            // Complexity is the count of distinct index phrases. Example: phrases "age", "age",
            // "income" give Complexity 2. That distinct set then replaces the rule's stored phrase
            // rows.
            var phrases = info.flow.GetAllIndexPhrases().Distinct().ToArray();
            registration.Complexity = phrases.Length;
            SaveRulePhrases(registration.ComponentRegistrationId, phrases);
            
            // The behavior type is stored only for rules whose behavior may change: an empty
            // string when the rule has no behavior, otherwise the behavior's full type name.
            if (info.flow.CanChangeBehaviorType)
            {
                var behavior = info.flow.GetRuleBehavior();
                registration.BehaviorType = behavior == null ? string.Empty : behavior.GetType().FullName;
            }

            // The rule can adjust the registration after every field above is set and before
            // anything is stored.
            info.flow.BeforeSaveToRegistration(registration);

            // A non-empty preview selects the history-keeping save, which also stores the
            // thumbnail and preview. Otherwise only the serialized rule graph is saved with the
            // registration.
            if (ArrayUtilities.IsNotEmpty(preview))
            {
                ConfigurationStorageService.Instance.SaveWithHistory(userContext, registration, ObjectGraphSerializer.Serialize(info.flow), thumbnail, preview);
            } else
            {
                ConfigurationStorageService.Instance.SaveWithConfigurationData(userContext, registration, ObjectGraphSerializer.Serialize(info.flow));
            }

            // The changed flag is cleared only after storage returns, so an exception from storage
            // leaves RuleHasChanges reporting true.
            info.flow.ResetChanged();

            // Service code is generated after the save, and only when the rule asks for a service
            // and reports that one needs generating. After generation the rule is notified.
            if (info.flow.GenerateService && info.flow.ServiceNeedsGenerating())
            {
                new RuleServiceGenerator(info.flowId, false).GenerateService();
                info.flow.AfterServiceGeneration();
            }
            // With service generation off, any generated code stored for this rule id in the
            // GeneratedRuleServices bucket is removed.
            if (!info.flow.GenerateService)
            {
                TorveNor.Utilities.CodeGeneration.CodeBucket.CodeBucketHelper.RemoveCodeBucketWithId("GeneratedRuleServices", info.flowId);
            }
            // With dispose set, the edit session ends after saving, through the same private path
            // as CancelRuleEdit.
            if (dispose)
            {
                CancelRuleEdit(ruleSessionId);
            }
        }

        /// <summary>
        /// Replaces all phrase rows for the rule: first every row with this rule_id is deleted,
        /// then the new set is stored. Searches such as FindDuplicatesRules work from these rows.
        /// </summary>
        private static void SaveRulePhrases(string ruleID, string[] phrases)
        {
            ORM<RulePhrase> orm = new ORM<RulePhrase>();
            DeleteStatement deleteStatement = new DeleteStatement() { TableName = "rule_phrase" };
            deleteStatement.WhereSets.Add(new AndWhereSet(new WhereCondition[]
            {
                new FieldWhereCondition("rule_id", QueryMatchType.Equals, ruleID),
            }));
            orm.RunUpdateQuery(deleteStatement);
            // Null or empty phrases are skipped, duplicates are removed, and each phrase is stored
            // in lower case. With no phrases left, the rule has no phrase rows after the delete
            // above.
            var phraseObjects = phrases.Where(x => !String.IsNullOrEmpty(x)).Distinct().Select(x => new RulePhrase { RuleId = ruleID, Phrase = x.ToLower() }).ToArray();
            orm.Store(phraseObjects);
        }

        
        /// <summary>
        /// Public entry point that ignores the user context and ends the session through the
        /// private overload.
        /// </summary>
        public void CancelRuleEdit(AbstractUserContext userContext, String ruleSessionId)
        {
            CancelRuleEdit(ruleSessionId);
        }
        /// <summary>
        /// Ends an edit session without saving. The rule's cached external data is dropped, its
        /// handlers are detached, and the session is unregistered.
        /// </summary>
        private void CancelRuleEdit(String ruleSessionId)
        {
            Rule rule = GetFlowFromSession(ruleSessionId);
            rule.CachedExternalData = null; //clear cache

            // Handlers are detached before the session is removed, so the rule no longer raises
            // step or property notifications into this service.
            UnhookAllEvents(rule);
            UnregisterFlow(ruleSessionId);
        }

        /// <summary>
        /// Removes the handlers HookAllEvents added. New delegate instances still detach them,
        /// because C# delegate removal matches on target and method. The rule's own editing events
        /// are unhooked last, the reverse of the hooking order.
        /// </summary>
        public override void UnhookAllEvents(Rule rule)
        {
            rule.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnFlowPropertyChanged);
            rule.FlowStepAdded -= new FlowStepEventHandler<RuleStep>(OnRuleStepAdded);
            rule.FlowStepRemoved -= new FlowStepEventHandler<RuleStep>(OnRuleStepRemoved);
            rule.UnHookEditingEvents();
        }

        /// <summary>
        /// Created in Initialize around the initializing instance. Every instance, and the static
        /// entry point below, forwards property changes to it, so Initialize must run before any
        /// rule property change arrives.
        /// </summary>
        static RulePropertyChangedHandler propertyChangedHandler;

        /// <summary>
        /// Forwards the rule's property changes to the shared handler; the parent-refresh steps in
        /// the step handlers also come through here.
        /// </summary>
        protected override void OnFlowPropertyChanged(Object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            propertyChangedHandler.OnPropertyChanged(sender, args);
        }

        /// <summary>
        /// Static route to the same handler, for callers that hold no service instance.
        /// </summary>
        public static void OnFlowPropertyChangedStatic(Object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            propertyChangedHandler.OnPropertyChanged(sender, args);
        }

        public String GetEditContextForRule(AbstractUserContext userContext, String ruleSessionId)
        {
            String contextId = RulePropertiesContextRegistrator.GetRuleContextId(ruleSessionId);
            return contextId;
        }

        public String GetEditContextForRuleInputData(AbstractUserContext userContext, String ruleSessionId)
        {
            String contextId = RuleInputContextRegistrator.GetInputContextId(ruleSessionId);
            return contextId;
        }

        public String GetEditContextForRuleOutputs(AbstractUserContext userContext, String ruleSessionId)
        {
            String contextId = RuleOutputContextRegistrator.GetOutputContextId(ruleSessionId);
            return contextId;
        }

        public String GetEditContextForStep(AbstractUserContext userContext, String ruleSessionId, String ruleStepId)
        {
            String contextId = RuleStepContextRegistrator.GetRuleStepContextId(ruleSessionId, ruleStepId);
            return contextId;
        }

        public String GetAnchorConverterFlowContextForStep(AbstractUserContext userContext, string ruleSessionId, string ruleStepId)
        {
            // The registrator method name is used exactly as it is declared.
            String contextId = RuleAnchorContextProviderRegistrator.GetAncorConverterContextId(ruleSessionId, ruleStepId);

            return contextId;
        }

        public String GetAnchorMappingContextForStep(AbstractUserContext userContext, string ruleSessionId, string ruleStepId)
        {
            String contextId = RuleAnchorMappingContextRegistrator.GetAnchorMappingContextId(ruleSessionId, ruleStepId);
            return contextId;
        }

        public String GetEditContextForTruthTableRowResult(AbstractUserContext userContext, String ruleSessionId, String ruleStepId)
        {
            String contextId = RuleResultContextRegistrator.GetEditResultContextId(ruleSessionId, ruleStepId);
            return contextId;
        }

        public string GetEditContextForTruthTableSpecifiedResult(AbstractUserContext userContext, string ruleSessionId, string ruleStepId, string resultName)
        {
            String contextId = RuleSpecifiedResultContextRegistrator.GetEditSpecifiedContextId(ruleSessionId, ruleStepId, resultName);
            return contextId;
        }

        /// <summary>
        /// startWithMappings is passed on to the row registrator together with the session and step
        /// ids.
        /// </summary>
        public String GetEditContextForTruthTableRow(AbstractUserContext userContext, String ruleSessionId, String ruleStepId, bool startWithMappings)
        {
            String contextId = RuleEditRowContextRegistrator.GetEditRowContextId(ruleSessionId, ruleStepId, startWithMappings);
            return contextId;
        }

        public string GetInputMappingContextForStep(AbstractUserContext userContext, string ruleSessionId, string ruleStepId)
        {
            string contextId = RuleInputMappingContextRegistrator.GetInputMappingStepContextId(ruleSessionId, ruleStepId);
            return contextId;
        }

        /// <summary>
        /// Gets the sanitized data descriptions
        /// </summary>
        public DataDescription[] GetDataDescriptions(AbstractUserContext userContext, String ruleSessionId)
        {
            // Returns the sanitized data descriptions that RuleUtilities computes for the
            // session's rule.
            return RuleUtilities.GetSanitizedDataDescriptions(GetFlowFromSession(ruleSessionId));
        }

        /// <summary>
        /// Returns the children of a data path in the rule's inputs. The rule behavior can then
        /// rewrite them, so behaviors may add or hide branches.
        /// </summary>
        public DataDescription[] GetSubDataDescriptions(AbstractUserContext userContext, String ruleSessionId, String path)
        {
            Rule rule = GetFlowFromSession(ruleSessionId);
            if (String.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException(path);
            }

            // A null result from DataUtilities becomes an empty array before the behavior
            // processes the tree for this path.
            DataDescription[] dataDescriptions = DataUtilities.GetDataDescriptions(rule.GetFlowInputs(), path, DataDescriptionType.Read, false) ?? new DataDescription[0];

            return rule.GetRuleBehavior().ProcessTreeInputDeclaration(rule, path, dataDescriptions);
        }

        /// <summary>
        /// Returns the data visible at a path, either at rule level or from a step's point of view.
        /// For action-enabled rules, the id may also name an action.
        /// </summary>
        public DataDescription[] GetDataDescriptionsForStep(AbstractUserContext userContext, String ruleSessionId, String ruleStepId, string path)
        {
            // A blank step id means rule-level data: the whole sanitized set when path is also
            // blank, otherwise the branch below path.
            if (string.IsNullOrWhiteSpace(ruleStepId))
            {
                if (string.IsNullOrWhiteSpace(path))
                {
                    return GetDataDescriptions(userContext, ruleSessionId);
                }
                return this.GetSubDataDescriptions(userContext, ruleSessionId, path);
            }
            Rule rule = GetFlowFromSession(ruleSessionId);
            RuleStep step = rule.GetStepById(ruleStepId);
            if (step != null)
            {
                return RuleEngine.GetRuleStepInputs(step, path);
            }
            else
            {
                // An id that matches no step may be an action id on action-enabled rules. On other
                // rules it ends in a LoggedException.
                if (rule.AllowActions)
                {
                    return rule.GetDataDescriptionsForAction(ruleStepId, path);
                }
                else
                {
                    throw new LoggedException("No rule step found with Id: " + ruleStepId);
                }
            }
        }

        /// <summary>
        /// Same descriptions as GetDataDescriptionsForStep, each paired with the session's current
        /// sample data so the designer can show values. The sample data is fetched again for every
        /// description.
        /// </summary>
        public DataDescriptionWithValue[] GetDataDescriptionsWithValueForStep(AbstractUserContext userContext, String sessionId, String stepId, String path)
        {
            return GetDataDescriptionsForStep(userContext, sessionId, stepId, path).Select(dd => DataDescriptionWithValue.Create(dd, GetSessionSampleData(sessionId))).ToArray();
        }

        /// <summary>
        /// Searches breadth-first over the rule's selectable data tree for names containing the
        /// criteria, ignoring case. Each match comes back as a DataPair of its parent path and its
        /// description.
        /// </summary>
        public DataPair[] SearchDataDescriptions(AbstractUserContext userContext, String ruleSessionId, String criteria)
        {
            var dataDescs = GetDataDescriptions(userContext, ruleSessionId) ?? Array.Empty<DataDescription>();
            // Each queue entry is (depth, parent path, description). The selectable top-level
            // descriptions start at depth 0 with an empty parent path.
            Queue<Tuple<int, string, DataDescription>> queue = new Queue<Tuple<int, string, DataDescription>>(dataDescs.Where(d => d != null && d.DesignerSelectable).Select(d => new Tuple<int, string, DataDescription>(0, string.Empty, d)));
            List<DataPair> results = new List<DataPair>();
            while (queue.Count > 0)
            {
                Tuple<int, String, DataDescription> currTuple = queue.Dequeue();

                // The match is a case-insensitive substring test. Example: criteria "city" matches
                // "City" and "CityCode".
                if (currTuple.Item3.Name.ToLower().Contains(criteria.ToLower()) && currTuple.Item3.DesignerSelectable)
                {
                    results.Add(new DataPair(currTuple.Item2, currTuple.Item3));
                }
                // Children are expanded only while depth is below 4, so descriptions are reached
                // at depths 0 to 4. Example: Customer (0, "") leads to Address (1, "Customer"),
                // which leads to City (2, "Customer.Address").
                if (currTuple.Item1 < 4)
                {
                    // The child path is the parent path plus the current name, joined with a dot,
                    // or just the name at top level.
                    var newPath = String.IsNullOrEmpty(currTuple.Item2) ? currTuple.Item3.Name : currTuple.Item2 + '.' + currTuple.Item3.Name;
                    var subDataDescs = GetSubDataDescriptions(userContext, ruleSessionId, newPath) ?? new DataDescription[0];
                    foreach (var subDataDesc in subDataDescs)
                    {
                        queue.Enqueue(new Tuple<int, String, DataDescription>(currTuple.Item1 + 1, newPath, subDataDesc));
                    }
                }
            }
            return results.ToArray();
        }

        public DataPair[] SearchDataDescriptionsForStep(AbstractUserContext userContext, String ruleSessionId, String ruleStepId, String criteria)
        {
           // Step-level search that drops constant names first, then lets DataUtilities search up
           // to depth 5 in Read mode, starting from the step's root descriptions.
           return DataUtilities.SearchDataDescriptions(GetDataDescriptionsForStep(userContext, ruleSessionId, ruleStepId, String.Empty).Where(d => !Flow.IsConstantName(d.Name)).ToArray(), criteria, 5, DataDescriptionType.Read).ToDataPairs().ToArray();
        }

        public ValidationIssue[] GetValidationIssues(AbstractUserContext userContext, String ruleSessionId)
        {
            Rule rule = GetFlowFromSession(ruleSessionId);
            // Returns the validation issues of the whole rule; SaveRuleWithPreview uses the same
            // call to set IsInvalid and HasBreakingIssues.
            return rule.GetValidationIssues();
        }
        /// <summary>
        /// Returns the validation issues of one step. An unknown step id throws instead of
        /// returning an empty list.
        /// </summary>
        public ValidationIssue[] GetValidationIssuesForStep(AbstractUserContext userContext, String ruleSessionId, String ruleStepId)
        {
            Rule rule = GetFlowFromSession(ruleSessionId);
            RuleStep step = rule.GetStepById(ruleStepId);
            if (step == null)
            {
                throw new InvalidOperationException("Rule step not found.");
            }
            else
            {
                return step.GetValidationIssues();
            }
        }

        /// <summary>
        /// Builds display data for every step. When the rule has a display filter and is not an
        /// external-data rule, that filter is then applied to the result.
        /// </summary>
        public RuleStepDisplayData[] GetStepDisplayData(AbstractUserContext userContext, String ruleSessionId, bool applyFilter = false)
        {
            Rule rule = GetFlowFromSession(ruleSessionId);
            if (rule == null)
            {
                throw new InvalidOperationException("Rule not found.");
            }
            else
            {
                // Each step gets its filter flag on only when applyFilter is requested and the
                // rule actually has a display filter.
                RuleStepDisplayData[] displayData = rule.Steps.Select(step => step.GetDisplayData(false, applyFilter && rule.DisplayFilter != null)).ToArray();

                if (rule.DisplayFilter != null && !rule.IsExternalDataRule())
                {
                    //because some rules behaviors edit the actual flow
                    return RuleFilterHelper.ApplyFilter(displayData, rule.DisplayFilter);
                }
                return displayData;
            }
        }

        public DisplayFilter GetRuleDisplayFilter(AbstractUserContext userContext, String ruleSessionId)
        {
            Rule rule = GetFlowFromSession(ruleSessionId);
            return rule.DisplayFilter;
        }
        /// <summary>
        /// Replacing the filter counts as an edit, so the rule is marked changed and the filter is
        /// saved with it.
        /// </summary>
        public void SetRuleDisplayFilter(AbstractUserContext userContext, String ruleSessionId, DisplayFilter displayFilter)
        {
            Rule rule = GetFlowFromSession(ruleSessionId);
            rule.DisplayFilter = displayFilter;
            rule.SetChanged();
        }

        /// <summary>
        /// Reacts to a step being added to a rule in an open session. It records a rollback entry,
        /// notifies the client with the step's display data, refreshes the parent group, and for
        /// external-data rules refreshes the root step.
        /// </summary>
        protected void OnRuleStepAdded(Object sender, FlowStepEventArgs<RuleStep> args)
        {
            // Senders that are not a Rule, or rules with no open session, are ignored.
            Rule rule = sender as Rule;
            if (rule == null)
            {
                return;
            }
            String ruleSessionId;
            if (!FlowSessionExists(rule, out ruleSessionId))
            {
                return;
            }

            // With no client event session on the root user context, the handler stops before any
            // rollback entry is recorded or any event is sent.
            if (string.IsNullOrEmpty(UserContextHolder.GetRootUserContext().ClientEventSessionId))
                return;

            var changeData = "Rule Added";
            // A rollback entry labelled "Rule Added" is recorded for this session before the
            // client is told about the step.
            AddRollbackEvent(ruleSessionId, changeData);       

            ClientEventsService.SendEvent(ruleSessionId, new RuleServiceStepNotification(rule.Id, args.FlowStep.Id, RuleServiceNotificationType.Add)
            {
                DisplayData = args.FlowStep.DisplayData
            });

            // A "Children" change on the parent group is raised, so that group's change handling
            // also runs. Root steps have no parent and skip this.
            if (!string.IsNullOrEmpty(args.FlowStep.ParentGroupId))
            {
                RuleStep parent = (rule.Steps ?? new RuleStep[0]).FirstOrDefault(r => r.Id == args.FlowStep.ParentGroupId);
                if (parent != null)
                {
                    this.OnFlowPropertyChanged(parent, new System.ComponentModel.PropertyChangedEventArgs("Children"));
                }
            }

            //there is a connection between inputs to the flow and connections to external data which doesn't get picked up by the markup otherwise
            if (rule.IsExternalDataRule() && !string.IsNullOrEmpty(rule.ExternalDataSourceId))
            {
                rule.GetRootStep().OnPropertyChanged(nameof(Rule.ExternalDataSourceId));
            }
        }
        /// <summary>
        /// Counterpart of OnRuleStepAdded for removals. It sends a Delete notification without
        /// display data and records a "Rule Removed" rollback entry; it has no client-event-session
        /// check.
        /// </summary>
        protected void OnRuleStepRemoved(Object sender, FlowStepEventArgs<RuleStep> args)
        {
            Rule rule = sender as Rule;
            if (rule == null)
            {
                return;
            }
            String ruleSessionId;
            if (!FlowSessionExists(rule, out ruleSessionId))
            {
                return;
            }

            var changeData = "Rule Removed";
            AddRollbackEvent(ruleSessionId, changeData);

            ClientEventsService.SendEvent(ruleSessionId, new RuleServiceStepNotification(rule.Id, args.FlowStep.Id, RuleServiceNotificationType.Delete));

            if (!string.IsNullOrEmpty(args.FlowStep.ParentGroupId))
            {
                RuleStep parent = (rule.Steps ?? new RuleStep[0]).FirstOrDefault(r => r.Id == args.FlowStep.ParentGroupId);
                if (parent != null)
                {
                    this.OnFlowPropertyChanged(parent, new System.ComponentModel.PropertyChangedEventArgs("Children"));
                }
            }

            //there is a connection between inputs to the flow and connections to external data which doesn't get picked up by the markup otherwise
            if (rule.IsExternalDataRule() && !string.IsNullOrEmpty(rule.ExternalDataSourceId))
            {
                rule.GetRootStep().OnPropertyChanged(nameof(Rule.ExternalDataSourceId));
            }
        }

        /// <summary>
        /// Adds an ALL group and returns the client events it raised, filtered to this session.
        /// </summary>
        public FlowEditServiceEventsReturn AddAllGroupStepWithEvents(AbstractUserContext userContext, String ruleSessionId, String parentGroupId)
        {
            using (ThreadEventSink collector = ClientEventsService.GetThreadEventSink())
            {
                this.AddAllGroupStep(userContext, ruleSessionId, parentGroupId);
                return new FlowEditServiceEventsReturn { Events = collector.GetEvents(ruleSessionId) };
            }
        }

        /// <summary>
        /// Adds an ALL group either as a new root or under an ANY group. The rule keeps one root
        /// step, and ALL groups may only sit directly under ANY groups.
        /// </summary>
        public void AddAllGroupStep(AbstractUserContext userContext, String ruleSessionId, String parentGroupId)
        {
            Rule rule = GetFlowFromSession(ruleSessionId);
            rule.SetChanged();
            if (string.IsNullOrEmpty(parentGroupId))
            {
                // The root is the first step whose ParentGroupId is empty. A root that is not an
                // ANY group rejects a second root.
                RuleStep step = (rule.Steps ?? new RuleStep[0]).Where(s => s != null && string.IsNullOrEmpty(s.ParentGroupId)).FirstOrDefault();
                if (step != null && step.StepType != RuleStepType.AnyGroup)
                {
                    throw new InvalidOperationException("You can't have more than one root step.");
                }
                else
                {
                    // An existing ANY root is pushed down: the new ALL group becomes the root and
                    // the old root is re-parented under it. Example: root Any1 becomes All(new) →
                    // Any1 → its former children.
                    if (step != null)
                    {
                        RuleStep newGroup = new RuleStep(new AllGroupStep()) { ParentGroupId = string.Empty };
                        step.ParentGroupId = newGroup.Id;
                        rule.AddStep(newGroup);
                    }
                    else
                    {
                        // With no steps at all, the new ALL group simply becomes the root.
                        RuleStep step2 = new RuleStep(new AllGroupStep()) { ParentGroupId = string.Empty };
                        rule.AddStep(step2);
                    }
                }
            }
            else
            {
                RuleStep parentStep = rule.GetStepById(parentGroupId);
                if (parentStep == null)
                {
                    throw new InvalidOperationException("Specified parent id not found in rule tree.");
                }
                // A non-root ALL group is accepted only under an ANY group.
                if (parentStep.StepType != RuleStepType.AnyGroup)
                {
                    throw new InvalidOperationException("You can only add ALL groups to ANY groups.");
                }
                RuleStep newParentStep = new RuleStep(new AllGroupStep()) { ParentGroupId = parentStep.Id };
                rule.AddStep(newParentStep);
            }
        }

        /// <summary>
        /// Adds an ANY group and returns the client events it raised, filtered to this session.
        /// </summary>
        public FlowEditServiceEventsReturn AddAnyGroupStepWithEvents(AbstractUserContext userContext, String ruleSessionId, String parentGroupId)
        {
            using (ThreadEventSink collector = ClientEventsService.GetThreadEventSink())
            {
                this.AddAnyGroupStep(userContext, ruleSessionId, parentGroupId);
                return new FlowEditServiceEventsReturn { Events = collector.GetEvents(ruleSessionId) };
            }
        }

        /// <summary>
        /// Adds an ANY group, always with ALL groups under it so rule steps have somewhere to go. A
        /// new root gets one ALL child; a nested ANY gets two.
        /// </summary>
        public void AddAnyGroupStep(AbstractUserContext userContext, String ruleSessionId, String parentGroupId)
        {
            Rule rule = GetFlowFromSession(ruleSessionId);
            rule.SetChanged();

            if (string.IsNullOrEmpty(parentGroupId))
            {
                // Any existing step with an empty ParentGroupId counts as a root, so an ANY root
                // can only be added to an empty tree.
                if ((rule.Steps ?? Array.Empty<RuleStep>()).Where(s => s != null && string.IsNullOrEmpty(s.ParentGroupId)).Count() > 0)
                {
                    throw new InvalidOperationException("You can't have more than one root step.");
                }
                else
                {
                    // The ANY group is added before its ALL child, so the child's parent already
                    // exists when the step-added event for it fires.
                    RuleStep newAnyGroup = new RuleStep(new AnyGroupStep()) { ParentGroupId = string.Empty };
                    rule.AddStep(newAnyGroup);
                    rule.AddStep(new RuleStep(new AllGroupStep()) { ParentGroupId = newAnyGroup.Id });
                }
            }
            else
            {
                RuleStep parentStep = rule.GetStepById(parentGroupId);
                if (parentStep == null)
                {
                    throw new InvalidOperationException("Specified parent id not found in rule tree.");
                }
                // A nested ANY group must sit under an ALL group, the mirror of the ALL-under-ANY
                // rule.
                if (parentStep.StepType != RuleStepType.AllGroup)
                {
                    throw new InvalidOperationException("You can only add ANY groups to ALL groups.");
                }
                // Example: under ALL group G this yields G → Any(new) → {All1, All2}, added parent
                // first.
                RuleStep newAnyGroup = new RuleStep(new AnyGroupStep()) { ParentGroupId = parentStep.Id };
                RuleStep firstNewAllGroup = new RuleStep(new AllGroupStep()) { ParentGroupId = newAnyGroup.Id };
                RuleStep secondNewAllGroup = new RuleStep(new AllGroupStep()) { ParentGroupId = newAnyGroup.Id };
                rule.AddStep(newAnyGroup);
                rule.AddStep(firstNewAllGroup);
                rule.AddStep(secondNewAllGroup);
            }
        }

        /// <summary>
        /// Adds a rule step and returns the client events it raised, filtered to this session.
        /// </summary>
        public FlowEditServiceEventsReturn AddStepWithEvents(AbstractUserContext userContext, String ruleSessionId, String parentGroupId)
        {
            using (ThreadEventSink collector = ClientEventsService.GetThreadEventSink())
            {
                this.AddStep(userContext, ruleSessionId, parentGroupId);
                return new FlowEditServiceEventsReturn { Events = collector.GetEvents(ruleSessionId) };
            }
        }

        /// <summary>
        /// Adds an empty rule step under an existing ALL group. The parent id is required and must
        /// name an ALL group; there is no root case.
        /// </summary>
        public void AddStep(AbstractUserContext userContext, String ruleSessionId, String parentGroupId)
        {
            Rule rule = GetFlowFromSession(ruleSessionId);
            rule.SetChanged();
            RuleStep parentStep = rule.GetStepById(parentGroupId);
            if (parentStep == null)
            {
                throw new InvalidOperationException("Specified parent id not found in rule tree.");
            }
            if (parentStep.StepType != RuleStepType.AllGroup)
            {
                throw new InvalidOperationException("You can only add rule steps to ALL groups.");
            }
            // The new step is an empty RuleStep with no wrapped toolbox step yet; SetStep fills
            // that in later.
            RuleStep newStep = new RuleStep { ParentGroupId = parentStep.Id };
            if (rule.IsTruthTable)
            {
                // we want to disable on rule truth tables
                rule.CachedExternalData = null; //clear cache
                // In truth tables a new cell step starts disabled.
                newStep.IsDisabled = true;
            }
            rule.AddStep(newStep);
        }

        /// <summary>
        /// Adds one step under each given group, typically one per row for a new column, and
        /// returns all collected events at once. A null array adds nothing and returns the empty
        /// collection.
        /// </summary>
        public DataPair[] AddTruthTableStep(AbstractUserContext userContext, String ruleSessionId, String[] parentGroupIds)
        {
            DataPair[] events = null;

            using (ThreadEventSink collector = ClientEventsService.GetThreadEventSink())
            {
                foreach (string groupId in parentGroupIds ?? Array.Empty<string>())
                {
                    this.AddStep(userContext, ruleSessionId, groupId);
                }

                events = collector.GetEvents(ruleSessionId);
            }

            return events;
        }

        /// <summary>
        /// Adds a truth table row and returns the events the addition raised, filtered to this
        /// session.
        /// </summary>
        public DataPair[] AddTruthTableRowWithEvents(AbstractUserContext userContext, String ruleSessionId, String rootGroupId)
        {
            DataPair[] events = null;

            using (ThreadEventSink collector = ClientEventsService.GetThreadEventSink())
            {
                AddTruthTableRow(userContext, ruleSessionId, rootGroupId);
                events = collector.GetEvents(ruleSessionId);
            }

            return events;
        }

        /// <summary>
        /// Adds a row under the truth table's root group. The first ANY group directly under the
        /// root is reused, or created when missing, and TruthTableHelper builds the row inside it.
        /// </summary>
        public void AddTruthTableRow(AbstractUserContext userContext, String ruleSessionId, String rootGroupId)
        {
            Rule rule = GetFlowFromSession(ruleSessionId);
            rule.SetChanged();

            RuleStep rootGroup = rule.GetStepById(rootGroupId);
            // Only the first ANY child of the root is considered, so every row is added to the
            // same ANY group.
            RuleStep currentActiveRuleGroup = (rule.Steps ?? Array.Empty<RuleStep>()).FirstOrDefault(s => s.ParentGroupId == rootGroupId && s.StepType == RuleStepType.AnyGroup);
            if (currentActiveRuleGroup == null)
            {
                currentActiveRuleGroup = new RuleStep(new AnyGroupStep()) { ParentGroupId = rootGroupId };
                rule.AddStep(currentActiveRuleGroup);
            }

            TruthTableHelper.AddRow(rule, currentActiveRuleGroup);
        }

        /// <summary>
        /// Lists toolbox categories for the given path of nodes: root categories when nodes is
        /// empty, otherwise the subcategories. When a step id is given, the step's anchor data
        /// scopes the list.
        /// </summary>
        public String[] GetToolboxCategories(AbstractUserContext userContext, String ruleSessionId, String ruleStepId, String[] nodes)
        {
            Rule rule = GetFlowFromSession(ruleSessionId);

            DataDescription anchor = null;
            if (!String.IsNullOrEmpty(ruleStepId))
            {
                RuleStep step = rule.GetStepById(ruleStepId);
                if (step == null)
                {
                    throw new InvalidOperationException("Rule step not found.");
                }
                // A step without anchor data gets no categories at all.
                anchor = step.AnchorData;
                if (anchor == null)
                {
                    return Array.Empty<string>();
                }
            }

            var behavior = rule.GetRuleBehavior();
            // When the rule's behavior is itself a toolbox filter, its categories are returned as
            // the factory gives them. Otherwise each category is checked with
            // ToolboxFilterRuleBehavior.IsAllowed, using the final argument true for category
            // checks.
            if (behavior is ToolboxFilter.ToolboxFilterRuleBehavior)
            {
                if(nodes == null || nodes.Length == 0)
                    return toolboxFactory.GetRootCategories(rule.Id, anchor, rule.FolderId);

                return toolboxFactory.GetSubCategories(nodes, rule.Id, anchor, rule.FolderId);
            }

            if (nodes == null || nodes.Length == 0)
            {
                return toolboxFactory.GetRootCategories(rule.Id, anchor, rule.FolderId)
                    .Where(c => ToolboxFilter.ToolboxFilterRuleBehavior.IsAllowed(rule, ToolboxFilter.ToolboxFilterType.Rule, Array.Empty<string>(), c, true)).ToArray();
            }

            return toolboxFactory.GetSubCategories(nodes, rule.Id, anchor, rule.FolderId)
                .Where(c => ToolboxFilter.ToolboxFilterRuleBehavior.IsAllowed(rule, ToolboxFilter.ToolboxFilterType.Rule, nodes, c, true)).ToArray();
        }

        /// <summary>
        /// Returns the toolbox steps under a category path, shaped by the rule behavior's
        /// ProcessSteps. Unless that behavior is a toolbox filter, each step's label is also
        /// checked with IsAllowed, using the final argument false for step checks.
        /// </summary>
        public FlowStepToolboxInformation[] GetToolboxStepsInformation(AbstractUserContext userContext, String ruleSessionId, string ruleStepId, String[] nodes)
        {
            Rule rule = GetFlowFromSession(ruleSessionId);

            DataDescription anchor = null;
            if (!String.IsNullOrEmpty(ruleStepId))
            {
                RuleStep step = rule.GetStepById(ruleStepId);
                if (step == null)
                {
                    throw new InvalidOperationException("Rule step not found.");
                }
                anchor = step.AnchorData;
                if (anchor == null)
                {
                    return Array.Empty<FlowStepToolboxInformation>();
                }
            }

            // The anchor stays null for rule-level requests, so the factory offers steps without
            // anchor scoping.
            var results = toolboxFactory.GetStepsInformation(nodes, rule.Id, anchor, rule.FolderId);

            var ruleBehavior = rule.GetRuleBehavior();
            if (ruleBehavior is ToolboxFilter.ToolboxFilterRuleBehavior)
            {
                return ruleBehavior.ProcessSteps(rule, anchor, nodes, results);
            }

            return ruleBehavior
                .ProcessSteps(rule, anchor, nodes, results)
                .Where(c => ToolboxFilter.ToolboxFilterRuleBehavior.IsAllowed(rule, ToolboxFilter.ToolboxFilterType.Rule, nodes, c.Label, false)).ToArray();
        }

        /// <summary>
        /// Free-text toolbox search for the rule or for one anchored step. maxRecords is not
        /// applied in this method.
        /// </summary>
        public FlowStepToolboxInformation[] SearchToolboxStepsInformation(AbstractUserContext context, string ruleSessionId, string ruleStepId, string searchString, int maxRecords)
        {
            Rule rule = GetFlowFromSession(ruleSessionId);

            DataDescription anchor = null;
            if (!String.IsNullOrEmpty(ruleStepId))
            {
                RuleStep step = rule.GetStepById(ruleStepId);
                if (step == null)
                {
                    throw new InvalidOperationException("Rule step not found.");
                }

                anchor = step.AnchorData;
                if (anchor == null)
                {
                    return Array.Empty<FlowStepToolboxInformation>();
                }
            }

            // Only factories that implement ISearchableRuleStepFactory can search. Otherwise the
            // result is empty once it has been through the behavior.
            var sourceSearchableFactory = toolboxFactory as ISearchableRuleStepFactory;
            var results = sourceSearchableFactory != null ? sourceSearchableFactory.SearchStepsInformation(rule.Id, anchor, rule.FolderId, searchString) : null;

            return rule.GetRuleBehavior().ProcessSteps(rule, anchor, Array.Empty<string>(), results ?? Array.Empty<FlowStepToolboxInformation>())
                .Where(c => ToolboxFilter.ToolboxFilterRuleBehavior.IsAllowed(rule, ToolboxFilter.ToolboxFilterType.Rule, Array.Empty<string>(), c.Label, false)).ToArray();
        }

        /// <summary>
        /// Flattens the toolbox into one list by walking category paths breadth-first and
        /// collecting the steps found under each path. Example: root categories [Math] with a
        /// subcategory Compare gives paths [Math] and then [Math, Compare].
        /// </summary>
        public FlowStepToolboxInformation[] GetFlatToolboxStepsInformation(AbstractUserContext userContext, String ruleSessionId, String ruleStepId)
        {
            Queue<String[]> queue = new Queue<String[]>();
            foreach (String category in GetToolboxCategories(userContext, ruleSessionId, ruleStepId, Array.Empty<String>()))
            {
                queue.Enqueue(new String[] { category });
            }

            List<FlowStepToolboxInformation> result = new List<FlowStepToolboxInformation>();
            while (queue.Count > 0)
            {
                String[] currNodes = queue.Dequeue();
                // Each subcategory extends the current path by one node and goes to the back of
                // the queue, so shallower paths are handled first.
                foreach (String category in GetToolboxCategories(userContext, ruleSessionId, ruleStepId, currNodes))
                {
                    queue.Enqueue(currNodes.Concat(new String[] { category }).ToArray());
                }

                // Steps directly at the toolbox root (empty path) are not collected, because only
                // paths with at least one category node go through the queue.
                var stepInfo = GetToolboxStepsInformation(userContext, ruleSessionId, ruleStepId, currNodes);
                if (stepInfo != null && stepInfo.Length > 0)
                {
                    result.AddRange(stepInfo);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Sets which data path a step is anchored to, then marks the rule changed. An unknown step
        /// id throws with the id in the message.
        /// </summary>
        public void SetStepAnchorData(AbstractUserContext userContext, String ruleSessionId, String ruleStepId, String dataPath)
        {
            Rule rule = GetFlowFromSession(ruleSessionId);
            RuleStep step = rule.GetStepById(ruleStepId);
            if (step == null)
            {
                throw new InvalidOperationException("Rule step with id = '" + ruleStepId + "' not found.");
            } else
            {
                rule.SetChanged();
                step.SetMappingByPath(dataPath);
            }
        }

        /// <summary>
        /// Applies the same anchor path to every step of a truth table column. For external-data
        /// rules it then clears the cached data and raises ExternalDataSourceId on the root step so
        /// dependent displays recompute.
        /// </summary>
        public void SetTruthTableAnchorData(AbstractUserContext userContext, String ruleSessionId, String[] columnSteps, String dataPath)
        {
            foreach (String step in columnSteps ?? Array.Empty<String>())
            {
                SetStepAnchorData(userContext, ruleSessionId, step, dataPath);
            }

            Rule rule = GetFlowFromSession(ruleSessionId);
            if (rule != null && rule.IsExternalDataRule() && !string.IsNullOrEmpty(rule.ExternalDataSourceId))
            {
                rule.CachedExternalData = null; //clear cache
                rule.GetRootStep().OnPropertyChanged(nameof(Rule.ExternalDataSourceId));
                rule.SetChanged();
            }
        }

        /// <summary>
        /// Replaces a step's toolbox step and returns the client events it raised, filtered to this
        /// session.
        /// </summary>
        public FlowEditServiceEventsReturn SetStepWithEvents(AbstractUserContext userContext, String ruleSessionId, String ruleStepId, String[] toolboxNodes, String toolboxStepId)
        {
            using (ThreadEventSink collector = ClientEventsService.GetThreadEventSink())
            {
                this.SetStep(userContext, ruleSessionId, ruleStepId, toolboxNodes, toolboxStepId);
                return new FlowEditServiceEventsReturn { Events = collector.GetEvents(ruleSessionId) };
            }
        }

        /// <summary>
        /// Replaces what a step does with a step built by the toolbox factory. The RuleStep keeps
        /// its id, parent and anchor; only its wrapped step changes.
        /// </summary>
        public void SetStep(AbstractUserContext userContext, String ruleSessionId, String ruleStepId, String[] toolboxNodes, String toolboxStepId)
        {
            Rule rule = GetFlowFromSession(ruleSessionId);
            RuleStep existingStep = rule.GetStepById(ruleStepId);
            if (existingStep == null)
            {
                throw new InvalidOperationException("Rule step not found.");
            }

            // The new step is created for the existing step's anchor data, so it works on the data
            // the step is already anchored to.
            IRuleStep newStep = toolboxFactory.CreateStep(toolboxNodes, existingStep.AnchorData, toolboxStepId);
            // Method-invocation steps get BeforeEvaluate before they are attached to the rule
            // step.
            if (newStep is InvokeMethodRuleStep invokeStep)
            {
                invokeStep.BeforeEvaluate();
            }
            rule.SetChanged();
            existingStep.WrappedStep = newStep;
        }

        /// <summary>
        /// Applies the same toolbox step to every cell of a column. For external-data rules it then
        /// drops the cached data and refreshes the root step.
        /// </summary>
        public void SetTruthTableStep(AbstractUserContext userContext, String ruleSessionId, String[] columnSteps, String[] toolboxNodes, String toolboxStepId)
        {
            foreach (String step in columnSteps ?? Array.Empty<String>())
            {
                SetStep(userContext, ruleSessionId, step, toolboxNodes, toolboxStepId);
            }

            Rule rule = GetFlowFromSession(ruleSessionId);
            rule.SetChanged();
            if (rule.IsExternalDataRule() && !string.IsNullOrEmpty(rule.ExternalDataSourceId))
            {
                rule.CachedExternalData = null; //clear cache
                rule.GetRootStep().OnPropertyChanged(nameof(Rule.ExternalDataSourceId));
            }
        }

        /// <summary>
        /// Sets a truth table cell's editable input through TruthTableHelper, then raises a
        /// property change with no property name so the step's display refreshes.
        /// </summary>
        public void SetTruthTableEditableValue(AbstractUserContext userContext, String ruleSessionId, String ruleStepId, String cellValue)
        {
            Rule rule = GetFlowFromSession(ruleSessionId);
            RuleStep step = rule.GetStepById(ruleStepId);
            if (step == null)
            {
                throw new InvalidOperationException("Rule step not found.");
            }

            TruthTableHelper.SetStepInput(step, cellValue);

            step.OnPropertyChanged(null);

            rule.SetChanged();
        }

        public FlowEditServiceEventsReturn RemoveStepWithEvents(AbstractUserContext userContext, String ruleSessionId, String ruleStepId)
        {
            using (ThreadEventSink collector = ClientEventsService.GetThreadEventSink())
            {
                this.RemoveStep(userContext, ruleSessionId, ruleStepId);
                return new FlowEditServiceEventsReturn { Events = collector.GetEvents(ruleSessionId) };
            }
        }

        /// <summary>
        /// Removes a step from the rule. Truth tables drop their cached external data first, even
        /// when the id turns out to be unknown and an exception follows.
        /// </summary>
        public void RemoveStep(AbstractUserContext userContext, String ruleSessionId, String ruleStepId)
        {
            Rule rule = GetFlowFromSession(ruleSessionId);
            if (rule.IsTruthTable)
            {
                rule.CachedExternalData = null; //clear cache
            }
            RuleStep stepToRemove = rule.GetStepById(ruleStepId);
            if (stepToRemove == null)
            {
                throw new InvalidOperationException("Rule step not found.");
            }
            
            rule.RemoveStep(stepToRemove);
        }

        /// <summary>
        /// Removes every step of a column one at a time. An unknown id throws and stops the loop,
        /// leaving any earlier steps already removed.
        /// </summary>
        public void RemoveTruthTableColumn(AbstractUserContext userContext, String ruleSessionId, String[] ruleStepIds)
        {
            foreach (String ruleStepId in ruleStepIds ?? Array.Empty<string>())
            {
                this.RemoveStep(userContext, ruleSessionId, ruleStepId);
            }
        }

        /// <summary>
        /// Packs the session (id and rule) under "session" and the step display data under "steps",
        /// for a client that loads both together.
        /// </summary>
        public DataPair[] GetAllRuleEntities(AbstractUserContext userContext, String sessionId, bool applyFilter = false)
        {
            Rule rule = GetFlowFromSession(sessionId);
            RuleEditSession session = new RuleEditSession(sessionId, rule);
            var displayData = GetStepDisplayData(userContext, sessionId, applyFilter);
            return new DataPair[]
            {
                new DataPair("session", session),
                new DataPair("steps", displayData)
            };
        }

        /// <summary>
        /// Reports whether the client has anything in the copy/paste cache; a null or empty entry
        /// counts as nothing to paste.
        /// </summary>
        public bool CanPasteRuleStep(AbstractUserContext userContext, String clientId)
        {
            byte[] data = copyPasteRepository[clientId];
            return data != null && data.Length > 0;
        }

        /// <summary>
        /// Copies a step to the client's cache and returns any client events raised, filtered to
        /// this session.
        /// </summary>
        public FlowEditServiceEventsReturn CopyRuleStepWithEvents(AbstractUserContext userContext, String clientId, String ruleSessionId, String ruleStepId)
        {
            using (ThreadEventSink collector = ClientEventsService.GetThreadEventSink())
            {
                this.CopyRuleStep(userContext, clientId, ruleSessionId, ruleStepId);
                return new FlowEditServiceEventsReturn { Events = collector.GetEvents(ruleSessionId) };
            }
        }

        /// <summary>
        /// Static, time-bound cache of serialized steps keyed by client id, shared by all instances
        /// and rule sessions. Its two TimeSpan arguments are 30 and 20 minutes.
        /// </summary>
        static TimeBoundCache<String, byte[]> copyPasteRepository = new TimeBoundCache<string, byte[]>(TimeSpan.FromMinutes(30), TimeSpan.FromMinutes(20));

        /// <summary>
        /// Serializes a step into the cache under the client id, replacing that client's previous
        /// copy. The rule itself is not changed.
        /// </summary>
        public void CopyRuleStep(AbstractUserContext userContext, String clientId, String ruleSessionId, String ruleStepId)
        {
            Rule rule = GetFlowFromSession(ruleSessionId);
            RuleStep ruleStep = rule.GetStepById(ruleStepId);
            if (ruleStep == null)
            {
                throw new InvalidOperationException("Rule step not found.");
            }
            copyPasteRepository[clientId] = ObjectGraphSerializer.Serialize(ruleStep);
        }


        /// <summary>
        /// Pastes and returns the collected events, with the paste's success flag attached through
        /// Also and SetResult.
        /// </summary>
        public FlowEditServiceEventsReturn PasteRuleStepWithEvents(AbstractUserContext userContext, String clientId, String ruleSessionId, String parentRuleStepId)
        {
            using (ThreadEventSink threadEventSink = ClientEventsService.GetThreadEventSink())
            {
                bool IsPasted = this.PasteRuleStep(userContext, clientId, ruleSessionId, parentRuleStepId);
                return new FlowEditServiceEventsReturn { Events = threadEventSink.GetEvents(ruleSessionId) }.Also(it => it.SetResult(IsPasted));
            }
        }

        /// <summary>
        /// NOTE: Paste Rule Step method will return FALSE if copied element can't be converted to RuleStep (e.g. paste ListItem)
        /// </summary>
        public bool PasteRuleStep(AbstractUserContext userContext, String clientId, String ruleSessionId, String parentRuleStepId)
        {
            // An empty cache entry means nothing to paste, and the method returns false without
            // touching the rule.
            byte[] data = copyPasteRepository[clientId];
            if (data == null || data.Length == 0)
            {
                return false;
            }
            RuleStep ruleStep = null;
            // Cached bytes that fail to deserialize as a RuleStep make the paste return false
            // instead of throwing.
            try
            {
                ruleStep = ObjectGraphSerializer.Deserialize<RuleStep>(data, ReferenceUpdatePolicy.NoUpdate);
            }
            catch
            {
                ruleStep = null;
            }

            if (ruleStep == null)
            {
                return false;
            }

            Rule rule = GetFlowFromSession(ruleSessionId);
            // The rule is marked changed before the parent checks, so a rejected paste still
            // leaves the rule flagged as changed.
            rule.SetChanged();
            RuleStep parentRuleStep = rule.GetStepById(parentRuleStepId);
            if (parentRuleStep == null)
            {
                throw new ArgumentException("Rule step not found.", "parentRuleStepId");
            }
            else
            {
                // Nesting rules enforced here: plain steps only under ALL groups, ALL groups only
                // under ANY groups, ANY groups only under ALL groups.
                if (ruleStep.StepType == RuleStepType.Step && parentRuleStep.StepType != RuleStepType.AllGroup)
                {
                    throw new InvalidOperationException("You can only add rule steps to ALL groups.");
                }
                if (ruleStep.StepType == RuleStepType.AllGroup && parentRuleStep.StepType != RuleStepType.AnyGroup)
                {
                    throw new InvalidOperationException("You can only add ALL groups to ANY groups.");
                }
                if (ruleStep.StepType == RuleStepType.AnyGroup && parentRuleStep.StepType != RuleStepType.AllGroup)
                {
                    throw new InvalidOperationException("You can only add ANY groups to ALL groups.");
                }
                // The pasted step gets a new GUID id ending in ".copy", so it never takes the id
                // of the step it was copied from. Pasting the same data twice still gives two
                // distinct ids.
                ruleStep.Id = Guid.NewGuid().ToString() + ".copy";
                ruleStep.ParentGroupId = parentRuleStep.Id;
                rule.AddStep(ruleStep);
            }
            return true;
        }

        /// <summary>
        /// Wraps the editors the step exposes into ObjectEditorInformation; an unknown step id
        /// throws.
        /// </summary>
        public ObjectEditorInformation GetRuleStepEditors(AbstractUserContext userContext, String ruleSessionId, String ruleStepId)
        {
            Rule rule = GetFlowFromSession(ruleSessionId);
            RuleStep ruleStep = rule.GetStepById(ruleStepId);
            if (ruleStep == null)
            {
                throw new InvalidOperationException("Rule step not found.");
            }
            return new ObjectEditorInformation(ruleStep.GetEditors());
        }

        /// <summary>
        /// Looks for stored rules that share index phrases with the rule being edited. The
        /// in-memory rule's phrases are sent to a stored procedure together with ruleId.
        /// </summary>
        public SimilarRule[] FindDuplicatesRules(AbstractUserContext userContext, String ruleSessionId, String ruleId)
        {
            Rule rule = GetFlowFromSession(ruleSessionId);
            var phrases = rule.GetAllIndexPhrases();
            // A rule with no index phrases skips the database call and returns an empty result.
            if (ArrayUtilities.IsEmpty(phrases))
            {
                return new SimilarRule[0];
            }

            DynamicORM orm = new DynamicORM();
            // Phrases are passed to the procedure as one comma-joined string. Example: ["age",
            // "income"] becomes "age,income".
            string phrasesList = string.Join(",", phrases);
            DataSet ds = orm.RunQuery(new ExecuteStoredProcedureWithReturn("FindDuplicatesRules",
                new ProcedureParam("ruleId", ruleId),
                new ProcedureParam("phrasesList", phrasesList)));

            var results = new List<SimilarRule>();
            if (ds != null && ds.Tables.Count > 0)
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    if (!row.IsNull("entity_name")) //this sp can return record with cr_id but without entity_name if any of words is too long to be index
                    {
                        // Display names take the form "name [path]", with an empty path when
                        // full_path is null. Example: "Rule A [Folder/Sub]".
                        results.Add(new SimilarRule()
                        {
                            DisplayName = string.Format("{0} [{1}]", row["entity_name"], row.IsNull("full_path") ? "" : (string)row["full_path"]),
                            RuleId = (string)row["component_registration_id"]
                        });
                    }

                }
            }
            return results.ToArray();
        }

        /// <summary>
        /// Adds a further step factory to the toolbox. It is only valid after Initialize has
        /// created the composite factory; before that, a LoggedException is thrown.
        /// </summary>
        public void RegisterRuleStepFactory(IRuleStepFactory factory)
        {
            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }
            if (toolboxFactory == null)
            {
                throw new LoggedException("root toolbox factory has not been initialized");
            }
            ((CompositeRuleStepFactory)toolboxFactory).AddFactory(factory);
        }

        /// <summary>
        /// Static root toolbox factory, set by Initialize to a CompositeRuleStepFactory.
        /// RegisterRuleStepFactory relies on that type when casting.
        /// </summary>
        private static IRuleStepFactory toolboxFactory = null;

        /// <summary>
        /// Builds the toolbox from eight factories in a fixed order and creates the shared
        /// property-change handler. The registered-step factory is tied to the system Components
        /// folder of the current user context.
        /// </summary>
        public virtual void Initialize()
        {
            String componentsFolderId = FolderService.Instance.GetSystemFolderID(UserContextHolder.GetCurrent(), TorveNor.ServiceLayer.Services.Folder.SystemFolder.Components);
            CompositeRuleStepFactory factory = new CompositeRuleStepFactory();
            factory.AddFactory(new EqualsRuleStepFactory());
            factory.AddFactory(new EvaluateRuleStepFactory());
            factory.AddFactory(new ListsRuleStepFactory());
            factory.AddFactory(new DefinedEvaluateRuleFactory());
            factory.AddFactory(new ExistsRuleStepFactory());
            factory.AddFactory(new RegisteredRuleStepFactory(componentsFolderId));
            factory.AddFactory(new RuleEngineExtensionsFactory());
            factory.AddFactory(new ListRuleStepFactory());
            toolboxFactory = factory;

            // The handler wraps this instance and is stored statically, so a later Initialize call
            // replaces it for every instance.
            propertyChangedHandler = new RulePropertyChangedHandler(this);
        }

        /// <summary>
        /// Moves a step up among its siblings and returns the client events raised, filtered to
        /// this session.
        /// </summary>
        public FlowEditServiceEventsReturn MoveStepUpWithEvents(AbstractUserContext userContext, string ruleSessionId, string stepId)
        {
            using (ThreadEventSink collector = ClientEventsService.GetThreadEventSink())
            {
                this.MoveStepUp(userContext, ruleSessionId, stepId);
                return new FlowEditServiceEventsReturn { Events = collector.GetEvents(ruleSessionId) };
            }
        }
        /// <summary>
        /// Swaps a step with its previous sibling in the same group. Root steps (empty parent) and
        /// unknown ids throw; a first step is left where it is.
        /// </summary>
        public void MoveStepUp(AbstractUserContext userContext, string ruleSessionId, string stepId)
        {
            Rule rule = GetFlowFromSession(ruleSessionId);
            RuleStep step = rule?.GetStepById(stepId);
            if (step == null || String.IsNullOrWhiteSpace(step.ParentGroupId))
            {
                throw new InvalidOperationException("Rule step not found or not a member of a group.");
            }
            var siblings = rule.GetStepsByParentId(step.ParentGroupId).ToArray();
            if (siblings.Length == 0 || siblings[0] == step)
                return; //already first step

            // Example: siblings [A, B, C] with step C calls MoveStepBeforeStep(C, B), giving [A,
            // C, B]. A move notification is sent only when the rule reports success.
            for (int i = 1; i < siblings.Length; i++)
            {
                if (siblings[i] == step)
                {
                    if (!rule.MoveStepBeforeStep(step.Id, siblings[i-1].Id))
                        break;
                    ClientEventsService.SendEvent(ruleSessionId, RuleServiceStepNotification.CreateMoveStepNotification(rule, step));
                    break;
                }
            }
        }

        /// <summary>
        /// Moves a step down among its siblings and returns the client events raised, filtered to
        /// this session.
        /// </summary>
        public FlowEditServiceEventsReturn MoveStepDownWithEvents(AbstractUserContext userContext, String ruleSessionId, String stepId)
        {
            using (var collector = ClientEventsService.GetThreadEventSink())
            {
                this.MoveStepDown(userContext, ruleSessionId, stepId);
                return new FlowEditServiceEventsReturn { Events = collector.GetEvents(ruleSessionId) };
            }
        }
        /// <summary>
        /// Mirror of MoveStepUp: swaps a step with its next sibling. Example: [A, B, C] with step A
        /// calls MoveStepAfterStep(A, B), giving [B, A, C]; a last step is left where it is.
        /// </summary>
        public void MoveStepDown(AbstractUserContext userContext, string ruleSessionId, string stepId)
        {
            Rule rule = GetFlowFromSession(ruleSessionId);
            RuleStep step = rule?.GetStepById(stepId);
            if (step == null || String.IsNullOrWhiteSpace(step.ParentGroupId))
            {
                throw new InvalidOperationException("Rule step not found or not a member of a group.");
            }
            var siblings = rule.GetStepsByParentId(step.ParentGroupId).ToArray();
            if (siblings.Length == 0 || siblings[siblings.Length-1] == step)
                return; //already last step

            for (int i = 0; i < siblings.Length-1; i++)
            {
                if (siblings[i] == step)
                {
                    if (!rule.MoveStepAfterStep(step.Id, siblings[i+1].Id))
                        break;
                    ClientEventsService.SendEvent(ruleSessionId, RuleServiceStepNotification.CreateMoveStepNotification(rule, step));
                    break;
                }
            }
        }

        /// <summary>
        /// Enables or disables one step and marks the rule changed. Any step type is accepted here.
        /// </summary>
        public void SetTruthTableStepDisabled(AbstractUserContext userContext, String ruleSessionId, string ruleStepId, bool isDisabled)
        {
            Rule rule = GetFlowFromSession(ruleSessionId);
            RuleStep step = rule?.GetStepById(ruleStepId);
            if (step == null)
            {
                throw new InvalidOperationException("Rule step not found.");
            }

            step.IsDisabled = isDisabled;
            rule.SetChanged();
        }

        /// <summary>
        /// Moves a truth table row up and returns the events raised, or null when the row is
        /// already first.
        /// </summary>
        public DataPair[] MoveTruthTableRowUp(AbstractUserContext userContext, String ruleSessionId, string rowId)
        {
            DataPair[] events = null;

            using (var collector = ClientEventsService.GetThreadEventSink())
            {
                Rule rule = GetFlowFromSession(ruleSessionId);
                RuleStep row = rule?.GetStepById(rowId);
                if (row == null || String.IsNullOrWhiteSpace(row.ParentGroupId))
                {
                    throw new InvalidOperationException("Rule step not found or not a member of a group.");
                }
                // Rows come from TruthTableHelper.GetRows for the whole rule, not from the row's
                // siblings. Example: rows [R1, R2, R3] with row R3 moves R3 before R2.
                List<RuleStep> rows = TruthTableHelper.GetRows(rule).ToList();
                var rowIndex = rows.FindIndex(item => item == row);
                if (rows.Count == 0 || rowIndex == 0)
                    return null; //already first step

                if (rule.MoveStepBeforeStep(row.Id, rows[rowIndex - 1].Id))
                {
                    ClientEventsService.SendEvent(ruleSessionId,
                        RuleServiceStepNotification.CreateMoveStepNotification(rule, row));
                }

                events = collector.GetEvents(ruleSessionId);
            }

            return events;
        }

        /// <summary>
        /// Moves a truth table row down among its sibling steps and returns the events raised, or
        /// null when the row is already last. After the events are read, the rule is marked
        /// changed.
        /// </summary>
        public DataPair[] MoveTruthTableRowDown(AbstractUserContext userContext, String ruleSessionId, string rowId)
        {
            DataPair[] events = null;

            using (var collector = ClientEventsService.GetThreadEventSink())
            {
                Rule rule = GetFlowFromSession(ruleSessionId);
                RuleStep step = rule?.GetStepById(rowId);
                if (step == null || String.IsNullOrWhiteSpace(step.ParentGroupId))
                {
                    throw new InvalidOperationException("Rule step not found or not a member of a group.");
                }

                var siblings = rule.GetStepsByParentId(step.ParentGroupId).ToArray();
                if (siblings.Length == 0 || siblings[siblings.Length - 1] == step)
                    return null; //already last step

                for (int i = 0; i < siblings.Length - 1; i++)
                {
                    if (siblings[i] == step)
                    {
                        if (!rule.MoveStepAfterStep(step.Id, siblings[i + 1].Id))
                            break;

                        ClientEventsService.SendEvent(ruleSessionId,
                            RuleServiceStepNotification.CreateMoveStepNotification(rule, step));
                        break;
                    }
                }

                events = collector.GetEvents(ruleSessionId);
                rule.SetChanged();
            }

            return events;
        }

        public FlowEditServiceEventsReturn SetRuleStepNotStateWithEvents(AbstractUserContext userContext, String ruleSessionId, String ruleId, bool evaluateWithNot)
        {
            using (ThreadEventSink collector = ClientEventsService.GetThreadEventSink())
            {
                this.SetRuleStepNotState(userContext, ruleSessionId, ruleId, evaluateWithNot);
                return new FlowEditServiceEventsReturn { Events = collector.GetEvents(ruleSessionId) };
            }
        }
        /// <summary>
        /// Sets whether a plain step's result is negated. Groups and unknown ids throw; the rule is
        /// marked changed before the flag is set.
        /// </summary>
        public void SetRuleStepNotState(AbstractUserContext userContext, String ruleSessionId, String ruleStepId, bool evaluateWithNot)
        {
            Rule rule = GetFlowFromSession(ruleSessionId);
            RuleStep ruleStep = rule?.GetStepById(ruleStepId);
            if (ruleStep == null || ruleStep.StepType != RuleStepType.Step)
            {
                throw new InvalidOperationException("Rule step not found or not valid.");
            }
            rule.SetChanged();
            ruleStep.EvaluateWithNot = evaluateWithNot;
        }

        /// <summary>
        /// Applies the same NOT setting to every cell of a column; a null array does nothing.
        /// </summary>
        public void SetTruthTableNotState(AbstractUserContext userContext, String ruleSessionId, String[] columnSteps, bool evaluateWithNot)
        {
            foreach (String ruleStepId in columnSteps ?? new string[0])
            {
                this.SetRuleStepNotState(userContext, ruleSessionId, ruleStepId, evaluateWithNot);
            }
        }

        /// <summary>
        /// Opens a temporary session, reads each step's display data and closes the session again,
        /// so the debugger gets display data without a session staying open. Any unsaved state is
        /// discarded on close.
        /// </summary>
        public RuleStepDisplayData[] GetStepDisplayDataForDebugger(AbstractUserContext userContext, string ruleId)
        {
            RuleEditSession session = this.OpenRuleForEditing(userContext, ruleId);
            String editSessionId = session.RuleSessionId;

            Rule rule = GetFlowFromSession(editSessionId);
            RuleStepDisplayData[] displayData = rule.Steps.Select(step => step.DisplayData).ToArray();


            this.CancelRuleEdit(editSessionId);
            return displayData;
        }

        public bool HasInputData(AbstractUserContext userContext, String ruleSessionId)
        {
            Rule rule = GetFlowFromSession(ruleSessionId);
            return rule.HasInputData();
        }

        /// <summary>
        /// Runs the rule against one sample and returns its progress data. The sample id is first
        /// stored on the session, so GetSessionSampleData can later use it when showing values.
        /// </summary>
        public RuleProgressDataHolder StartSampling(AbstractUserContext userContext, String sessionId, string samplingId)
        {
            if (String.IsNullOrEmpty(sessionId))
            {
                throw new ArgumentNullException("sessionId");
            }

            if (string.IsNullOrEmpty(samplingId))
            {
                throw new ArgumentNullException("samplingId");
            }
            Rule rule = GetFlowFromSession(sessionId);

            SetSampleId(sessionId, samplingId);

            // Sampling data is built for the rule from the sample id, and the rule is debugged
            // against it. A null debug result throws a LoggedException.
            DataPair[] sampleData = SamplingDataHelper.GetSamplingData(samplingId, rule, true);
            var debugInfo = RuleDebugService.DebugSampleData(rule, sampleData);

            if (debugInfo == null)
            {
                throw new LoggedException("Debug information was not registered during the rule data sampling");
            }

            return DebugDataService.Instance.GetRuleProgress(UserContextHolder.GetCurrent(), debugInfo.DebugDataId);
        }
        /// <summary>
        /// Clears the session's sample id; only the session id is checked.
        /// </summary>
        public void StopSampling(AbstractUserContext userContext, String sessionId)
        {
            if (String.IsNullOrEmpty(sessionId))
            {
                throw new ArgumentNullException("sessionId");
            }
            UnSetSampleId(sessionId);
        }

        /// <summary>
        /// Stores the sample set id on the session before running the set, then returns the
        /// evaluation from RuleSamplingEngine.
        /// </summary>
        public RuleSampleSetEvaluation StartSamplingSet(AbstractUserContext user, String sessionId, string sampleSetId)
        {
            if (String.IsNullOrEmpty(sessionId))
            {
                throw new ArgumentNullException("sessionId");
            }

            if (string.IsNullOrEmpty(sampleSetId))
            {
                throw new ArgumentNullException("sampleSetId");
            }

            SetSampleSetId(sessionId, sampleSetId);

            Rule rule = GetFlowFromSession(sessionId);
            var results = RuleSamplingEngine.RunSampleSet(rule, sampleSetId);
            return results;
        }

        /// <summary>
        /// Clears the session's sample set id; only the session id is checked.
        /// </summary>
        public void StopSampleSet(AbstractUserContext user, String sessionId)
        {
            if (String.IsNullOrEmpty(sessionId))
            {
                throw new ArgumentNullException("sessionId");
            }
            UnSetSampleSetId(sessionId);
        }

        /// <summary>
        /// Marks a validation issue as ignored on the rule and sends the events this raises to the
        /// session as one SetEvents message.
        /// </summary>
        public void IgnoreValidationIssue(AbstractUserContext userContext, string sessionId, ValidationIssue issue)
        {
            using (ThreadEventSink collector = ClientEventsService.GetThreadEventSink())
            {
                Rule rule = GetFlowFromSession(sessionId);
                rule.AddIgnoredIssue(issue);

                // The issue's source may be a step. If so, a "__validation" change is raised on it
                // so its validation state is redrawn; other sources are skipped.
                var emptyStep = rule.GetStepById(issue.sourceId);
                emptyStep?.OnPropertyChanged("__validation");

                ClientEventsService.SendEvent(sessionId, new SetEvents { Events = collector.GetEvents(sessionId) });
            }
        }

        /// <summary>
        /// Reverse of IgnoreValidationIssue: the issue counts again and the source step, if any, is
        /// refreshed the same way.
        /// </summary>
        public void UnignoreValidationIssue(AbstractUserContext userContext, string sessionId, ValidationIssue issue)
        {
            using (ThreadEventSink collector = ClientEventsService.GetThreadEventSink())
            {
                Rule rule = GetFlowFromSession(sessionId);
                rule.RemoveIgnoredIssue(issue);

                var emptyStep = rule.GetStepById(issue.sourceId);
                emptyStep?.OnPropertyChanged("__validation");

                ClientEventsService.SendEvent(sessionId, new SetEvents { Events = collector.GetEvents(sessionId) });
            }
        }

        /// <summary>
        /// Starts a sequential editing session for a step's anchor mapping. The mapping context id
        /// is registered as an editor, and the rule id, session id and step id are passed in a rule
        /// MappingContext rooted at RuleStepMappingWrapper.Path.
        /// </summary>
        public SequentialEditSession StartSequenceEditingSession(AbstractUserContext userContext, string ruleSessionId, string stepId)
        {
            Rule rule = GetFlowFromSession(ruleSessionId);

            string contextId = GetAnchorMappingContextForStep(userContext, ruleSessionId, stepId);
            var providerId = ContextProviderService.Instance.RegisterEditor(userContext, contextId);
            var context = new MappingContext { ElementId = rule.Id, SessionId = ruleSessionId, StepId = stepId, Type = MappingContextType.Rule };
            var session = SequentialService.Instance.StartEditSession(userContext, context, providerId, RuleStepMappingWrapper.Path);
            return session;
        }

        public FlowEditServiceEventsReturn CompleteSequenceEditingSessionWithEvents(AbstractUserContext userContext, string sequenceSessionId)
        {
            using (ThreadEventSink collector = ClientEventsService.GetThreadEventSink())
            {
                // The rule session id is read from the sequence session's mapping context before
                // saving, so the collected events can be filtered by it.
                var ruleSessionId = SequentialService.GetSession(sequenceSessionId).MappingContext.SessionId;
                CompleteSequenceEditingSession(userContext, sequenceSessionId);
                return new FlowEditServiceEventsReturn { Events = collector.GetEvents(ruleSessionId) };
            }
        }

        /// <summary>
        /// Saves the sequential edit session with both flags set to true.
        /// </summary>
        public void CompleteSequenceEditingSession(AbstractUserContext userContext, string sequenceSessionId)
        {
            SequentialService.Instance.SaveEditSession(userContext, sequenceSessionId, true, true);
        }

        /// <summary>
        /// Stores designer info on the session and marks the rule changed. SaveRuleWithPreview
        /// writes this info into the registration. An unknown session throws.
        /// </summary>
        public void SetDesignerInfo(AbstractUserContext userContext, String sessionId, DesignerInfo info)
        {
            if (!FlowSessionExists(sessionId))
            {
                throw new InvalidOperationException("Unknown rule session.");
            }
            FlowInfo finfo = GetFlowInfoFromSession(sessionId);
            finfo.DesignerInfo = info;
            finfo.flow.SetChanged();
        }

        /// <summary>
        /// Marks the rule changed if the session exists and quietly does nothing otherwise, because
        /// this lookup passes false.
        /// </summary>
        public void SetDesignerChanged(AbstractUserContext userContext, String sessionId)
        {
            FlowInfo finfo = GetFlowInfoFromSession(sessionId, false);
            if (finfo != null)
            {
                finfo.flow.SetChanged();
            }
        }

        /// <summary>
        /// Sets a named output value on one output path and marks the rule changed.
        /// </summary>
        public void SetMultipleOutputData(AbstractUserContext userContext, string ruleSessionId, RuleOutputPath outputPath, string name, string value)
        {
            Rule rule = GetFlowFromSession(ruleSessionId);
            rule.SetMultipleOutputData(outputPath, name, value);
            rule.SetChanged();
        }

        /// <summary>
        /// Clears a named output value on one output path and marks the rule changed.
        /// </summary>
        public void UnSetMultipleOutputData(AbstractUserContext userContext, string ruleSessionId, RuleOutputPath outputPath, string name)
        {
            Rule rule = GetFlowFromSession(ruleSessionId);
            rule.UnsetMultipleOutputData(outputPath, name);
            rule.SetChanged();
        }

        public string GetEditContextForSpecificOutcomeType(AbstractUserContext userContext, string ruleSessionId, RuleOutputPath outputPath, string fieldName)
        {
            string contextId = RuleOutcomeContextRegistrator.GetOutcomeContextId(ruleSessionId, outputPath, fieldName);
            return contextId;
        }

        /// <summary>
        /// Registers a dialog context for a new output item. When the dialog is saved, the item is
        /// added to the rule's outputs, and the provider is unregistered however the dialog ends.
        /// </summary>
        public string GetContextToAddOutputData(AbstractUserContext userContext, string ruleSessionId, RuleOutputPath outputPath)
        {
            var newOutput = new FlowInputDataDescription();
            IContextProvider newContextProvider = new RuleContextProvider(GetFlowFromSession(ruleSessionId), new ReflectionContextProvider(newOutput));
            newContextProvider.AfterEditComplete += (sender, args) =>
            {
                // Any completion other than Saved only unregisters the provider, with no change to
                // the rule.
                if (sender.CompletedType != EditCompleteType.Saved)
                {
                    ContextProviderRegistration.UnregisterProvider(sender.ContextID);
                    return;
                }

                using (ThreadEventSink collector = ClientEventsService.GetThreadEventSink())
                {
                    var senderAsRuleContextProvider = sender as RuleContextProvider;
                    if (senderAsRuleContextProvider != null)
                    {
                        var reflectionProvider = senderAsRuleContextProvider.GetProviders().FirstOrDefault() as ReflectionContextProvider;
                        // The edited object is read back from the inner reflection provider. If it
                        // is not a FlowInputDataDescription, nothing is added, but events are
                        // still sent.
                        newOutput = reflectionProvider?.Target as FlowInputDataDescription;
                        if (newOutput != null)
                        {
                            Rule rule = GetFlowFromSession(ruleSessionId);
                            if (rule.IsTruthTable)
                            {
                                // we want to disable on rule truth tables
                                rule.CachedExternalData = null; //clear cache
                            }
                            rule.AddMultipleOutputItem(newOutput);
                            // On rules that are not truth tables, the new name's value is cleared
                            // on every output path other than the chosen one. Example: with
                            // outputPath True, the value named after the new item is unset on
                            // False.
                            if (!rule.IsTruthTable)
                            {
                                foreach (RuleOutputPath otherOutputPath in Enum.GetValues(typeof(RuleOutputPath)))
                                {
                                    if (otherOutputPath != outputPath)
                                    {
                                        rule.UnsetMultipleOutputData(otherOutputPath, newOutput.Name);
                                    }
                                }
                            }
                        }
                    }

                    var dataPair = collector.GetEvents(ruleSessionId);
                    ClientEventsService.SendEvent(ruleSessionId, new SetEvents
                    {
                        Events = dataPair
                    });
                }

                // The context is one-shot: it is unregistered after a save as well as after a
                // cancel.
                ContextProviderRegistration.UnregisterProvider(sender.ContextID);
            };

            string contextId = ContextProviderRegistration.RegisterContext(Guid.NewGuid().ToString(), newContextProvider);
            return contextId;
        }

        /// <summary>
        /// Copies an input into the output list. The input is found by an exact name match against
        /// inputDataPath, so only top-level input names match.
        /// </summary>
        public void AddInputToOutputData(AbstractUserContext userContext, string ruleSessionId, string inputDataPath)
        {
            if (String.IsNullOrEmpty(ruleSessionId))
            {
                throw new ArgumentNullException("ruleSessionId");
            }
            if (String.IsNullOrEmpty(inputDataPath))
            {
                throw new ArgumentNullException("inputDataPath");
            }
            Rule rule = GetFlowFromSession(ruleSessionId);
            FlowInputDataDescription newOutput = rule.Input.FirstOrDefault(x => x.Name == inputDataPath);
            rule.AddMultipleOutputItem(newOutput);
            rule.SetChanged();
        }

        /// <summary>
        /// Deletes an output item by name, but only for the two multiple-data rule types. Other
        /// rule types are left unchanged without an error.
        /// </summary>
        public void DeleteOutputDataItem(AbstractUserContext userContext, string ruleSessionId, string itemName)
        {
            if (String.IsNullOrEmpty(ruleSessionId))
            {
                throw new ArgumentNullException("ruleSessionId");
            }
            if (String.IsNullOrEmpty(itemName))
            {
                throw new ArgumentNullException("itemName");
            }
            Rule rule = GetFlowFromSession(ruleSessionId);
            if (rule.RuleType == RuleType.MultipleDataRule || rule.RuleType == RuleType.MultipleDataRuleValueOutput)
            {
                if (rule.IsTruthTable)
                {
                    rule.CachedExternalData = null; //clear cache
                }
                rule.DeleteMultipleOutputItem(itemName);
                rule.SetChanged();
            }
        }

        /// <summary>
        /// Registers a dialog context for editing an existing output item. When the dialog
        /// completes, the old true/false value mappings are moved to the item's new name if the
        /// change permits it.
        /// </summary>
        public String EditOutputDataItem(AbstractUserContext userContext, string ruleSessionId, int index)
        {
            if (String.IsNullOrEmpty(ruleSessionId))
            {
                throw new ArgumentNullException("ruleSessionId");
            }
            if (index < 0)
            {
                throw new ArgumentException("index");
            }
            Rule rule = GetFlowFromSession(ruleSessionId);

            IContextProvider dataContext = CreateContextToEditOutputData(rule, index);
            // For multi-outcome rules, a clone of the item as it was before editing is kept,
            // together with its current false and true mappings, for comparison when the dialog
            // completes.
            var oldDataDescription = rule.IsMultiOutcomes ? ((dataContext as ReflectionContextProvider)?.Target as FlowInputDataDescription)?.Clone() : null;
            var oldMappingFalse = rule.GetFalseMappingForMultipleOutput(oldDataDescription?.Name);
            var oldMappingTrue = rule.GetTrueMappingForMultipleOutput(oldDataDescription?.Name);

            // The plain context is wrapped in a RuleContextProvider for the same session's rule
            // before the completion handler is attached.
            dataContext = new RuleContextProvider(GetFlowFromSession(ruleSessionId), dataContext);
            dataContext.AfterEditComplete += (sender, args) =>
            {
                if (sender.CompletedType == EditCompleteType.Canceled)
                {
                    ContextProviderRegistration.UnregisterProvider(sender.ContextID);
                    return;
                }

                var newOutputData = ((sender as RuleContextProvider).GetProviders()[0] as ReflectionContextProvider)?.Target as FlowInputDataDescription;
                // The type counts as the same when both descriptions exist and match in IsList and
                // in Type.
                var sameType = newOutputData != null && oldDataDescription != null && newOutputData.IsList == oldDataDescription.IsList && newOutputData.Type.Equals(oldDataDescription.Type);

                if (oldMappingFalse != null && rule.IsMultiOutcomes)
                {
                    // A false mapping is kept when it is a null or ignore mapping, or when the
                    // type is unchanged. It is retargeted to the new name with a " [False]" suffix
                    // and added back to the data override step.
                    if ((oldMappingFalse is NullInputMapping || oldMappingFalse is IgnoreInputMapping) || sameType)
                    {
                        oldMappingFalse.InputDataIsList = newOutputData.IsList;
                        oldMappingFalse.InputDataTypeName = newOutputData.Type.Name;
                        // Example: renaming "Score" to "Points" with the same type gives the
                        // mapping name "Points [False]", and the true branch below gives "Points
                        // [True]".
                        oldMappingFalse.InputDataName = String.Format("{0} [False]", newOutputData.Name);
                        rule.GetDataOverrideStep().AddInputMapping(oldMappingFalse);
                    }
                }

                if (oldMappingTrue != null && rule.IsMultiOutcomes)
                {
                    if ((oldMappingTrue is NullInputMapping || oldMappingTrue is IgnoreInputMapping) || sameType)
                    {
                        oldMappingTrue.InputDataIsList = newOutputData.IsList;
                        oldMappingTrue.InputDataTypeName = newOutputData.Type.Name;
                        oldMappingTrue.InputDataName = String.Format("{0} [True]", newOutputData.Name);
                        rule.GetDataOverrideStep().AddInputMapping(oldMappingTrue);
                    }
                }

                ContextProviderRegistration.UnregisterProvider(sender.ContextID);
            };

            String result = ContextProviderRegistration.RegisterContext(Guid.NewGuid().ToString(), dataContext);
            return result;
        }

        /// <summary>
        /// Opens sequential value editing for one outcome field on one output path, using that
        /// field's outcome context id.
        /// </summary>
        public SequentialEditSession StartEditingOutputDataItem(AbstractUserContext userContext, string ruleSessionId, RuleOutputPath outputPath, string fieldName)
        {
            String contextId = this.GetEditContextForSpecificOutcomeType(userContext, ruleSessionId, outputPath, fieldName);
            var session = SequentialService.StartEditingValue(userContext, new MappingContext { SessionId = ruleSessionId, Type = MappingContextType.Rule }, contextId);
            return session;
        }

        /// <summary>
        /// Registers a context for editing a truth table output column: the output's definition
        /// plus its default-value mappings. The rule behavior can forbid the edit with a
        /// BusinessRuleException.
        /// </summary>
        public String EditOutputDataItemTruthTable(AbstractUserContext userContext, string ruleSessionId, int index)
        {
            if (String.IsNullOrEmpty(ruleSessionId))
            {
                throw new ArgumentNullException("ruleSessionId");
            }
            if (index < 0)
            {
                throw new ArgumentException("index");
            }
            Rule rule = GetFlowFromSession(ruleSessionId);

            var behavior = rule.GetRuleBehavior();
            // A rule without a behavior is allowed to edit; only a behavior whose
            // CanChangeOutputData is false blocks it.
            if (behavior != null && !behavior.CanChangeOutputData)
            {
                var behaviorName = behavior.Name;
                throw new BusinessRuleException($"Edit output data is not allowed by rule behavior: '{behaviorName}'");
            }

            IContextProvider dataContext = CreateContextToEditOutputDataTruthTable(rule, index);
            dataContext = new RuleContextProvider(rule, dataContext);
            // Unlike EditOutputDataItem, no mapping is moved on completion; the provider is only
            // unregistered.
            dataContext.AfterEditComplete += (sender, args) =>
            {
                ContextProviderRegistration.UnregisterProvider(sender.ContextID);
            };

            String result = ContextProviderRegistration.RegisterContext(Guid.NewGuid().ToString(), dataContext);
            return result;
        }

        /// <summary>
        /// Registers a context limited to the default-value mappings of one output, through the
        /// data override step with a filter for the output's path node. index is not range-checked
        /// here.
        /// </summary>
        public String EditDefaultValueItemTruthTable(AbstractUserContext userContext, string ruleSessionId, int index)
        {
            if (String.IsNullOrEmpty(ruleSessionId))
            {
                throw new ArgumentNullException("ruleSessionId");
            }

            Rule rule = GetFlowFromSession(ruleSessionId);

            // For DataReturnRule the node name is fixed; otherwise it is the name of the output at
            // index.
            String outputOverride = GetLastPathNodeForOutputData(rule, index);
            var overrideOutputStep = rule.GetDataOverrideStep();

            MappingConsumerContextProvider consumerProvider = new MappingConsumerContextProvider(overrideOutputStep, true, null, null);

            // FilterDefaultOutput decides which mapping paths this context exposes for the
            // selected output.
            IContextProvider dataContext = new FilteredContextProvider(FilterDefaultOutput(outputOverride), consumerProvider);
            dataContext = new RuleContextProvider(rule, dataContext);
            dataContext.AfterEditComplete += (sender, args) =>
            {
                ContextProviderRegistration.UnregisterProvider(sender.ContextID);
            };

            String result = ContextProviderRegistration.RegisterContext(Guid.NewGuid().ToString(), dataContext);
            return result;
        }

        /// <summary>
        /// Multiple-output rules edit the MultipleOutputData element at index through reflection.
        /// DataReturnRule rules edit their single output through RuleSingleOutputEditModel, and
        /// index is ignored.
        /// </summary>
        private IContextProvider CreateContextToEditOutputData(Rule rule, int index)
        {
            if (rule.RuleType != RuleType.DataReturnRule)
            {
                return new ReflectionContextProvider(rule).CreateContextForProperty(new[] { "Output", "MultipleOutputData" }, index);
            }
            var dataContext = CreateContextForSingleOutputData(rule);
            return dataContext;
        }

        /// <summary>
        /// Combines two providers in one RuleContextProvider: the output's definition (chosen like
        /// CreateContextToEditOutputData) and the filtered default-value mappings of the data
        /// override step.
        /// </summary>
        private IContextProvider CreateContextToEditOutputDataTruthTable(Rule rule, int index)
        {
            RuleContextProvider contextProvider = new RuleContextProvider(rule, null);
            if (rule.RuleType == RuleType.DataReturnRule)
            {
                contextProvider.AddProvider(CreateContextForSingleOutputData(rule));
            }
            else
            {
                contextProvider.AddProvider(new ReflectionContextProvider(rule).CreateContextForProperty(new[] { "Output", "MultipleOutputData" }, index));
            }

            String outputOverride = GetLastPathNodeForOutputData(rule, index);
            var overrideOutputStep = rule.GetDataOverrideStep();

            MappingConsumerContextProvider consumerProvider = new MappingConsumerContextProvider(overrideOutputStep, true, null, null);
            contextProvider.AddProvider(new FilteredContextProvider(FilterDefaultOutput(outputOverride), consumerProvider));

            return contextProvider;
        }

        /// <summary>
        /// Edits a DataReturnRule's single output through a RuleSingleOutputEditModel built on the
        /// rule.
        /// </summary>
        private static ReflectionContextProvider CreateContextForSingleOutputData(Rule rule)
        {
            ReflectionContextProvider dataContext = new ReflectionContextProvider(new RuleSingleOutputEditModel(rule));
            return dataContext;
        }

        /// <summary>
        /// Returns the path node that names an output in the override mappings. DataReturnRule uses
        /// the fixed label passed through SplitCamelCaseString; other rules use the name of the
        /// output at index.
        /// </summary>
        private String GetLastPathNodeForOutputData(Rule rule, int index)
        {
            if (rule.RuleType == RuleType.DataReturnRule)
            {
                return "Outcome Data [Default]".SplitCamelCaseString();
            }
            return rule.MultipleOutputData[index].Name;
        }

        /// <summary>
        /// Builds the path filter for default-output mappings. It accepts short paths, Output and
        /// its own field, and the field under "Default Output"; other fields are rejected.
        /// </summary>
        private static Func<IContextProvider, String[], bool> FilterDefaultOutput(string fieldName)
        {
            return new Func<IContextProvider, String[], bool>(
                (provider, path) =>
                {
                    // Paths shorter than three nodes pass. At three or more nodes, a path passes
                    // when it is Output / Default Output / fieldName. Example with fieldName
                    // "Total": ["Output", "Default Output", "Total"] passes.
                    if (path == null || path.Length < 3 || (path[0] == "Output" && path[1] == "Default Output" && path[2] == fieldName))
                    {
                        return true;
                    }

                    // A longer path also passes when it is Output / fieldName / … . Example:
                    // ["Output", "Total", "Value"] passes, but ["Output", "Default Output",
                    // "Other"] fails both tests and returns false.
                    if (path == null || (path.Length == 1 && path[0] == "Output")
                        || (path.Length >= 2 && path[0] == "Output" && path[1] == fieldName))
                    {
                        return true;
                    }

                    return false;
                });
        }

        /// <summary>
        /// Path filter for single-output editing. It accepts paths shorter than two nodes, and
        /// Output paths whose second node is OverrideOutputType, IsList, UseCustomEditor or
        /// CustomEditorType.
        /// </summary>
        private static bool FilterSingleOutput(IContextProvider provider, String[] path)
        {
            return path == null || path.Length < 2 ||
                path[0] == "Output" && (path[1] == "OverrideOutputType" || path[1] == "IsList" || path[1] == "UseCustomEditor" || path[1] == "CustomEditorType");
        }
    }
}
