/*
 * Turns property-change events raised by a rule or one of its steps into client events for that
 * rule's open edit session. It also records an undo rollback point whenever editing moves to a
 * different object. After finding the rule and session, it picks the notification by property
 * name: message updates, step refreshes, a full prompt and sample refresh for input-related
 * properties, or a plain property notice. Events from unrelated senders, or from rules with no
 * edit session, are ignored.
 */
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.RuleAction;
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace TorveNor.Design.Flow.Service
{
    public class RulePropertyChangedHandler
    {
        private readonly RuleEditService service;

        /// <summary>
        /// Rule properties whose change resends prompt data, sample data, edit-inputs type and
        /// applicable action types, not just the property name.
        /// </summary>
        private readonly List<string> inputDataRelatedProperties = new List<string> { "Input", "CanEditInputData",
            "SpecifyDefaultInputs", "SyncSamplePolicy", "DefaultSampleSetId", "IntegrationType" };

        public RulePropertyChangedHandler(RuleEditService service)
        {
            this.service = service;
        }

        public void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // The rule comes either from the sender itself or from the step's owning rule. Any
            // other sender type yields null and returns at once.
            Rule rule = sender is Rule ? (Rule)sender :
                        sender is RuleStep ? ((RuleStep)sender).Rule : null;

            if (rule == null) return;

            if (!BaseEditService<Rule, RuleStep>.FlowSessionExists(rule, out string ruleSessionId)) return;

            try
            {
                // A rollback point is added only when the previously edited object differs from
                // the sender. Consecutive edits to the same object therefore fold into one point,
                // labelled with the shortened name of the previous object. Exceptions here are
                // swallowed, so client notifications below are still sent.
                BaseEditService<Rule, RuleStep>.FlowInfo flowInfo = BaseEditService<Rule, RuleStep>.GetFlowInfoFromSession(ruleSessionId, true);
                if (flowInfo.Handler.LastEditObject != null && flowInfo.Handler.LastEditObject != sender)
                {
                    flowInfo.Handler.AddRollbackPoint(service, flowInfo.flow, "Edit Complete: " + StringUtils.CreateShortVariableName(flowInfo.Handler.LastEditObject.ToString(), 25, 5));
                }
                flowInfo.Handler.LastEditObject = sender;
            }
            catch
            {
                //Ignore property changed chain changes
            }


            if (sender is Rule)
            {
                // This check stands alone, not in the chain below. InputDataDefinitions therefore
                // also reaches the final else and sends a plain property notification after the
                // anchor data is updated.
                if (args.PropertyName == "InputDataDefinitions")
                {
                    rule.UpdateStepsAnchorData();
                }
                if (args.PropertyName == "BehaviorType")
                {
                    IRuleBehavior behavior = rule.GetRuleBehavior();
                    // A rule with no behavior sends an empty message, which clears the client's
                    // text.
                    string ruleMessage = behavior == null ? string.Empty : behavior.GetUserMessage(rule);
                    RuleServiceDesignerNotification designerNotification = new RuleServiceDesignerNotification(rule.Id)
                    {
                        UserMessage = ruleMessage,
                    };
                    ClientEventsService.SendEvent(ruleSessionId, designerNotification);
                }
                else if (args.PropertyName == "OutputVisibility")
                {
                    SendStepChangedNotification(ruleSessionId, rule.GetRootStep(), args.PropertyName);
                }
                else if (args.PropertyName == "AllowActions")
                {
                    // For truth tables, every AllGroupStep row is refreshed. Step events raised
                    // inside the using block are captured by the sink and then sent together as
                    // one SetEvents event. Other rules refresh only the root step.
                    if (rule.IsTruthTable)
                    {
                        //Don't send notifications right away
                        using (ThreadEventSink sink = ClientEventsService.GetThreadEventSink())
                        {
                            foreach (RuleStep step in rule.GetStepsOfType(typeof(AllGroupStep)))
                            {
                                SendStepChangedNotification(ruleSessionId, step, args.PropertyName);
                            }
                            ClientEventsService.SendEvent(ruleSessionId, new SetEvents()
                            {
                                Events = sink.GetEvents(ruleSessionId),
                            });
                        }
                    }
                    else
                    {
                        SendStepChangedNotification(ruleSessionId, rule.GetRootStep(), args.PropertyName);
                    }
                }
                else if (args.PropertyName == "ExternalDataSourceId")
                {
                    // The cached external data is cleared before the root refresh. Nothing at all
                    // is sent for rules that are not external data rules.
                    if (rule.IsExternalDataRule())
                    {
                        rule.CachedExternalData = null;
                        SendStepChangedNotification(ruleSessionId, rule.GetRootStep(), args.PropertyName);
                    }
                }
                else if (IsInputDataRelatedProperty(args.PropertyName) || string.Equals(args.PropertyName, nameof(Rule.IntegrationType)))
                {
                    //Input data definitions related properties are changed so we send different response to client
                    RulePropertyChangedNotification designerNotification = new RulePropertyChangedNotification(rule.Id)
                    {
                        PromptDisplayData = new DesignerPromptDisplayData(rule),
                        SampleDisplayData = SampleDisplayData.CreateForRule(ruleSessionId),
                        ChangedPropertyName = args.PropertyName,
                        EditInputsType = rule.GetEditInputsType(),
                        ActionTypes = RuleActionTypeRegistry.GetApplicableActions(rule),
                        IsInputDataRelated = true
                    };
                    ClientEventsService.SendEvent(ruleSessionId, designerNotification);
                    SendStepChangedNotification(ruleSessionId, rule.GetRootStep(), args.PropertyName);
                }
                else
                {
                    RulePropertyChangedNotification designerNotification = new RulePropertyChangedNotification(rule.Id)
                    {
                        ChangedPropertyName = args.PropertyName,
                    };
                    ClientEventsService.SendEvent(ruleSessionId, designerNotification);
                }

                // This runs after the chain above, so Input and SpecifyDefaultInputs produce the
                // input-related notification, a root step update, and then an update for every
                // step.
                if (args.PropertyName == "SpecifyDefaultInputs" || args.PropertyName == "Input")
                {
                    //these properties affect all steps so updating all of them
                    UpdateAllSteps(ruleSessionId, rule);
                }
            }
            else if (sender is RuleStep step)
            {
                this.SendStepChangedNotification(ruleSessionId, step, args.PropertyName);
            }
        }

        private bool IsInputDataRelatedProperty(string propertyName)
        {
            return inputDataRelatedProperties.Contains(propertyName);
        }

        private void UpdateAllSteps(string ruleSessionId, Rule rule)
        {
            // Each step is sent with DisplayData as the changed property name, not the original
            // rule property name.
            foreach (RuleStep step in rule.Steps)
            {
                SendStepChangedNotification(ruleSessionId, step, nameof(RuleStep.DisplayData));
            }
        }

        private void SendStepChangedNotification(string ruleSessionId, RuleStep step, string propertyName)
        {
            // Nothing is sent when the root user context has no client event session id.
            if (string.IsNullOrEmpty(UserContextHolder.GetRootUserContext().ClientEventSessionId)) return;
            ClientEventsService.SendEvent(ruleSessionId, new RuleServiceStepNotification(step.Rule.Id, step.Id, RuleServiceNotificationType.Update)
            {
                DisplayData = step.DisplayData,
                ChangedPropertyName = propertyName
            });
            var rule = step.Rule;
            // For external data rules, validation runs again and a second update for the same step
            // follows, labelled ExternalDataSourceId. Such steps receive two events per call.
            if (rule?.IsExternalDataRule() == true)
            {
                rule.GetRuleBehavior()?.RunRuleValidation(rule);
                ClientEventsService.SendEvent(ruleSessionId, new RuleServiceStepNotification(step.Rule.Id, step.Id, RuleServiceNotificationType.Update)
                {
                    DisplayData = step.DisplayData,
                    ChangedPropertyName = nameof(step.Rule.ExternalDataSourceId)
                });

            }
        }
    }
}
