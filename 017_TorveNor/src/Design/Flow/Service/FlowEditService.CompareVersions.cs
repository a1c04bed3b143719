using TorveNor.Design.ConfigurationStorage.Attributes;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Principal;
using TorveNor.Data.Messaging;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Annotations;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Data.ObjectComparison;
using System.Drawing;

namespace TorveNor.Design.Flow.Service
{
    public sealed partial class FlowEditService : BaseEditService<Design.Flow.Flow, FlowStep>, IFlowEditService
    {
        public DataPair[] CompareFlowVersions(AbstractUserContext userContext, string flowId, string leftVersionId, string rightVersionId)
        {
            List<FlowStep> steps = new List<FlowStep>();
            List<StepConnection> stepLinks = new List<StepConnection>();
            Dictionary<string, string> linkRemapInfo = new Dictionary<string, string>();
            List<FlowAnnotation> annotations = new List<FlowAnnotation>();

            List<FlowCompareData> comparison = new List<FlowCompareData>();

            Design.Flow.Flow leftFlow = LoadFlowHistory(userContext, flowId, leftVersionId);
            Design.Flow.Flow rightFlow = LoadFlowHistory(userContext, flowId, rightVersionId);

            if (leftFlow == null || rightFlow == null)
            {
                throw new BusinessRuleException("One of the requested flow versions were not found.");
            }

            ObjectNodeService nodeService = new ObjectNodeService();
            Dictionary<string, string> leftIdToRight = new Dictionary<string, string>();
            Dictionary<string, string> rightIdToLeft = new Dictionary<string, string>();

            List<string> stepIdsProcessed = new List<string>();
            foreach (FlowStep leftStep in leftFlow.Steps)
            {
                stepIdsProcessed.Add(leftStep.Id);
                FlowStep rightStep = rightFlow.GetStepById(leftStep.Id);
                if (rightStep == null)
                {
                    // a left step is missing so mark
                    steps.Add(leftStep);
                    comparison.Add(FlowCompareData.ForStep(leftStep.Id, FlowCompareResult.Removed, null));
                    continue;
                }

                ObjectNodeReturn nodeResult = nodeService.CompareObjects(leftStep, rightStep, true);

                if (nodeResult.Node2.Difference != ValueDifferences.None || nodeResult.Node1.Difference != ValueDifferences.None)
                {
                    // see if we've moved the step
                    var propertyNames = nodeResult.Node2.Children.Where(c => c.Difference != ValueDifferences.None).Select(c => c.PropertyName).ToArray();

                    var sizeProperties = new string[] { "X", "Y", "ZOrder", "Width", "WidthProxy", "Height", "HeightProxy", "Angle" };
                    bool movedIcon = propertyNames.All(p => sizeProperties.Contains(p));

                    Point leftCenter = new Point(leftStep.X + (leftStep.WidthProxy / 2), leftStep.Y + (leftStep.HeightProxy / 2));
                    Point rightCenter = new Point(rightStep.X + (rightStep.WidthProxy / 2), rightStep.Y + (rightStep.HeightProxy / 2));

                    var diff = Math.Pow(leftCenter.X - rightCenter.X, 2) + Math.Pow(leftCenter.Y - rightCenter.Y, 2);

                    if (diff < 15 * 15)
                    {
                        // if the center moved less than 15 just return right, it is probably just a size change
                        steps.Add(rightStep);
                        comparison.Add(FlowCompareData.ForStep(rightStep.Id, movedIcon ? FlowCompareResult.MovedLabel : FlowCompareResult.ModifiedLabel, nodeResult.Node2.OutputResults(true)));
                    }
                    else
                    {
                        // step is modified so mark left and right
                        FlowStep leftVersion = ObjectGraphSerializer.Clone(leftStep).Also(s => s.Id = "L_" + s.Id);
                        steps.Add(leftVersion);
                        comparison.Add(FlowCompareData.ForStep(leftVersion.Id, movedIcon ? FlowCompareResult.MovedLeft : FlowCompareResult.ModifiedLeft, null));

                        leftIdToRight[leftStep.Id] = leftVersion.Id;

                        FlowStep rightVersion = ObjectGraphSerializer.Clone(rightStep).Also(s => s.Id = "R_" + s.Id);
                        steps.Add(rightVersion);
                        comparison.Add(FlowCompareData.ForStep(rightVersion.Id, movedIcon ? FlowCompareResult.MovedRight : FlowCompareResult.ModifiedRight, nodeResult.Node2.OutputResults(true)));

                        rightIdToLeft[rightStep.Id] = rightVersion.Id;
                    }
                    continue;
                }
                else
                {
                    // step is the same
                    steps.Add(leftStep);
                }
            }

            // new steps in the right version
            foreach (FlowStep rightStep in rightFlow.Steps)
            {
                if (!stepIdsProcessed.Contains(rightStep.Id))
                {
                    steps.Add(rightStep);
                    comparison.Add(FlowCompareData.ForStep(rightStep.Id, FlowCompareResult.New, null));
                    continue;
                }
            }

            // The above loop doesn't catch new links on existing steps if those steps are modified (it puts in the modified step change only).
            // So now we're going to do our best to put links in where applicable
            List<string> stepLinkIdsProcessed = new List<string>();
            foreach (StepConnection leftStepLink in leftFlow.StepConnections)
            {
                stepLinkIdsProcessed.Add(leftStepLink.Id);
                StepConnection rightStepLink = rightFlow.GetStepConnectionById(leftStepLink.Id);
                if (rightStepLink == null)
                {
                    // a left link is missing so mark
                    stepLinks.Add(leftStepLink);
                    comparison.Add(FlowCompareData.ForLink(leftStepLink.Id, FlowCompareResult.Removed, null));
                    EnsureRightId(leftStepLink, leftIdToRight, linkRemapInfo);
                    continue;
                }

                ObjectNodeReturn nodeResult = nodeService.CompareObjects(leftStepLink, rightStepLink, true);

                if (nodeResult.Node2.Difference != ValueDifferences.None || nodeResult.Node1.Difference != ValueDifferences.None)
                {
                    StepConnection leftVersion = ObjectGraphSerializer.Clone(leftStepLink).Also(s => s.Id = "L_" + s.Id);
                    stepLinks.Add(leftVersion);
                    comparison.Add(FlowCompareData.ForLink(leftVersion.Id, FlowCompareResult.ModifiedLeft, null));
                    EnsureRightId(leftVersion, leftIdToRight, linkRemapInfo);

                    StepConnection rightVersion = ObjectGraphSerializer.Clone(rightStepLink).Also(s => s.Id = "R_" + s.Id);
                    stepLinks.Add(rightVersion);
                    comparison.Add(FlowCompareData.ForLink(rightVersion.Id, FlowCompareResult.ModifiedRight, nodeResult.Node2.OutputResults(true)));
                    EnsureRightId(rightVersion, rightIdToLeft, linkRemapInfo);
                }
                else
                {
                    // link is the same
                    stepLinks.Add(leftStepLink);
                    EnsureRightId(leftStepLink, leftIdToRight, linkRemapInfo);
                }
            }

            // handle links in the right version that didn't have a home in the left before ("adds"/"duplicates")
            foreach (StepConnection rightStepLink in rightFlow.StepConnections)
            {
                if (!stepLinkIdsProcessed.Contains(rightStepLink.Id))
                {
                    stepLinks.Add(rightStepLink);
                    comparison.Add(FlowCompareData.ForLink(rightStepLink.Id, FlowCompareResult.New, null));
                    EnsureRightId(rightStepLink, rightIdToLeft, linkRemapInfo);
                    continue;
                }
            }

            return new Dictionary<string, object>()
            {
                { "steps", steps.Select(s => new StepDisplayData(s)).ToArray() },
                { "links", stepLinks.Select(l => new StepConnectionData(l)).ToArray() },
                { "linkRemaps", linkRemapInfo.Select(pair => new DataPair(pair.Key, pair.Value)).ToArray() },
                { "annotations", annotations.Select(a => new FlowServiceAnnotationNotification(string.Empty, a, FlowServiceNotificationType.Add)).ToArray() },
                { "comparision", comparison.ToArray() }
            }.ToDataPairArray();
        }

        private static void EnsureRightId(StepConnection link, Dictionary<string, string> stepIdMap, Dictionary<string, string> linkRemapInfo)
        {
            // if either in the pair are changes they get an "L_" or "R_" id in addition to their step id
            // so we need to ensure the links are pointing at the right one
            // also because of how we changed the left we have to remap
            if (stepIdMap.ContainsKey(link.FromStep.Id))
            {
                linkRemapInfo[link.Id + "::from"] = stepIdMap[link.FromStep.Id];
            }
            if (stepIdMap.ContainsKey(link.ToStep.Id))
            {
                linkRemapInfo[link.Id + "::to"] = stepIdMap[link.ToStep.Id];
            }
        }

        private static Design.Flow.Flow LoadFlowHistory(AbstractUserContext userContext, string flowId, string flowVersionId)
        {
            if (flowId == flowVersionId)
            {
                // just load current
                return FlowEngine.LoadFlowByID(flowId, true, true, false);
            }
            else
            {
                Design.Flow.Flow historyFlow = null;

                if (flowVersionId.StartsWith("session:"))
                {
                    // peek at unsaved work held in an editing session
                    Design.Flow.Flow unsavedFlow = GetFlowFromSession(flowVersionId.Substring("session:".Length), false);
                    if (unsavedFlow != null)
                    {
                        historyFlow = TorveNor.Design.ConfigurationStorage.ObjectGraphSerializer.Clone(unsavedFlow);
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    ElementRegistration reg = ConfigurationStorageService.GetInternal(userContext, flowVersionId, false);
                    if (reg == null)
                    {
                        throw new BusinessRuleException("Flow history entry not found.");
                    }
                    if (reg.HasConfiguratonData)
                    {
                        try
                        {
                            historyFlow = reg.CreateObject<Design.Flow.Flow>() ?? new Flow(); // fallback, shouldn't happen though.
                        }
                        catch (Exception e)
                        {
                            throw new InvalidOperationException("Could not deserialize flow.", e);
                        }
                    }
                    else
                    {
                        historyFlow = new Flow(); // fallback, shouldn't happen
                    }
                }

                // don't alter the name so it is always the last known name
                Design.Flow.Flow current = FlowEngine.LoadFlowByID(flowId, true, true, false);
                historyFlow.Name = current.Name;
                historyFlow.Id = current.Id;
                historyFlow.beginDate = current.BeginDate;
                historyFlow.endDate = current.EndDate;
                historyFlow.disabled = current.disabled;
                historyFlow.FolderId = current.FolderId;
                historyFlow.IsAgentFlow = current.IsAgentFlow;
                historyFlow.IntegrationType = current.IntegrationType;

                return historyFlow;
            }
        }

        #region --pass through to the flow session directly---
        public void SetDesignerInfo(AbstractUserContext userContext, string sessionId, DesignerInfo info)
        {
            if (!FlowSessionExists(sessionId))
            {
                throw new InvalidOperationException("Unknown flow session.");
            }
            GetFlowInfoFromSession(sessionId, true)!.DesignerInfo = info;
            GetFlowFromSession(sessionId, true)!.SetChanged();
        }

        /// <summary>
        /// Called in lew of more sophisticated communication when the designer state has some value that can't 
        /// be represented through the step's data channel, for example, if the account connector's selected account
        /// is changed.  This marks the designer as "dirty" in the session, triggering changes during auto save.
        /// </summary>
        /// <param name="userContext">The user context</param>
        /// <param name="sessionId">The session that will be called with the "changed" method.</param>
        public void SetDesignerChanged(AbstractUserContext userContext, string sessionId)
        {
            FlowInfo? info = GetFlowInfoFromSession(sessionId, false);
            if (info != null)
            {
                info.flow.SetChanged();
            }
        }
        #endregion --pass through to the flow session directly

        private static TimeBoundCache<string, DisposableCopyPasteData> copyPasteRepository = new TimeBoundCache<string, DisposableCopyPasteData>(TimeSpan.FromMinutes(30), TimeSpan.FromMinutes(20))
        {
            DisposeExpiredItems = true
        };
    }

    // Utility class for pasting steps
    // This is pretty much just an Array of Flow steps and a list of connections.  Why not return FlowStep[], List<StepConnection>?  Because
    // by defining this, we can control the serialization process (just writing the graph).  By returning what I ideally want to return, then
    // the output name becomes "StepData".
    [Writable]
    class StepGraphSnippet : IStep, IDataProducer
    {
        [WritableValue]
        internal FlowStep[] Steps;
        [WritableValue]
        internal StepConnection[] Connections;

        /// <summary>
        /// The outcomes of the snippet are the outcome paths of its steps that no connection
        /// inside the snippet leaves from.
        /// </summary>
        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                StepConnection[] links = Connections ?? new StepConnection[0];
                return (Steps ?? new FlowStep[0])
                    .SelectMany(s => (s.OutcomeScenarios ?? new OutcomeScenarioData[0])
                        .Where(o => !links.Any(l => l.FromStep == s && l.FromOutcomeName == o.ExitPointName)))
                    .ToArray();
            }
        }

        public void Unpack(Design.Flow.Flow flow, int? newx = null, int? newy = null)
        {
            flow.SetChanged();
            Dictionary<string, string> newIds = new Dictionary<string, string>();
            FlowStep[] flowSteps = Steps;
            StepConnection[] links = Connections;
            string groupId = Guid.NewGuid().ToString();
            int xOffset = 50;
            int yOffset = 50;
            if (newx != null)
            {
                int currentMin_y = flowSteps.Select(s => s.Y).Min();
                int currentMin_x = flowSteps.Select(s => s.X).Min();
                xOffset = newx.Value - currentMin_x;
                yOffset = newy.Value - currentMin_y;
            }
            foreach (FlowStep step in flowSteps)
            {
                string newId = Guid.NewGuid().ToString();
                newIds[step.Id] = newId;
                step.Id = newId;
                step.StepGroupId = groupId;
                step.X = step.X + xOffset;
                step.Y = step.Y + yOffset;
                step.Flow = flow;
                flow.AddStep(step);
            }
            foreach (StepConnection link in links)
            {
                flow.AddStepConnection(
                    link.FromStep,
                    link.FromOutcomeName,
                    link.FromPortNumber,
                    link.ToStep,
                    link.ToPortNumber,
                    Enumerable.Empty<StepConnectionWaypoint>().ToArray()
                );
            }
        }
    }
}
