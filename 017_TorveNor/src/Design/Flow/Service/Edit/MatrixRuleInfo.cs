/*
 * Keeps a matrix rule's design-time edit state in step with two flow edit sessions. Leaf-step
 * outcomes of the left flow become matrix rows and those of the top flow become columns, each
 * keyed as step id, "+", outcome name. The constructor subscribes to the rule's PropertyChanged
 * and stores a baseline rollback point. Each property change adds a rollback point and pushes
 * client events to sessionId. Setting LeftFlowSessionId or TopFlowSessionId subscribes to flow
 * events that add or delete rows and columns and announce them. Dispose detaches the listeners,
 * cancels both flow edits and unregisters client events, and RollBack/RollForward swap in a
 * restored rule while the rule listener is detached.
 */
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Debugging.Samples;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.RuleAction;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.Design.Flow.Service.Edit
{
    /// <summary>
    /// This class is the container instance which stores all of the various information that is going to be set in the design time
    /// for this particular instance.  Also, it is holding on to the Flow edit session IDs.
    /// </summary>
    public class MatrixRuleInfo : IDisposable, IDesignerEditService<MatrixRule>, IValidationSource
    {

        /// <summary>
        /// This is a big object that holds a lot of information about the entire design time session
        /// </summary>
        public MatrixRule matrixRule;
        /// <summary>
        /// Identifies the rule: the constructor loads its ElementRegistration with it, and it is
        /// the id on every RulePropertyChangedNotification.
        /// </summary>
        public readonly string matrixRuleId;
        /// <summary>
        /// Target of every ClientEventsService.SendEvent in this class and the key of the
        /// RollbackHandler; Dispose unregisters it from clientEventSessionId.
        /// </summary>
        public readonly string sessionId;
        /// <summary>
        /// Taken from the root user context, not the current one, at construction; Dispose uses it
        /// to unregister the left, top and rule sessions and skips that when it is blank.
        /// </summary>
        public readonly string clientEventSessionId;
        /// <summary>
        /// Holds snapshots of matrixRule; RollBack and RollForward replace matrixRule with the
        /// instance it returns.
        /// </summary>
        public readonly RollbackHandler<MatrixRule> rollbackHandler;

        #region Private Variables
        /// <summary>
        /// Backing fields for LeftFlowSessionId and TopFlowSessionId; assign through the properties
        /// so the flow event handlers get attached.
        /// </summary>
        private string leftSessionId;
        private string topSessionId;
        /// <summary>
        /// sampleId and sampleSetId are kept mutually exclusive by their setters: a non-null value
        /// in one clears the other.
        /// </summary>
        private string sampleId;
        private string sampleSetId;
        #endregion
        /// <summary>
        /// Built from the ElementRegistration the constructor loads for matrixRuleId.
        /// </summary>
        public SessionDesignerInfo DesignerInfo { get; set; }

        /// <summary>
        /// Set to UTC time when the instance is constructed.
        /// </summary>
        public DateTime CreationTime { get; set; }

        /// <summary>
        /// Subscribes to the rule before storing the "Initial Matrix Data" point; that point is not
        /// tracked for undo, so it acts as the baseline rather than a step the user can undo.
        /// </summary>
        public MatrixRuleInfo(MatrixRule matrixRule, string matrixRuleId, string sessionId)
        {
            this.matrixRule = matrixRule;
            matrixRule.PropertyChanged += OnMatrixRulePropertyChanged;

            this.matrixRuleId = matrixRuleId;
            this.sessionId = sessionId;
            this.clientEventSessionId = UserContextHolder.GetRootUserContext().ClientEventSessionId;
            this.rollbackHandler = new RollbackHandler<MatrixRule>(sessionId);
            this.rollbackHandler.AddRollbackPoint(this, matrixRule, "Initial Matrix Data", trackForUndo: false);

            // Loaded with the current user context, while clientEventSessionId came from the root
            // context.
            ElementRegistration reg = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), matrixRuleId, false);
            this.DesignerInfo = new SessionDesignerInfo(reg);
            CreationTime = DateTime.UtcNow;
        }
        
        /// <summary>
        /// Renames a step in the top flow session; see SetFlowStepName.
        /// </summary>
        public void SetTopFlowStepName(string stepId, string name)
        {
            SetFlowStepName(TopFlowSessionId, stepId, name);
        }

        /// <summary>
        /// Renames a step in the left flow session; see SetFlowStepName.
        /// </summary>
        public void SetLeftFlowStepName(string stepId, string name)
        {
            SetFlowStepName(LeftFlowSessionId, stepId, name);
        }

        /// <summary>
        /// An unknown stepId leaves every step unchanged, but SetChanged still runs, so the flow is
        /// marked changed either way.
        /// </summary>
        private void SetFlowStepName(string flowId, string stepId, string name)
        {
            var flow = BaseEditService<Flow, FlowStep>.GetFlowFromSession(flowId, true);
            var step = flow.GetStepById(stepId);
            if (step != null)
            {
                step.Name = name;
            }
            flow.SetChanged();
        }

        /// <summary>
        /// Every change first adds a rollback point labelled "Property Changed: " plus the property
        /// name (for example "Property Changed: OutputType"); the branches below then choose which
        /// client events to send.
        /// </summary>
        private void OnMatrixRulePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            rollbackHandler.AddRollbackPoint(this, matrixRule, "Property Changed: " + e.PropertyName, trackForUndo: false);

            // Input data changes push the processed inputs into both flows, send one notification
            // carrying prompt, sample and action data, then resend every intersection so cells
            // reflect the new inputs.
            if (e.PropertyName == nameof(MatrixRule.InputDataDefinitions)
                || e.PropertyName == nameof(MatrixRule.CanEditInputData))
            {
                EnsureFlowInputData();
                ClientEventsService.SendEvent(sessionId, new RulePropertyChangedNotification(matrixRuleId)
                {
                    PromptDisplayData = new DesignerPromptDisplayData(matrixRule),
                    SampleDisplayData = SampleDisplayData.CreateForMatrixRule(sessionId),
                    ChangedPropertyName = e.PropertyName,
                    ActionTypes = RuleActionTypeRegistry.GetApplicableActions(matrixRule),
                    IsInputDataRelated = true
                });
                
                // The outer tuples carry each row's column tuples; only the intersection objects
                // are used.
                foreach (var (_, cols) in matrixRule.GetIntersections())
                {
                    foreach (var (_, intersection) in cols)
                    {
                        MatrixRuleEditService.SendIntersectionUpdatedEvent(this, intersection);
                    }
                }

            }
            else if (e.PropertyName == nameof(MatrixRule.__validation))
            {
                // Validation changes send only the property name, with no display data.
                ClientEventsService.SendEvent(sessionId, new RulePropertyChangedNotification(matrixRuleId){ChangedPropertyName = e.PropertyName});
            }
            else if (e.PropertyName == nameof(MatrixRule.DefaultSampleSetId))
            {
                // A new default sample set refreshes prompt and sample display data but sends no
                // action types.
                ClientEventsService.SendEvent(sessionId,
                    new RulePropertyChangedNotification(matrixRuleId)
                    {
                        ChangedPropertyName = nameof(MatrixRule.DefaultSampleSetId),
                        PromptDisplayData = new DesignerPromptDisplayData(matrixRule),
                        SampleDisplayData = SampleDisplayData.CreateForMatrixRule(sessionId),
                        IsInputDataRelated = true
                    });
            }
            else if (e.PropertyName is nameof(MatrixRule.OutputType) or nameof(MatrixRule.OutputArray))
            {
                // Output shape changes resend session info, revalidate every intersection against
                // the rule, then send one refresh event after all revalidation is done.
                MatrixRuleEditService.SendSessionInfo(sessionId);
                foreach (var (_, cols) in matrixRule.GetIntersections())
                {
                    foreach (var (_, intersection) in cols)
                    {
                        intersection.Validate(matrixRule, false);
                    }
                }
                ClientEventsService.SendEvent(sessionId, new MatrixRuleRefreshEvent());
            }
            
            else if (e.PropertyName is nameof(MatrixRule.AllowActions))
            {
                // AllowActions only needs the client to redraw, so only a refresh event is sent.
                ClientEventsService.SendEvent(sessionId, new MatrixRuleRefreshEvent());
            }
            else if (e.PropertyName is nameof(MatrixRule.MatrixRuleType))
            {
                // Deletes the columns of the layout being left, then EnsureColumns builds those of
                // the current type. Switching to Matrix: GetColumnIds(Tree) yields only "[no
                // step]", so one delete is sent and the top flow's columns are added. Switching to
                // Tree: the top flow's columns (or the placeholder if there is no top flow) are
                // deleted and "[no step]" is added.
                if(matrixRule.MatrixRuleType == MatrixRuleType.Matrix)
                {
                    foreach(var colId in GetColumnIds(MatrixRuleType.Tree))
                        ClientEventsService.SendEvent(sessionId, new MatrixRuleEvent()
                        {
                            EventType = MatrixRuleEventType.Delete,
                            EntityType = MatrixRuleEventEntityType.Column,
                            DimensionId = colId
                        });
                    EnsureColumns();
                }
                else
                {
                    foreach(var colId in GetColumnIds(MatrixRuleType.Matrix))
                        ClientEventsService.SendEvent(sessionId, new MatrixRuleEvent()
                        {
                            EventType = MatrixRuleEventType.Delete,
                            EntityType = MatrixRuleEventEntityType.Column,
                            DimensionId = colId
                        });
                    EnsureColumns();
                }
                // Sent last so the client receives the new RuleType; FillSessionInfo blanks the
                // top flow ids for non-Matrix types.
                MatrixRuleEditService.SendSessionInfo(sessionId);
            }
            else if (e.PropertyName is nameof(MatrixRule.Intersections))
            {
                // Only an intersection sender is forwarded; any other sender raising this name
                // sends nothing.
                if (sender is MatrixIntersection matrixIntersection)
                {
                    MatrixRuleEditService.SendIntersectionUpdatedEvent(this, matrixIntersection);
                }
            }
        }

        /// <summary>
        /// Makes sure the left flow has all the inputs defined in matrixRule.InputDataDefinitions
        /// </summary>
        public void EnsureFlowInputData()
        { 
            // Each flow is updated only when its session id is set; both get the same processed
            // input data and then revalidate their steps.
            if (string.IsNullOrWhiteSpace(LeftFlowSessionId) == false)
            {
                var leftFlow = BaseEditService<Flow, FlowStep>.GetFlowFromSession(LeftFlowSessionId, true);
                leftFlow.InputDataDefinitions = matrixRule.GetProcessedInputData();
                leftFlow.TriggerFlowStepsValidation();
            }

            if (string.IsNullOrWhiteSpace(TopFlowSessionId) == false)
            {
                var topFlow = BaseEditService<Flow, FlowStep>.GetFlowFromSession(TopFlowSessionId, true);
                topFlow.InputDataDefinitions = matrixRule.GetProcessedInputData();
                topFlow.TriggerFlowStepsValidation();
            }
      
        }

        /// <summary>
        /// The single column id used when there is no top-flow column, as in a Tree rule or a
        /// Matrix rule without top leaf outcomes.
        /// </summary>
        private const string NoRuleStepIdPlaceholder = "[no step]";

        /// <summary>
        /// forcedType lets a caller compute ids for a layout other than the current one. Example:
        /// in a Matrix rule whose top flow has leaf step "s1" with outcomes "Yes" and "No", the
        /// result is ["s1+Yes", "s1+No"].
        /// </summary>
        private string[] GetColumnIds(MatrixRuleType? forcedType = null)
        {
            //if no top flow, there's only one column, and no need for a step id prefix
            string[] colIds = null;
            if ((forcedType.HasValue == false && matrixRule.MatrixRuleType == MatrixRuleType.Matrix)
                || forcedType == MatrixRuleType.Matrix)
            {
                if (string.IsNullOrWhiteSpace(TopFlowSessionId) == false)
                {
                    colIds = BaseEditService<Flow, FlowStep>.GetFlowFromSession(TopFlowSessionId, true)
                        .FindLeafSteps()
                        .SelectMany(tuple => tuple.Item2.Select(p => tuple.Item1.Id + "+" + p))
                        .ToArray();
                }
            }

            // Covers a Tree layout, a missing top flow and a top flow with no leaf outcomes, so at
            // least one column id is always returned.
            if (colIds is null or { Length: 0 })
            {
                return new[] { NoRuleStepIdPlaceholder };
            }
            return colIds;
        }
        /// <summary>
        /// Uses the same "step id + outcome" key format from the left flow, but returns an empty
        /// array rather than a placeholder when there is no left flow.
        /// </summary>
        private string[] GetRowIds()
        {
            if (string.IsNullOrWhiteSpace(LeftFlowSessionId) == false)
            {
                return BaseEditService<Flow, FlowStep>.GetFlowFromSession(LeftFlowSessionId, true).FindLeafSteps()
                    .SelectMany(tuple => tuple.Item2.Select(p => tuple.Item1.Id + "+" + p)).ToArray();
            }

            return Array.Empty<string>();
        }

        /// <summary>
        /// Column ids are computed once and shared by every row, and sendEvent is false, so no row
        /// Add events are sent from here.
        /// </summary>
        public void EnsureRows()
        {
            var rowIds = GetRowIds();
            if (rowIds.Any())
            {
                var columnIds = GetColumnIds();
                foreach (string rowId in rowIds)
                {
                    EnsureRow(rowId, false, columnIds);
                }
            }
        }

        /// <summary>
        /// GetColumnIds returns at least one id, so at least one column is ensured, and each
        /// EnsureColumn sends its own Add event.
        /// </summary>
        public void EnsureColumns()
        {
            var columnIds = GetColumnIds();
            if (columnIds.Any())
            {
                foreach (string columnId in columnIds)
                {
                    EnsureColumn(columnId);
                }
            }
        }

        /// <summary>
        /// Sets the left flow session and hooks up the step and link listeners that keep the matrix rows in line with the left flow
        /// </summary>
        public string LeftFlowSessionId
        {
            get
            {
                return leftSessionId;
            }
            set
            {
                // The field is assigned inside the test, so it takes even a null or blank value;
                // the handlers are attached only for a non-blank id.
                if (string.IsNullOrWhiteSpace(leftSessionId = value) == false)
                {
                    var flow = BaseEditService<Flow, FlowStep>.GetFlowFromSession(leftSessionId, true);
                    flow.PropertyChanged += OnLeftFlowPropertyChanged;
                    flow.FlowStepAdded += OnLeftFlowStepAdded;
                    flow.FlowStepRemoved += OnLeftFlowStepRemoved;
                    flow.FlowStepLinkAdded += OnLeftFlowStepLinkAdded;
                    flow.FlowStepLinkRemoved += OnLeftFlowStepLinkRemoved;
                }
            }
        }
        
        /// <summary>
        /// True when GetSteps, given the StartStep, EndStep and CatchOutcomeStep types, returns any
        /// step of the left flow.
        /// </summary>
        public bool HasLeftRules
        {
            get
            {
                return GetLeftFlowRules().Length > 0;
            }
        }

        /// <summary>
        /// Looks the flow up with false and checks for null; a missing session id or flow gives an
        /// empty array.
        /// </summary>
        private FlowStep[] GetLeftFlowRules()
        {
            if (string.IsNullOrEmpty(LeftFlowSessionId) == false)
            {
                var flow = BaseEditService<Flow, FlowStep>.GetFlowFromSession(LeftFlowSessionId, false);
                if (flow != null)
                {
                    return flow.GetSteps(typeof(StartStep), typeof(EndStep), typeof(CatchOutcomeStep));
                }
            }
            return new FlowStep[0];
        }

        /// <summary>
        /// Only OutcomeScenarios changes raised by a step matter; that step's outcome rows are
        /// re-ensured.
        /// </summary>
        private void OnLeftFlowPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender is FlowStep && e.PropertyName == nameof(FlowStep.OutcomeScenarios))
            {
                EnsureStepOutcomeRows((FlowStep)sender);
            }
        }

        private void OnLeftFlowStepAdded(object sender, FlowStepEventArgs<FlowStep> args)
        {
            EnsureStepOutcomeRows(args.FlowStep);
        }

        /// <summary>
        /// FindLeafSteps(step) is filtered to tuples for this very step, so only its own outcomes
        /// are ensured. Example: step "s2" with leaf outcome "A" gives row "s2+A", and EnsureRow
        /// sends an Add event for it.
        /// </summary>
        private void EnsureStepOutcomeRows(FlowStep step)
        {
            if (step == null)
            {
                return;
            }

            // Add a row for each of the step's outcomes.
            foreach (var rowId in BaseEditService<Flow, FlowStep>.GetFlowFromSession(leftSessionId, true)
                .FindLeafSteps(step)
                .Where(t => t.Item1 == step)
                .SelectMany(t => t.Item2))
            {
                var id = step.Id + "+" + rowId;
                EnsureRow(id);
            }
        }

        /// <summary>
        /// Removes the row for every outcome's ExitPointName; a step without outcomes, or with null
        /// OutcomeScenarios, removes nothing. Each row is removed from the rule before its Delete
        /// event is sent.
        /// </summary>
        private void OnLeftFlowStepRemoved(object sender, FlowStepEventArgs<FlowStep> args)
        {
            if (args.FlowStep?.HasOutcomes == true)
            {
                foreach (var outcome in args.FlowStep.OutcomeScenarios?.Select(o => o.ExitPointName) ??
                                        Array.Empty<string>())
                {
                    var rowId = args.FlowStep.Id + "+" + outcome;
                    matrixRule.RemoveMatrixRow(rowId);
                    ClientEventsService.SendEvent(sessionId, new MatrixRuleEvent
                    {
                        EntityType = MatrixRuleEventEntityType.Row,
                        EventType = MatrixRuleEventType.Delete,
                        DimensionId = rowId
                    });
                }
            }
        }

        /// <summary>
        /// A new link from an outcome drops that outcome's row; OnLeftFlowStepLinkRemoved restores
        /// it through EnsureRow.
        /// </summary>
        private void OnLeftFlowStepLinkAdded(object sender, FlowStepLinkEventArgs<FlowStep> args)
        {
            if (args.Link != null && args.Link.FromStep != null)
            {
                string rowId = args.Link.FromStep.Id + "+" + args.Link.FromOutcomeName;
                matrixRule.RemoveMatrixRow(rowId);
                ClientEventsService.SendEvent(sessionId, new MatrixRuleEvent
                {
                    EntityType = MatrixRuleEventEntityType.Row,
                    EventType = MatrixRuleEventType.Delete,
                    DimensionId = rowId
                });
            }
        }

        private void OnLeftFlowStepLinkRemoved(object sender, FlowStepLinkEventArgs<FlowStep> args)
        {
            if (args.Link != null && args.Link.FromStep != null)
            {
                EnsureRow(args.Link.FromStep.Id + "+" + args.Link.FromOutcomeName);
            }
        }

        /// <summary>
        /// A null or empty columnIds falls back to GetColumnIds. The event data is read back from
        /// the rule after EnsureRow, so it reflects the row's current cells.
        /// </summary>
        private void EnsureRow(string rowId, bool sendEvent = true, string[] columnIds = null)
        {
            matrixRule.EnsureRow(rowId, columnIds == null || columnIds.Length == 0 ? GetColumnIds() : columnIds);
            if (sendEvent)
            {
                ClientEventsService.SendEvent(sessionId, new MatrixRuleEvent{
                    EntityType = MatrixRuleEventEntityType.Row, 
                    EventType = MatrixRuleEventType.Add,
                    DimensionId = rowId,
                    Data = matrixRule.GetMatrixRow(rowId).Select(pair => new MatrixRuleEventData(pair.Key, pair.Value, matrixRule)).ToArray()});
            }
        }


        /// <summary>
        /// Sets the top flow session and hooks up the step and link listeners that keep the matrix columns in line with the top flow
        /// </summary>
        public string TopFlowSessionId
        {
            get
            {
                return topSessionId;
            }
            set
            {
                // Same pattern as LeftFlowSessionId: the field always takes the value, and
                // handlers attach only for a non-blank id.
                if (string.IsNullOrWhiteSpace(topSessionId = value) == false)
                {
                    var flow = BaseEditService<Flow, FlowStep>.GetFlowFromSession(topSessionId, true);
                    flow.PropertyChanged += OnTopFlowPropertyChanged;
                    flow.FlowStepAdded += OnTopFlowStepAdded;
                    flow.FlowStepRemoved += OnTopFlowStepRemoved;
                    flow.FlowStepLinkAdded += OnTopFlowStepLinkAdded;
                    flow.FlowStepLinkRemoved += OnTopFlowStepLinkRemoved;
                }
            }
        }
        
        /// <summary>
        /// True when GetSteps, given the StartStep, EndStep and CatchOutcomeStep types, returns any
        /// step of the top flow.
        /// </summary>
        public bool HasTopRules
        {
            get
            {
                return GetTopFlowRules().Length > 0;
            }
        }

        /// <summary>
        /// Looks the flow up with false and checks for null; a missing session id or flow gives an
        /// empty array.
        /// </summary>
        private FlowStep[] GetTopFlowRules()
        {
            if (string.IsNullOrEmpty(TopFlowSessionId) == false)
            {
                var flow = BaseEditService<Flow, FlowStep>.GetFlowFromSession(TopFlowSessionId, false);
                if (flow != null)
                {
                    return flow.GetSteps(typeof(StartStep), typeof(EndStep), typeof(CatchOutcomeStep));
                }
            }
            return new FlowStep[0];
        }

        /// <summary>
        /// Setting null clears only this value and leaves SampleSetId unchanged.
        /// </summary>
        public string SampleId 
        { 
            get => sampleId;
            set
            {
                sampleId = value;
                if(sampleId != null)
                {
                    sampleSetId = null;
                }
            }
        }
        /// <summary>
        /// Setting null clears only this value and leaves SampleId unchanged.
        /// </summary>
        public string SampleSetId
        { 
            get => sampleSetId;
            set
            {
                sampleSetId = value;
                if (sampleSetId != null) 
                {
                    sampleId = null;
                }
            }
        }

        /// <summary>
        /// Only OutcomeScenarios changes raised by a step matter; that step's outcome columns are
        /// re-ensured.
        /// </summary>
        private void OnTopFlowPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender is FlowStep && e.PropertyName == nameof(FlowStep.OutcomeScenarios))
            {
                EnsureStepOutcomeColumns((FlowStep)sender);
            }
        }

        private void OnTopFlowStepAdded(object sender, FlowStepEventArgs<FlowStep> args)
        {
            EnsureStepOutcomeColumns(args.FlowStep);
        }

        /// <summary>
        /// Same filtering as EnsureStepOutcomeRows, applied to the top flow: step "t1" with leaf
        /// outcome "B" yields column "t1+B".
        /// </summary>
        private void EnsureStepOutcomeColumns(FlowStep step)
        {
            if (step == null)
            {
                return;
            }

            // Add a column for each of the step's outcomes.
            foreach (var colId in BaseEditService<Flow, FlowStep>.GetFlowFromSession(topSessionId, true)
                .FindLeafSteps(step)
                .Where(t => t.Item1 == step)
                .SelectMany(t => t.Item2))
            {
                string id = step.Id + "+" + colId;
                EnsureColumn(id);
            }
        }

        /// <summary>
        /// Removes the column for every outcome's ExitPointName, each from the rule before its
        /// Delete event; a null OutcomeScenarios removes nothing.
        /// </summary>
        private void OnTopFlowStepRemoved(object sender, FlowStepEventArgs<FlowStep> args)
        {
            if (args.FlowStep?.HasOutcomes == true)
            {
                foreach (var outcome in args.FlowStep.OutcomeScenarios?.Select(o => o.ExitPointName) ??
                                        Array.Empty<string>())
                {
                    var columnId = args.FlowStep.Id + "+" + outcome;
                    matrixRule.RemoveMatrixColumn(columnId);
                    ClientEventsService.SendEvent(sessionId, new MatrixRuleEvent
                    {
                        EntityType = MatrixRuleEventEntityType.Column,
                        EventType = MatrixRuleEventType.Delete,
                        DimensionId = columnId
                    });
                }
            }
        }

        /// <summary>
        /// A new link from an outcome drops that outcome's column; OnTopFlowStepLinkRemoved
        /// restores it through EnsureColumn.
        /// </summary>
        private void OnTopFlowStepLinkAdded(object sender, FlowStepLinkEventArgs<FlowStep> args)
        {
            if (args.Link != null && args.Link.FromStep != null)
            {
                string columnId = args.Link.FromStep.Id + "+" + args.Link.FromOutcomeName;
                matrixRule.RemoveMatrixColumn(columnId);
                ClientEventsService.SendEvent(sessionId, new MatrixRuleEvent
                {
                    EntityType = MatrixRuleEventEntityType.Column,
                    EventType = MatrixRuleEventType.Delete,
                    DimensionId = columnId
                });
            }
        }

        private void OnTopFlowStepLinkRemoved(object sender, FlowStepLinkEventArgs<FlowStep> args)
        {
            if (args.Link != null && args.Link.FromStep != null)
            {
                EnsureColumn(args.Link.FromStep.Id + "+" + args.Link.FromOutcomeName);
            }
        }

        /// <summary>
        /// Ensures one intersection per existing row and sends them all in a single Add event. With
        /// no rows, an Add event with empty Data is still sent.
        /// </summary>
        private void EnsureColumn(string columnId)
        {
            List<MatrixRuleEventData> sendData = new List<MatrixRuleEventData>();
            foreach (var rowId in matrixRule.GetRowIds())
            {
                var intersection = matrixRule.EnsureIntersection(rowId, columnId);
                sendData.Add(new MatrixRuleEventData(rowId, intersection, matrixRule));
            }
            ClientEventsService.SendEvent(sessionId, new MatrixRuleEvent
            {
                EntityType = MatrixRuleEventEntityType.Column,
                EventType = MatrixRuleEventType.Add,
                DimensionId = columnId,
                Data = sendData.ToArray()
            });
        }

        /// <summary>
        /// Passes false, which makes Dispose(bool) return at once.
        /// </summary>
        ~MatrixRuleInfo()
        {
            Dispose(false);
        }

        /// <summary>
        /// SuppressFinalize stops the finalizer from running after an explicit Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer calls this with isDisposing false, which returns at once, so flow lookups
        /// and unregister calls only run from Dispose(). Listeners are detached and the flow edit is cancelled before
        /// the id is cleared. Clearing it through the setter attaches nothing, since the value is
        /// null.
        /// </summary>
        private void Dispose(bool isDisposing)
        {
            if (!isDisposing)
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(LeftFlowSessionId) == false)
            {
                var flow = BaseEditService<Flow, FlowStep>.GetFlowFromSession(leftSessionId, true);
                flow.PropertyChanged -= OnLeftFlowPropertyChanged;
                flow.FlowStepAdded -= OnLeftFlowStepAdded;
                flow.FlowStepRemoved -= OnLeftFlowStepRemoved;
                flow.FlowStepLinkAdded -= OnLeftFlowStepLinkAdded;
                flow.FlowStepLinkRemoved -= OnLeftFlowStepLinkRemoved;

                FlowEditService.Instance.CancelFlowEdit(UserContextHolder.GetCurrent(), LeftFlowSessionId);
                if (string.IsNullOrWhiteSpace(clientEventSessionId) == false)
                {
                    ClientEventsService.Instance.UnRegisterForEvent(UserContextHolder.GetCurrent(), clientEventSessionId, LeftFlowSessionId);
                }
                LeftFlowSessionId = null;
            }
            if (string.IsNullOrWhiteSpace(TopFlowSessionId) == false)
            {
                var flow = BaseEditService<Flow, FlowStep>.GetFlowFromSession(topSessionId, true);
                flow.PropertyChanged -= OnTopFlowPropertyChanged;
                flow.FlowStepAdded -= OnTopFlowStepAdded;
                flow.FlowStepRemoved -= OnTopFlowStepRemoved;
                flow.FlowStepLinkAdded -= OnTopFlowStepLinkAdded;
                flow.FlowStepLinkRemoved -= OnTopFlowStepLinkRemoved;

                FlowEditService.Instance.CancelFlowEdit(UserContextHolder.GetCurrent(), TopFlowSessionId);
                if (string.IsNullOrWhiteSpace(clientEventSessionId) == false)
                {
                    ClientEventsService.Instance.UnRegisterForEvent(UserContextHolder.GetCurrent(), clientEventSessionId, TopFlowSessionId);
                }
                TopFlowSessionId = null;
            }

            // The rule's own client-event registration is dropped only when both ids are
            // non-blank.
            if (string.IsNullOrWhiteSpace(clientEventSessionId) == false && string.IsNullOrWhiteSpace(sessionId) == false)
            {
                ClientEventsService.Instance.UnRegisterForEvent(UserContextHolder.GetCurrent(), clientEventSessionId, sessionId);
            }

            // Detached last, after both flows are released.
            matrixRule.PropertyChanged -= OnMatrixRulePropertyChanged;
            
        }

        /// <summary>
        /// Returns the same object FillSessionInfo filled.
        /// </summary>
        internal MatrixRuleEditSession GetSessionInfo()
        {
            return (MatrixRuleEditSession)FillSessionInfo(new MatrixRuleEditSession());
        }

        /// <summary>
        /// Mutates and returns the passed session. For a Tree rule, TopFlowId and TopFlowSessionId
        /// become empty strings even if a top flow session exists.
        /// </summary>
        internal MatrixRuleEditSession FillSessionInfo(MatrixRuleEditSession session)
        {
            session.LeftFlowId = matrixRule.LeftFlowId;
            session.LeftFlowSessionId = LeftFlowSessionId;
            session.SessionId = sessionId;
            session.RuleType = matrixRule.MatrixRuleType;

            if (session.RuleType == MatrixRuleType.Matrix)
            {
                session.TopFlowId = matrixRule.TopFlowId;
                session.TopFlowSessionId = TopFlowSessionId;
            }
            else
            {
                session.TopFlowId = session.TopFlowSessionId = string.Empty;
            }

            // The name comes from the single output's type plus its IsList flag.
            session.RuleReturnType = matrixRule.SingleOutputDataDescription.Type.GetNameForIntersectionEditor(matrixRule.SingleOutputDataDescription.IsList);
            session.ActionTypes = RuleActionTypeRegistry.GetApplicableActions(matrixRule);

            return session;
        }

        /// <summary>
        /// Detaches this instance's rule handler from any given MatrixRule, not only the current
        /// one.
        /// </summary>
        public void UnhookAllEvents(MatrixRule target)
        {
            target.PropertyChanged -= OnMatrixRulePropertyChanged;
        }

        /// <summary>
        /// Attaches this instance's rule handler to any given MatrixRule.
        /// </summary>
        public void HookAllEvents(MatrixRule target)
        {
            target.PropertyChanged += OnMatrixRulePropertyChanged;
        }

        /// <summary>
        /// Detaches from the old instance before it is replaced and reattaches to the restored one.
        /// SetChanged runs while detached, so any PropertyChanged it raises does not add a rollback
        /// point here.
        /// </summary>
        public void RollBack(string pointKey)
        {
            matrixRule.PropertyChanged -= OnMatrixRulePropertyChanged;
            matrixRule = this.rollbackHandler.RollbackToPoint(this, matrixRule, pointKey);
            RefreshSample();
            matrixRule.SetChanged();
            matrixRule.PropertyChanged += OnMatrixRulePropertyChanged;
        }

        /// <summary>
        /// Unlike RollBack, the handler is reattached before SetChanged, so any PropertyChanged it
        /// raises is handled and records a rollback point.
        /// </summary>
        public void RollForward(string pointKey)
        {
            matrixRule.PropertyChanged -= OnMatrixRulePropertyChanged;
            matrixRule = this.rollbackHandler.RollForwardToPoint(this, matrixRule, pointKey);
            RefreshSample();
            matrixRule.PropertyChanged += OnMatrixRulePropertyChanged;
            matrixRule.SetChanged();
        }

        /// <summary>
        /// The sample set is checked first, and a null in either setter clears only its own value.
        /// </summary>
        private void RefreshSample()
        {
            //make sure samples/sampleprovs are still relevant
            if(!HasSampleProvider()) SampleSetId = null;
            if (!HasSample()) SampleId = null;
        }

        /// <summary>
        /// Valid only when set and one of the rule's SampleSetProviders has that ID.
        /// </summary>
        private bool HasSampleProvider()
            => !string.IsNullOrEmpty(SampleSetId) && matrixRule.SampleSetProviders.Any(item => item.ID == SampleSetId);

        /// <summary>
        /// Valid only when set and sampling data can be obtained for it from the restored rule.
        /// </summary>
        private bool HasSample()
            => !string.IsNullOrEmpty(SampleId) && SamplingDataHelper.GetSamplingData(SampleId, matrixRule, false) != null;

        /// <summary>
        /// Example: a Matrix rule with a left flow but no top flow gets "No rule setup in X-axis",
        /// plus the left flow's issues and the rule's own issues. The left flow is validated
        /// whenever its session id is set, for either rule type.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            if (matrixRule.MatrixRuleType == MatrixRuleType.Tree && HasLeftRules == false)
            {
                //0 rows in a tree
                issues.Add(new ValidationIssue(this, "No rule setup", string.Empty, BreakLevel.Fatal, nameof(LeftFlowSessionId)));
            }

            if (string.IsNullOrEmpty(LeftFlowSessionId) == false)
            {
                var flow = BaseEditService<Flow, FlowStep>.GetFlowFromSession(LeftFlowSessionId, true);
                issues.AddRange(flow.GetValidationIssues(true, true));
            }

            if (matrixRule.MatrixRuleType == MatrixRuleType.Matrix)
            {
                if (HasLeftRules == false)
                {
                    issues.Add(new ValidationIssue(this, "No rule setup in Y-axis", string.Empty, BreakLevel.Fatal, nameof(LeftFlowSessionId)));
                }
                if (HasTopRules == false)
                {
                    issues.Add(new ValidationIssue(this, "No rule setup in X-axis", string.Empty, BreakLevel.Fatal, nameof(TopFlowSessionId)));
                }
                if (string.IsNullOrEmpty(TopFlowSessionId) == false)
                {
                    var flow = BaseEditService<Flow, FlowStep>.GetFlowFromSession(TopFlowSessionId, true);
                    issues.AddRange(flow.GetValidationIssues(true, true));
                }
            }
            // The rule's own issues are gathered inside IgnoreClientEvents, and a null result
            // counts as none.
            ClientEventsService.IgnoreClientEvents(() => issues.AddRange(matrixRule.GetValidationIssues() ?? Array.Empty<ValidationIssue>()));

            // The combined list, flow issues included, goes through the rule's
            // ProcessValidationIssues before it is returned.
            return matrixRule.ProcessValidationIssues(issues).ToArray();
        }
    }
}
