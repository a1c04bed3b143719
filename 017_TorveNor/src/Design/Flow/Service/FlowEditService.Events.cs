/*
 * Exposes the flow editor's client-facing edit operations. Each public method resolves the flow
 * held by an edit session, changes its steps, connections, annotations, display data or validation
 * state, and hands the results back. Most methods first store the session id in the class's static
 * flowSessionId field and then load the flow with GetFlowFromSession. The methods named WithEvents
 * wrap another edit in a ThreadEventSink, so client events raised during the edit come back in a
 * FlowEditServiceEventsReturn alongside any created entity. The quick-add methods ask the flow's
 * QuickAddTree for node providers or search results, and a static helper lists the open edit
 * sessions for a flow id.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using TorveNor.ServiceLayer;
using TorveNor.Design.Flow.Annotations;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.Service
{
    public sealed partial class FlowEditService : BaseEditService<Flow, FlowStep>, IFlowEditService
    {
        /// <summary>
        /// Opens an edit session and returns one array holding every entity pair from
        /// GetAllFlowEntities, followed by three extra pairs keyed flowSessionId, session and
        /// displayData; a null entity result yields just those three.
        /// </summary>
        public DataPair[] OpenAndGetAllFlowEntities(AbstractUserContext userContext, string flowId)
        {
            // Opening must come first, because the flow is looked up by the new session's id on
            // the next line.
            FlowEditSession session = OpenFlowForEditing(userContext, flowId);
            Flow flow = GetFlowFromSession(session.FlowSessionId, true);
            // The collection initializer adds its items after the constructor has copied the
            // entity pairs, so the three keyed pairs always come last in the returned array.
            return new List<DataPair>(GetAllFlowEntities(userContext, session.FlowSessionId) ?? Array.Empty<DataPair>())
            {
                new DataPair("flowSessionId", session.FlowSessionId),
                new DataPair("session", session),
                new DataPair("displayData", new FlowDisplayData(flow))
            }.ToArray();
        }

        /// <summary>
        /// Moves a step and optionally resizes it; steps that share a StepGroupId move together.
        /// </summary>
        public void UpdateFlowStepPosition(AbstractUserContext userContext, string flowSessionId, string stepId, int x, int y, int width, int height)
        {
            // The session id is recorded in the static flowSessionId field shared by every call
            // before any work is done; nearly every method here opens the same way.
            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            FlowStep step = flow.GetStepById(stepId);
            
            // An unknown step id throws before anything is changed.
            if (step == null)
            {
                throw new InvalidOperationException("Flow step not found.");
            }

            if (!string.IsNullOrEmpty(step.StepGroupId))
            {
                // The group offset is new minus old, so every member moves with the dragged
                // step: with the step at (100, 50) dropped at (130, 40), the delta is
                // (30, -10) and each member, the dragged step included, shifts by that amount.
                int deltaX = x - step.X;
                int deltaY = y - step.Y;
                // The group members are copied to a list before they are moved, and the dragged
                // step is one of them, so it moves by the same delta and ends at exactly (x, y).
                foreach (FlowStep s in (from s in flow.Steps where s.StepGroupId == step.StepGroupId select s).ToList())
                {
                    s.X += deltaX;
                    s.Y += deltaY;
                }
            }
            else
            {
                step.X = x;
                step.Y = y;
            }
            // Zero or negative sizes leave the current width or height unchanged, so a caller can
            // move a step without resizing it by passing 0.
            if (width > 0)
            {
                // With a grouped step, only the dragged step is resized; the other members keep
                // their sizes.
                step.Width = width;
            }
            if (height > 0)
            {
                step.Height = height;
            }
        }

        /// <summary>
        /// Sets the step's Name to the given text, which is stored exactly as given, so null or
        /// empty text is kept.
        /// </summary>
        public void UpdateFlowStepText(AbstractUserContext userContext, string flowSessionId, string stepId, string text)
        {
            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            FlowStep step = flow.GetStepById(stepId);

            if (step == null)
            {
                throw new InvalidOperationException("Flow step not found.");
            }

            step.Name = text;
        }

        /// <summary>
        /// Returns the child nodes of parent in the quick-add tree for the given step and outcome
        /// path. The tree picks a factory for parent; with no factory, or a factory that returns
        /// null, the result is an empty array.
        /// </summary>
        public QuickAddTreeNode[] GetQuickAddTreeNodes(AbstractUserContext userContext, string flowSessionId, string stepId, string outcomePath, QuickAddTreeNode parent)
        {
            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            FlowStep step = flow.GetStepById(stepId);

            if (step == null)
            {
                throw new InvalidOperationException("Flow step not found.");
            }
            
            List<QuickAddTreeNode> list = new List<QuickAddTreeNode>();

            // Any exception from choosing the factory or building the nodes is rethrown as
            // LoggedException with the original as its inner exception. The step-not-found check
            // sits outside this block, so it still surfaces as InvalidOperationException.
            try
            {
                var provider = flow.QuickAddTree.GetFactory(parent);
                if (provider != null)
                {
                    list.AddRange(provider.GetNodes(parent, flowSessionId, flow, step, outcomePath) ?? Array.Empty<QuickAddTreeNode>());
                }
            }
            catch (Exception e)
            {
                throw new LoggedException("Error getting quick add nodes", e);
            }
            
            return list.ToArray();
        }

        /// <summary>
        /// Works like GetQuickAddTreeNodes, except the factory is chosen from both flowDataPath and
        /// parent through GetDataFactory, so the nodes come from the data tree under that path.
        /// </summary>
        public QuickAddTreeNode[] GetQuickAddDataTreeNodes(AbstractUserContext userContext, string flowSessionId, string stepId, string outcomePath, string flowDataPath, QuickAddTreeNode parent)
        {
            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            FlowStep step = flow.GetStepById(stepId);

            if (step == null)
            {
                throw new InvalidOperationException("Flow step not found.");
            }
            
            List<QuickAddTreeNode> list = new List<QuickAddTreeNode>();

            try
            {
                var provider = flow.QuickAddTree.GetDataFactory(flowDataPath, parent);
                if (provider != null)
                {
                    list.AddRange(provider.GetNodes(parent, flowSessionId, flow, step, outcomePath) ?? Array.Empty<QuickAddTreeNode>());
                }
            }
            catch (Exception e)
            {
                throw new LoggedException("Error getting quick add nodes", e);
            }
            
            return list.ToArray();
        }
        
        /// <summary>
        /// Searches the quick-add tree for criteria and returns the matches, relabelling those
        /// whose labels collide.
        /// </summary>
        public QuickAddTreeNode[] SearchQuickAddTree(AbstractUserContext userContext, string flowSessionId, string stepId, string outcomePath, string flowDataPath, string criteria)
        {
            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            FlowStep step = flow.GetStepById(stepId);

            if (step == null)
            {
                throw new InvalidOperationException("Flow step not found.");
            }
            
            List<QuickAddTreeNode> list = new List<QuickAddTreeNode>();

            try
            {
                // A null, empty or whitespace flowDataPath searches the whole tree with only the
                // session and criteria; otherwise the search is scoped to the step, outcome path
                // and data path.
                if (string.IsNullOrWhiteSpace(flowDataPath))
                {
                    list.AddRange(flow.QuickAddTree.Search(flowSessionId, criteria));
                }
                else
                {
                    list.AddRange(flow.QuickAddTree.Search(flowSessionId, step, outcomePath, flowDataPath, criteria));
                }
            }
            catch (Exception e)
            {
                throw new LoggedException("Error searching quick add nodes", e);
            }
            
            // Append path information to nodes that share a label
            var duplicates = list.GroupBy(x => x.Label).Where(g => g.Count() > 1).ToList();
            // Labels are grouped before any of them change, and every member of a colliding group
            // is relabelled, not just the later ones. NodePath is split on '/', and the last two
            // segments are appended. For example, two nodes labelled Name with NodePath
            // Customer/Address/Name and Order/Name become "Name (Address/Name)" and "Name
            // (Order/Name)".
            foreach (var duplicate in duplicates)
            {
                foreach (var dupe in duplicate)
                {
                    var path = dupe.NodePath?.Split('/');
                    // A node with a null NodePath keeps its label even when it collides with
                    // others.
                    if (path != null)
                    {
                        if (path.Length > 1)
                        {
                            dupe.Label += " (" + path[path.Length-2] + "/" + path[path.Length-1] + ")";
                        }
                        else
                        {
                            // A single-segment path appends just that segment, so a node labelled
                            // Name with NodePath Name becomes "Name (Name)".
                            dupe.Label += " (" + path.LastOrDefault() + ")";
                        }
                    }
                }
            }
  
            return list.ToArray();
        }

        /// <summary>
        /// Applies a mixed batch of client display updates, routing each OutputValue by its runtime
        /// type. Values of any type not handled below are ignored.
        /// </summary>
        public void UpdateDisplayDatas(AbstractUserContext userContext, string flowSessionId, DataPair[] newData)
        {
            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            // Null pairs and pairs with a null OutputValue are dropped first, so a null or empty
            // array makes this method change nothing.
            var updateData = (newData ?? Array.Empty<DataPair>()).Where(d => d != null && d.OutputValue != null).Select(d => d.OutputValue).ToArray();
            // OfType also drops values whose runtime type does not match, so one value can only
            // reach the handler for its own kind.
            var stepDisplayData = updateData.OfType<StepDisplayData>().ToArray();
            var connectionDisplayData = updateData.OfType<StepConnectionData>().ToArray();
            var annotationData = updateData.OfType<FlowAnnotation>().ToArray();
            // Each kind of data is applied only when at least one item of that type is present, so
            // a batch holding just annotations leaves step and connection display data alone.
            if (stepDisplayData.Length > 0)
            {
                SetStepDisplayData(userContext, flowSessionId, stepDisplayData);
            }
            if (connectionDisplayData.Length > 0)
            {
                SetStepConnectionDisplayData(userContext, flowSessionId, connectionDisplayData);
            }
            if (annotationData.Length > 0)
            {
                // An empty delete list is passed so this path can add or update annotations but
                // never remove one.
                UpdateAnnotations(userContext, flowSessionId, annotationData, Array.Empty<string>());
            }
            // Swimlane info is ignored for flows without swimlanes, even when the client sends it.
            if (flow.HasSwimlanes)
            {
                var swimlaneInfo = updateData.OfType<FlowSwimlaneInfo>().ToArray();
                if (swimlaneInfo.Length > 0)
                {
                    flow.UpdateSwimlanes(swimlaneInfo);
                }
            }

            // Only the first FlowDisplayDataUpdate in the batch is used; any later ones are
            // ignored.
            var displayUpdate = updateData.OfType<FlowDisplayDataUpdate>().FirstOrDefault();
            if (displayUpdate != null)
            {
                flow.ShowInputsPrompt = displayUpdate.ShowInputsPrompt;
            }
        }
        
        /// <summary>
        /// Records samplingId against sessionId through SetSampleId; StopSampling clears it again
        /// through UnSetSampleId.
        /// </summary>
        public void StartSampling(AbstractUserContext userContext, string sessionId, string samplingId)
        {
            // Null and empty ids are both rejected with ArgumentNullException.
            if (string.IsNullOrEmpty(sessionId))
            {
                throw new ArgumentNullException("sessionId");
            }
            if (string.IsNullOrEmpty(samplingId))
            {
                throw new ArgumentNullException("samplingId");
            }
            
            SetSampleId(sessionId, samplingId);
        }
        
        /// <summary>
        /// Rejects a null or empty session id in the same way as StartSampling; stopping needs no
        /// sampling id.
        /// </summary>
        public void StopSampling(AbstractUserContext userContext, string sessionId)
        {
            if (string.IsNullOrEmpty(sessionId))
            {
                throw new ArgumentNullException("sessionId");
            }

            UnSetSampleId(sessionId);
        }

        // ------------------- EVENTED METHODS

        public FlowEditServiceEventsReturn AddStepWithEvents(AbstractUserContext userContext, string flowSessionId, string[] stepConfigNodes, string stepConfigId, int x, int y, int width, int height, StepCreationInfo additionalInfo)
        {
            FlowEditService.flowSessionId = flowSessionId;
            FlowEditServiceEventsReturn ret = new FlowEditServiceEventsReturn();
            // Events raised while the sink is open are collected and returned to the caller in
            // Events, so the edit and its notifications travel back together.
            using (ThreadEventSink sink = ClientEventsService.GetThreadEventSink())
            {
                // With no additionalInfo the plain AddStep is used; otherwise
                // AddStepWithAdditionalInfo receives the same placement plus the extra info.
                NewFlowEntityInfo response = additionalInfo == null
                                                ? AddStep(userContext, flowSessionId, stepConfigNodes, stepConfigId, x, y, width, height)
                                                : AddStepWithAdditionalInfo(userContext, flowSessionId, stepConfigNodes, stepConfigId, x, y, width, height, additionalInfo);

                ret.SetResult(response);
                // Events are read before the using block ends, because the sink is disposed on
                // leaving it. If the edit throws, the exception propagates and neither a result
                // nor events are returned; every evented method below follows this pattern.
                ret.Events = sink.GetEvents();
            }

            // The toolbox notification is sent after the sink has been disposed, so it goes out
            // through SendEvent and is not part of ret.Events.
            Flow flow = GetFlowFromSession(flowSessionId, true);
            // The flow is fetched again after the step was added, and the notification carries its
            // id to the session.
            ClientEventsService.SendEvent(flowSessionId, new FlowServiceToolboxNotification(flow.Id, "[Data in Flow]"));
            
            return ret;
        }
        
        /// <summary>
        /// Removes the listed connections and steps inside one event sink, so the client gets all
        /// the removal events from a single call; null arrays count as empty.
        /// </summary>
        public FlowEditServiceEventsReturn RemoveFlowEntitiesWithEvents(AbstractUserContext userContext, string flowSessionId, string[] flowStepIds, string[] flowLinkIds)
        {
            FlowEditService.flowSessionId = flowSessionId;
            FlowEditServiceEventsReturn ret = new FlowEditServiceEventsReturn();
            using (ThreadEventSink sink = ClientEventsService.GetThreadEventSink())
            {
                // Connections are removed before steps, so each requested link is still found by
                // id before removing a step could affect the links attached to it.
                foreach (string id in flowLinkIds ?? Array.Empty<string>())
                {
                    RemoveStepConnection(userContext, flowSessionId, id);
                }
                foreach (string id in flowStepIds ?? Array.Empty<string>())
                {
                    // If a removal throws, earlier removals stay applied and the exception ends
                    // the call.
                    RemoveStep(userContext, flowSessionId, id);
                }
                
                ret.Events = sink.GetEvents();
            }
            
            return ret;
        }
        
        /// <summary>
        /// Duplicates the step at (x, y) and returns the new entity together with the events
        /// raised; additionalInfo is passed through unchanged, null included.
        /// </summary>
        public FlowEditServiceEventsReturn DuplicateStepWithEvents(AbstractUserContext userContext, string flowSessionId, string flowStepId, int x, int y, StepCreationInfo additionalInfo)
        {
            FlowEditService.flowSessionId = flowSessionId;
            FlowEditServiceEventsReturn ret = new FlowEditServiceEventsReturn();
            using (ThreadEventSink sink = ClientEventsService.GetThreadEventSink())
            {
                NewFlowEntityInfo response = DuplicateStep(userContext, flowSessionId, flowStepId, x, y, additionalInfo);
                ret.SetResult(response);
                ret.Events = sink.GetEvents();
            }
            return ret;
        }
        
        /// <summary>
        /// Places a new step on an existing connection, passing additionalInfo to
        /// PlaceStepOnConnection even when it is null, rather than choosing an overload as
        /// AddStepWithEvents does.
        /// </summary>
        public FlowEditServiceEventsReturn PlaceStepOnConnectionWithEvents(AbstractUserContext userContext, string flowSessionId, string stepConnectionId, string[] stepConfigNodes, string stepConfigId, int x, int y, int width, int height, StepCreationInfo additionalInfo)
        {
            FlowEditService.flowSessionId = flowSessionId;
            FlowEditServiceEventsReturn ret = new FlowEditServiceEventsReturn();
            using (ThreadEventSink sink = ClientEventsService.GetThreadEventSink())
            {
                NewFlowEntityInfo response = PlaceStepOnConnection(userContext, flowSessionId, stepConnectionId, stepConfigNodes, stepConfigId, x, y, width, height, additionalInfo);
                ret.SetResult(response);
                ret.Events = sink.GetEvents();
            }
            return ret;
        }
        
        /// <summary>
        /// Replaces a step's configuration and returns only events; no result is set, so the client
        /// learns of the change from the events alone.
        /// </summary>
        public FlowEditServiceEventsReturn ReplaceStepWithEvents(AbstractUserContext userContext, string flowSessionId, string existingStepId, string[] stepConfigNodes, string stepConfigId, StepCreationInfo additionalInfo)
        {
            FlowEditService.flowSessionId = flowSessionId;
            FlowEditServiceEventsReturn ret = new FlowEditServiceEventsReturn();
            using (ThreadEventSink sink = ClientEventsService.GetThreadEventSink())
            {
                if (additionalInfo == null)
                {
                    ReplaceStep(userContext, flowSessionId, existingStepId, stepConfigNodes, stepConfigId);
                }
                else
                {
                    ReplaceStepWithAdditionalInfo(userContext, flowSessionId, existingStepId, stepConfigNodes, stepConfigId, additionalInfo);
                }
                ret.Events = sink.GetEvents();
            }
            return ret;
        }
        
        /// <summary>
        /// Cuts the step for the given clientId and returns only the raised events.
        /// </summary>
        public FlowEditServiceEventsReturn CutStepWithEvents(AbstractUserContext userContext, string clientId, string flowSessionId, string flowStepId)
        {
            FlowEditService.flowSessionId = flowSessionId;
            FlowEditServiceEventsReturn ret = new FlowEditServiceEventsReturn();
            using (ThreadEventSink sink = ClientEventsService.GetThreadEventSink())
            {
                CutFlowStep(userContext, clientId, flowSessionId, flowStepId);
                ret.Events = sink.GetEvents();
            }
            return ret;
        }
        
        /// <summary>
        /// Paste takes no step id; it passes the same clientId that CutFlowStep receives and
        /// returns the pasted entity as the result.
        /// </summary>
        public FlowEditServiceEventsReturn PasteStepWithEvents(AbstractUserContext userContext, string clientId, string flowSessionId)
        {
            FlowEditService.flowSessionId = flowSessionId;
            FlowEditServiceEventsReturn ret = new FlowEditServiceEventsReturn();
            using (ThreadEventSink sink = ClientEventsService.GetThreadEventSink())
            {
                ret.SetResult(PasteFlowStep(userContext, clientId, flowSessionId));
                ret.Events = sink.GetEvents();
            }
            return ret;
        }
        
        /// <summary>
        /// Connects fromPortNumber on fromStepPathName of the source step to toPortNumber on the
        /// target step. additionalInfo chooses the overload as in AddStepWithEvents, and no result
        /// is set.
        /// </summary>
        public FlowEditServiceEventsReturn AddStepConnectionWithEvents(AbstractUserContext userContext, string flowSessionId, string fromStepId, string fromStepPathName, int fromPortNumber, string toStepId, int toPortNumber, StepConnectionCreationInfo additionalInfo)
        {
            FlowEditService.flowSessionId = flowSessionId;
            FlowEditServiceEventsReturn ret = new FlowEditServiceEventsReturn();
            using (ThreadEventSink sink = ClientEventsService.GetThreadEventSink())
            {
                if (additionalInfo == null)
                {
                    AddStepConnection(userContext, flowSessionId, fromStepId, fromStepPathName, fromPortNumber, toStepId, toPortNumber);
                }
                else
                {
                    AddStepConnectionWithAdditionalInfo(userContext, flowSessionId, fromStepId, fromStepPathName, fromPortNumber, toStepId, toPortNumber, additionalInfo);
                }
                ret.Events = sink.GetEvents();
            }
            return ret;
        }
        
        /// <summary>
        /// Runs UpdateDisplayDatas inside a sink, so events raised by the step, connection,
        /// annotation and swimlane updates come back with the call.
        /// </summary>
        public FlowEditServiceEventsReturn UpdateDisplayDatasWithEvents(AbstractUserContext userContext, string flowSessionId, DataPair[] newData)
        {
            FlowEditService.flowSessionId = flowSessionId;
            FlowEditServiceEventsReturn ret = new FlowEditServiceEventsReturn();
            using (ThreadEventSink sink = ClientEventsService.GetThreadEventSink())
            {
                UpdateDisplayDatas(userContext, flowSessionId, newData);
                ret.Events = sink.GetEvents();
            }
            return ret;
        }
        
        public FlowEditServiceEventsReturn UpdateStepPositionWithEvents(AbstractUserContext userContext, string flowSessionId, FlowStepPositionInfo[] infos)
        {
            FlowEditService.flowSessionId = flowSessionId;
            FlowEditServiceEventsReturn ret = new FlowEditServiceEventsReturn();
            using (ThreadEventSink sink = ClientEventsService.GetThreadEventSink())
            {
                // Each position is applied in order through UpdateFlowStepPosition; an unknown
                // step id throws part-way, and any earlier entries stay applied.
                foreach (FlowStepPositionInfo info in infos ?? Array.Empty<FlowStepPositionInfo>())
                {
                    UpdateFlowStepPosition(userContext, flowSessionId, info.StepId, info.X, info.Y, info.Width, info.Height);
                }
                ret.Events = sink.GetEvents();
            }
            return ret;
        }
        
        /// <summary>
        /// Renames a step through UpdateFlowStepText and returns the events it raised; an unknown
        /// step id throws.
        /// </summary>
        public FlowEditServiceEventsReturn UpdateStepTextWithEvents(AbstractUserContext userContext, string flowSessionId, string stepId, string text)
        {
            FlowEditService.flowSessionId = flowSessionId;
            FlowEditServiceEventsReturn ret = new FlowEditServiceEventsReturn();
            using (ThreadEventSink sink = ClientEventsService.GetThreadEventSink())
            {
                UpdateFlowStepText(userContext, flowSessionId, stepId, text);
                ret.Events = sink.GetEvents();
            }
            return ret;
        }
        
        /// <summary>
        /// Unlike the UpdateDisplayDatas path, this one passes the caller's delete list on, so
        /// annotations can be removed here.
        /// </summary>
        public FlowEditServiceEventsReturn UpdateAnnotationsWithEvents(AbstractUserContext userContext, string flowSessionId, FlowAnnotation[] newOrUpdatedAnnotations, string[] annotationsToBeDeleted)
        {
            FlowEditService.flowSessionId = flowSessionId;
            FlowEditServiceEventsReturn ret = new FlowEditServiceEventsReturn();
            using (ThreadEventSink sink = ClientEventsService.GetThreadEventSink())
            {
                UpdateAnnotations(userContext, flowSessionId, newOrUpdatedAnnotations, annotationsToBeDeleted);
                ret.Events = sink.GetEvents();
            }
            return ret;
        }
        
        /// <summary>
        /// Passes the step id and data path to SetAnchorData inside a sink; no result is set.
        /// </summary>
        public FlowEditServiceEventsReturn SetAnchorDataWithEvents(AbstractUserContext userContext, string flowSessionId, string flowStepId, string dataPath)
        {
            FlowEditService.flowSessionId = flowSessionId;
            FlowEditServiceEventsReturn ret = new FlowEditServiceEventsReturn();
            using (ThreadEventSink sink = ClientEventsService.GetThreadEventSink())
            {
                SetAnchorData(userContext, flowSessionId, flowStepId, dataPath);
                ret.Events = sink.GetEvents();
            }
            return ret;
        }
        
        /// <summary>
        /// Points a wrapper step at registrationId through SetWrapperStepTarget and returns the
        /// events raised.
        /// </summary>
        public FlowEditServiceEventsReturn SetWrapperStepTargetWithEvents(AbstractUserContext userContext, string flowSessionId, string flowStepId, string registrationId)
        {
            FlowEditService.flowSessionId = flowSessionId;
            FlowEditServiceEventsReturn ret = new FlowEditServiceEventsReturn();
            using (ThreadEventSink sink = ClientEventsService.GetThreadEventSink())
            {
                SetWrapperStepTarget(userContext, flowSessionId, flowStepId, registrationId);
                ret.Events = sink.GetEvents();
            }
            return ret;
        }
        
        /// <summary>
        /// Creates an image annotation step for an uploaded document dropped on the canvas and
        /// returns the new entity directly, without an event sink.
        /// </summary>
        public NewFlowEntityInfo ImageDropped(AbstractUserContext userContext, string flowSessionId, string imageName, string uploadedDocumentId, int x, int y)
        {
            FlowEditService.flowSessionId = flowSessionId;
            // The upload must exist before its download URL is placed on a new image step.
            if (FileReferenceService.Instance.GetFile(userContext, uploadedDocumentId) == null)
            {
                // An unknown upload throws ArgumentException naming uploadedDocumentId, and no
                // step is created.
                throw new ArgumentException("Uploaded document not found.", "uploadedDocumentId");
            }
            
            ImageAnnotationStep imageStep = new ImageAnnotationStep
            {
                Image = new ImageInfo
                {
                    ImageType = ImageInfoType.Url,
                    ImageUrl = FileReferenceService.Instance.GetDirectDownloadURL(userContext, uploadedDocumentId)
                }
            };
            // When the image size can be read, the drop point is moved up and left by the full
            // width and height, so a drop at (300, 200) for a 100x40 image places the step at
            // (200, 160). When the size cannot be read, the point is kept and a 64x64 box is used.
            Size? imageSize = imageStep.Image.GetImageSize();
            if (imageSize != null)
            {
                x -= imageSize.Value.Width;
                y -= imageSize.Value.Height;
            }

            // The step is added from the prebuilt imageStep, so no step configuration nodes,
            // configuration id or additional info are passed.
            return AddStepInternal(userContext, flowSessionId, null, x, y, imageSize?.Width ?? 64, imageSize?.Height ?? 64, null, imageStep);
        } 
        
        /// <summary>
        /// Marks a validation issue as ignored, then recomputes the flow's issues and sends them to
        /// the session in an Update notification. All of this happens while the sink is open.
        /// </summary>
        public FlowEditServiceEventsReturn IgnoreValidationIssue(AbstractUserContext userContext, string flowSessionId, ValidationIssue issue)
        {
            FlowEditService.flowSessionId = flowSessionId;
            FlowEditServiceEventsReturn ret = new FlowEditServiceEventsReturn();
            using (ThreadEventSink sink = ClientEventsService.GetThreadEventSink())
            {
                Flow flow = GetFlowFromSession(flowSessionId, true);
                // The ignored list is updated before validation is re-run, so the issue list sent
                // in the notification already reflects this change.
                flow.AddIgnoredIssue(issue);
                // The source step raises a "__validation" change so its own validation display
                // refreshes; no step is notified when sourceId does not match a step.
                flow.GetStepById(issue.sourceId)?.OnPropertyChanged("__validation");

                // Validation is recomputed from the flow rather than by adjusting a previous list,
                // and the result passes through ProcessValidationIssues before it is sent.
                var issues = flow.ProcessValidationIssues(flow.GetValidationIssues(true, false));
                var notification = new FlowServiceNotification(flow.Id, FlowServiceNotificationType.Update)
                {
                    ValidationIssues = issues
                };
                ClientEventsService.SendEvent(flowSessionId, notification);

                ret.Events = sink.GetEvents();
            }
            return ret;
        }
        
        public FlowEditServiceEventsReturn UnignoreValidationIssue(AbstractUserContext userContext, string flowSessionId, ValidationIssue issue)
        {
            FlowEditService.flowSessionId = flowSessionId;
            FlowEditServiceEventsReturn ret = new FlowEditServiceEventsReturn();
            using (ThreadEventSink sink = ClientEventsService.GetThreadEventSink())
            {
                Flow flow = GetFlowFromSession(flowSessionId, true);
                // This mirrors IgnoreValidationIssue: the issue is taken off the ignored list
                // first, then the step is notified and the refreshed issue list is sent to the
                // session.
                flow.RemoveIgnoredIssue(issue);
                flow.GetStepById(issue.sourceId)?.OnPropertyChanged("__validation");

                // This is the same recomputation as in IgnoreValidationIssue, so both methods send
                // a complete issue list rather than a single change.
                var issues = flow.ProcessValidationIssues(flow.GetValidationIssues(true, false));
                var notification = new FlowServiceNotification(flow.Id, FlowServiceNotificationType.Update)
                {
                    ValidationIssues = issues
                };
                ClientEventsService.SendEvent(flowSessionId, notification);

                ret.Events = sink.GetEvents();
            }
            return ret;
        }

        /// <summary>
        /// Runs validation over the session's flow through RunFlowValidation(false) and returns
        /// nothing to the caller.
        /// </summary>
        public void RunFlowValidations(AbstractUserContext context, string sessionId)
        {
            var flow = GetFlowFromSession(sessionId, true);
            // The null-conditional call makes this method a no-op when the session has no flow.
            flow?.RunFlowValidation(false);
        }
 
        /// <summary>
        /// Returns every open edit session id for the given flow id, or an empty array when none
        /// match. It reads the shared flows collection without taking a lock.
        /// </summary>
        public static string[] GetEditSessionsForFlow(string flowId)
        {
            List<string> list = new List<string>();
            // Every entry in the static flows dictionary is scanned, so the cost grows with the
            // number of open sessions across all flows.
            foreach (FlowInfo flowInfo in flows.Values)
            {
                // Matching uses exact ordinal string equality. Several sessions may share one flow
                // id, and all of them are returned.
                if (flowInfo.flowId == flowId)
                {
                    list.Add(flowInfo.flowSessionId);
                }
            }

            return list.ToArray();
        }
    }
}
