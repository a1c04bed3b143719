/*
 * Loads rules from a cache, registered loaders or configuration storage, and evaluates each rule
 * as a tree of steps grouped into all-of and any-of groups. The result is a true, false or
 * missing-data path plus an output value. A run goes through RunRuleWithOutcomeAndRuleEvaluation,
 * which fills default inputs and seeds the flow data with constants. It then either hands control
 * to a delegated rule behavior or walks the tree from the root step, runs actions and builds the
 * result. Along the way it emits client events, audit captures and execution statistics. Debugging
 * state lives in thread-static fields that RuleStarted sets and SendRuleCompletedEvent clears, so
 * both must run on the same thread as the steps.
 */
using TorveNor.Data;
using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Profiler;
using TorveNor.Utilities.Profiler.Heartbeat;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Design.Flow.RuleAction;
using TorveNor.Design.Flow.CoreRuleSteps;
using static TorveNor.Design.ConfigurationStorage.DataGraph;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Data.Caching;
using TorveNor.ServiceLayer.Services.Statistics;
using TorveNor.Design.Flow.SystemConstants;
using TorveNor.Design.Flow.Service.Debugging.Events;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ToolboxFilter;
using Newtonsoft.Json;

namespace TorveNor.Design.Flow
{
    public static class RuleEngine
    {
        /// <summary>
        /// Per-thread debug settings, created by RuleStarted when a debugging session is pending
        /// and cleared in SendRuleCompletedEvent. When set, its flags decide which client events
        /// are sent.
        /// </summary>
        [ThreadStatic]
        internal static DebugParameters DebuggingParams;

        /// <summary>
        /// Per-thread cache of flow constants and lookup-list references. AddInitialData builds it
        /// on first use, then reuses it for every later run on the same thread without rebuilding
        /// it.
        /// </summary>
        [ThreadStatic]
        internal static KeyValuePairDataStructure[] toAdd;

        /// <summary>
        /// Per-thread flag for an active debugging session, set by RuleStarted and cleared in
        /// SendRuleCompletedEvent. It is also cleared temporarily during the missing-data rerun.
        /// While true, exceptions are reported and events are also registered with the debug data
        /// storage.
        /// </summary>
        [ThreadStatic]
        internal static bool IsDebugging;

        /// <summary>
        /// When true, group evaluation keeps running the remaining children after the outcome is
        /// decided, marking them as beyond the path so they still report events, instead of
        /// stopping early.
        /// </summary>
        [ThreadStatic]
        internal static bool RunAllPhrases;

        /// <summary>
        /// Null when no debug parameters are set on this thread; RuleStarted compares it with the
        /// pending id so the same session is not opened twice on one thread.
        /// </summary>
        internal static string DebuggingId
        {
            get { return DebuggingParams == null ? null : DebuggingParams.DebuggingId; }
        }

        /// <summary>
        /// Returns the caller's in-progress edit copy when asked and one exists, otherwise a cached
        /// rule, otherwise a rule deserialized from configuration storage under a lock. With
        /// useCached false the cache is neither read nor written, so each call builds a fresh
        /// instance. Throws when the element is missing or not a rule, when deserialization fails,
        /// or when there is no data and returnNewOnEmptyConfiguration is false.
        /// </summary>
        public static Rule LoadRuleByID(string ruleId, bool returnNewOnEmptyConfiguration = false, bool useCached = true, bool returnIamEditing = false)
        {
            if (returnIamEditing)
            {
                // Consulted only when returnIamEditing is true; a null edit copy falls through to
                // the normal load path.
                Rule currentlyEditingRule = BaseEditService<Rule, RuleStep>.GetFlowIAmEditing(ruleId);
                if (currentlyEditingRule != null)
                {
                    return currentlyEditingRule;
                }
            }
            
            // Lock-free fast path; once a rule is cached, calls return here without waiting on the
            // lock.
            Rule rule = useCached ? LocalCaches.RuleCache.Get(ruleId) : null;
            if (rule != null)
            {
                return rule;
            }

            // A single lock is shared by all rule ids, so cache misses for different rules also
            // wait for each other.
            lock (loadLock)
            {
                // second test within the lock to help prevent multiple threads
                // attempting to pull/build this rule at the same time.
                rule = useCached ? LocalCaches.RuleCache.Get(ruleId) : null;
                if (rule != null)
                {
                    return rule;
                }

                // check to make sure that the reference has not been deleted (we test to make sure it is not a deep load)
                ElementRegistration element = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(),
                    ruleId, false);

                // check existence.
                if (element == null || !element.ElementAttribute.Contains(ElementType.Rule))
                {
                    // A missing element and an element not registered as a rule both end here.
                    throw new InvalidOperationException("Rule not found.");
                }

                // try to grab the rule
                if (element.HasConfiguratonData)
                {
                    try
                    {
                        // The data is read without a deep load; a null result is turned into an
                        // exception so the catch below wraps it like any other failure.
                        rule = ObjectGraphSerializer.Deserialize<Rule>(element.GetData(false), ReferenceUpdatePolicy.Inherit);

                        if (rule == null)
                        {
                            throw new LoggedException("Deserialization returned a null object.");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Every failure inside the try, including the null check above, surfaces
                        // as this exception with the cause attached.
                        throw new InvalidOperationException("Could not deserialize rule.", ex);
                    }
                }
                else if (returnNewOnEmptyConfiguration)
                {
                    // there is no configuration information.
                    rule = new Rule();
                }
                else
                {
                    throw new LoggedException("No configuration data for rule");
                }

                // Truth-table status comes from the storage element's attributes, not from the
                // serialized data, and is set before SetupRule so LoadComplete runs with it
                // already known.
                rule.IsTruthTable = element.ElementAttribute.Contains(ElementType.TruthTable);

                if (rule.IsTruthTable)
                {
                    rule.EnsureTruthTableStructure();
                }

                // set up the basic object.
                SetupRule(rule, element);

                // add this to the cache.
                if (useCached)
                {
                    // The rule is put in the cache only after SetupRule has run, so threads
                    // reading the cache outside the lock get a fully set-up instance.
                    LocalCaches.RuleCache.Put(ruleId, rule);
                }
                return rule;
            }
        }

        /// <summary>
        /// Copies identity, dates, enabled state, folder and validity flags from the storage
        /// element onto the rule, then calls LoadComplete last so it runs after every field is set.
        /// </summary>
        internal static void SetupRule(Rule rule, ElementRegistration element)
        {
            // copy over element values
            rule.Name = element.Name;
            rule.InvalidWhenLoaded = element.ElementAttribute.Contains(ElementType.IsInvalid);
            rule.Id = element.ComponentRegistrationId;
            rule.beginDate = element.beginDate;
            rule.endDate = element.endDate;
            rule.disabled = !element.Enabled;
            rule.FolderId = element.EntityFolderID;

            //checks rule property for proper setting that was saved by DB
            if (!element.AllowRESTAPICalls)
            {
                // REST integration is forced off when the element disallows API calls; otherwise
                // the deserialized setting is kept.
                rule.IntegrationType = IntegrationType.None;
            }

            // Keeps a reference to the element the rule was built from.
            rule.Source = element;
            rule.HasBreakingIssues = element.ElementAttribute.Contains(ElementType.HasBreakingIssues);

            rule.LoadComplete();
        }

        /// <summary>
        /// Does nothing without a tracking id. The anchor value is evaluated against the current
        /// flow data before the send check, so that evaluation happens even when the event is not
        /// sent.
        /// </summary>
        internal static void SendRuleStepExecutingEvent(string ruleId, string ruleTrackingId, RuleStep step, FlowStateData data)
        {
            if (string.IsNullOrEmpty(ruleTrackingId))
            {
                return;
            }

            var stepId = step.Id;
            var stepName = step.Name;
            string dataDescription = string.Empty;
            if (step.AnchorData != null)
            {
                var anchorValue = step.GetAnchorValue(data);
                dataDescription = BuildDataDescription(step.AnchorDataText, anchorValue);
            }

            var evt = new RuleStepExecutingEvent(ruleId, ruleTrackingId, stepId, stepName, dataDescription);

            var debuggingParams = RuleEngine.DebuggingParams;
            // && binds tighter than ||. The event goes out when debugging with no parameters, or
            // when parameters exist and opt in to this event type. Once parameters exist,
            // IsDebugging alone no longer decides.
            if (debuggingParams == null && IsDebugging || debuggingParams != null && debuggingParams.SendRuleStepExecutingEvent)
            {
                ClientEventsService.SendEvent(ruleTrackingId, evt);
            }
        }

        /// <summary>
        /// Produces an HTML fragment for the debugger: a bold variable heading, then a dump of the
        /// value, with line breaks turned into &lt;br /&gt; tags. A null name or value gives the
        /// no-data text instead.
        /// </summary>
        private static string BuildDataDescription(string anchorName, object anchorValue)
        {
            string result;
            if (anchorName == null || anchorValue == null)
            {
                result = "-- No Data --";
            }
            else
            {
                var descriptionBuilder = new System.Text.StringBuilder();
                descriptionBuilder.AppendLine();
                descriptionBuilder.AppendFormat("<b>Variable: {0}</b>", anchorName);
                descriptionBuilder.AppendLine();

                try
                {
                    try
                    {
                        if (anchorValue is Array)
                        {
                            // Byte arrays show only their length, e.g. byte[1024], instead of a
                            // dump of each byte.
                            if (anchorValue is byte[] anchorBytes)
                            {
                                descriptionBuilder.AppendLine($"byte[{anchorBytes.Length}]");
                            }
                            else if (((Array)anchorValue).Length > 0)
                            {
                                descriptionBuilder.AppendLine("--- List ----");

                                var list = anchorValue as Array;
                                // Arrays up to 55 items are shown whole; longer ones show the
                                // first 50 and a count of the rest. For example, 56 items show 50
                                // followed by "+ 6 more", while 55 items show all 55.
                                int numToShow = list.Length > 55 ? 50 : list.Length;
                                for (int i = 0; i < numToShow; i++)
                                {
                                    // Each element is dumped with depth 10 into a writer wrapping
                                    // the same builder, so the output lands directly in the
                                    // description.
                                    Utilities.Data.ObjectDumper.Write(list.GetValue(i), 10, new System.IO.StringWriter(descriptionBuilder));
                                }

                                if (list.Length > numToShow)
                                {
                                    descriptionBuilder.AppendLine("  + " + (list.Length - numToShow) + " more");
                                }

                                descriptionBuilder.AppendLine("---  List ----");
                            } else
                            {
                                descriptionBuilder.AppendLine("---  Empty List ----");
                            }
                        }
                        else
                        {
                            ObjectDumper.Write(anchorValue, 10, new System.IO.StringWriter(descriptionBuilder));
                        }
                    }
                    catch(Exception)
                    {
                        // A failure while dumping does not stop the event; the description just
                        // says the value could not be read.
                        descriptionBuilder.AppendLine("Could not get value.");
                    }
                }
                catch
                {
                    descriptionBuilder.AppendLine("   Data does not support being converted to string and cannot be shown.");
                }

                // Environment.NewLine is replaced, so every line break written by AppendLine
                // becomes an HTML break.
                result = descriptionBuilder.ToString()
                                           .Replace(Environment.NewLine, "<br />");
            }

            return result;
        }

        /// <summary>
        /// Label used in executed events. Action steps show their name with an action prefix; other
        /// steps join the anchor, verb and value texts with spaces.
        /// </summary>
        private static string GetRuleStepName(RuleStep step)
        {
            string result = string.Empty;

            if (step.WrappedStep is RuleActionStep)
            {
                result = "action: " + step.Name;
            }
            else
            {
                result = step.GetAnchorDisplayValue() + " " + step.GetVerbInfo() + " " + step.GetValueInfo();
            }

            return result;
        }

        /// <summary>
        /// Skipped without a tracking id. Besides the client event, while debugging with a
        /// registered tracking id, the event and a snapshot of the flow data are stored with the
        /// top-level debug session. beyondThePath and rowId go into the evaluation record.
        /// </summary>
        public static void SendRuleStepExecutedEvent(string ruleId, string ruleTrackingId, RuleStep step, FlowStateData data, bool result, bool beyondThePath, string rowId = null, DataPair[] stepInputValues = null)
        {
            if (string.IsNullOrEmpty(ruleTrackingId))
            {
                return;
            }

            var stepId = step.Id;
            var stepName = GetRuleStepName(step);
            var resultEnum = result ? RuleExecutionResult.True : RuleExecutionResult.False;
            var evaluation = RuleStepEvaluation.Create(step, data, resultEnum, beyondThePath, rowId, stepInputValues);

            var evt = new RuleStepExecutedEvent(ruleId, ruleTrackingId, stepId, stepName, resultEnum, evaluation);

            var debuggingParams = RuleEngine.DebuggingParams;
            if (debuggingParams == null && IsDebugging || debuggingParams != null && debuggingParams.SendRuleStepExecutedEvent)
            {
                ClientEventsService.SendEvent(ruleTrackingId, evt);
            }


            if (IsDebugging)
            {
                string topDebuggingId;
                // IsTrackingIdRegistered also yields the id of the top-level debug session this
                // tracking id belongs to.
                if(DebugDataStorage.IsTrackingIdRegistered(ruleTrackingId, out topDebuggingId))
                {
                    //not 100% happy with this. It's for legacy with heirarchical debug. Should be a better way to do this.
                    DebugDataStorage.RegisterLegacyEvent(topDebuggingId, evt, data.ToDataPairArray());
                }

            }
        }

        /// <summary>
        /// Rule-level exception, sent to the client under the same gating as other events. While
        /// debugging, it is also stored with the top-level session, without flow data.
        /// </summary>
        internal static void SendRuleExceptionEvent(string ruleId, string ruleTrackingId, Exception ex)
        {
            if (string.IsNullOrEmpty(ruleTrackingId))
            {
                return;
            }

            var evt = new RuleExceptionEvent(ruleId, ruleTrackingId, ex);
            var debuggingParams = RuleEngine.DebuggingParams;
            if (debuggingParams == null && IsDebugging || debuggingParams != null && debuggingParams.SendRuleExceptionEvent)
            {
                ClientEventsService.SendEvent(ruleTrackingId, evt);
            }

            if (IsDebugging)
            {
                string topDebuggingId;
                if (DebugDataStorage.IsTrackingIdRegistered(ruleTrackingId, out topDebuggingId))
                {
                    //not 100% happy with this. It's for legacy with heirarchical debug. Should be a better way to do this.
                    DebugDataStorage.RegisterLegacyEvent(topDebuggingId, evt);
                }
            }
        }

        /// <summary>
        /// Step-level counterpart, gated by the SendRuleExceptionEvent flag of the debug
        /// parameters, so one switch controls both exception kinds.
        /// </summary>
        internal static void SendRuleStepExceptionEvent(string ruleId, string ruleTrackingId, string ruleStepId, Exception ex)
        {
            if (string.IsNullOrEmpty(ruleTrackingId))
            {
                return;
            }

            var evt = new RuleStepExceptionEvent(ruleId, ruleTrackingId, ruleStepId, ex);
            var debuggingParams = RuleEngine.DebuggingParams;
            if (debuggingParams == null && IsDebugging || debuggingParams != null && debuggingParams.SendRuleExceptionEvent)
            {
                ClientEventsService.SendEvent(ruleTrackingId, evt);
            }


            if (IsDebugging)
            {
                string topDebuggingId;
                if (DebugDataStorage.IsTrackingIdRegistered(ruleTrackingId, out topDebuggingId))
                {
                    //not 100% happy with this. It's for legacy with heirarchical debug. Should be a better way to do this.
                    DebugDataStorage.RegisterLegacyEvent(topDebuggingId, evt);
                }
            }
        }

        /// <summary>
        /// Sends the completion event with start and end times and registers it with the debug
        /// session. It then ends this thread's debugging and, when the rule captures statistics,
        /// writes one execution record. An empty tracking id returns before any of this, including
        /// the reset; RunRuleWithOutcomeAndRuleEvaluation always passes a non-empty one.
        /// </summary>
        private static void SendRuleCompletedEvent(string ruleId, Rule rule, DataPair[] inputData, DateTime startTime, DateTime endTime, string ruleTrackingId, string lastRuleStepId, RuleOutputPath outputPath, object value)
        {
            if (string.IsNullOrEmpty(ruleTrackingId))
            {
                return;
            }

            var evt = new RuleExecutionCompletedEvent(ruleId, ruleTrackingId, lastRuleStepId, outputPath, value);
            evt.EventTime = startTime;
            evt.EndEventTime = endTime;
            var debuggingParams = RuleEngine.DebuggingParams;
            if (debuggingParams == null && IsDebugging || debuggingParams != null && debuggingParams.SendRuleCompletedEvent)
            {
                ClientEventsService.SendEvent(ruleTrackingId, evt);
            }

            //not 100% happy with this. It's for legacy with heirarchical debug. Should be a better way to do this.
            string topDebuggingId;
            if (IsDebugging && DebugDataStorage.IsTrackingIdRegistered(ruleTrackingId, out topDebuggingId))
            {
                DebugDataStorage.RegisterLegacyEvent(topDebuggingId, evt);
            }

            // the rule was done setting up the debugging
            IsDebugging = false;
            DebuggingParams = null;

            // Logging
            if (rule.CaptureStatistics)
            {
                ExecutionStatistics statistic = new ExecutionStatistics();
                statistic.ReferenceId = rule.Id;
                statistic.ReferenceName = rule.Name;
                statistic.ReferenceType = ExecutionStatisticType.Flow;
                statistic.Category = rule.CategoryName;
                statistic.SubCategory = rule.SubCategoryName;
                // The outcome name is the output value's text, or the path name such as False or
                // MissingData when there is no value.
                statistic.OutcomeName = value == null ? outputPath.ToString() : value.ToString();
                statistic.ExecutionDateTime = endTime;
                // Elapsed milliseconds truncated to int, e.g. 1.5 seconds gives 1500.
                statistic.ExecutionTime = (int) endTime.Subtract(startTime).TotalMilliseconds;
                statistic.ExecutedByUser = UserContextHolder.GetRootUserContext().GetCurrentUserString();
                // Parameters 1 to 5 come from the data override step's input mappings, evaluated
                // against the raw input data without the Flow Data constants. Each stays unset
                // when no mapping has that exact name, and becomes null when the value is not a
                // string.
                RuleStep overrideStep = rule.GetDataOverrideStep();
                FlowStateData flowStateData = new FlowStateData(inputData);

                if(overrideStep.InputMapping.FirstOrDefault(im => im.InputDataName == "Parameter 1") != null)
                {
                    statistic.Parameter1 = overrideStep.InputMapping.FirstOrDefault(im => im.InputDataName == "Parameter 1")
                        .GetInputValue(overrideStep.WrappedStep as IDataConsumer, flowStateData, 
                            new QuameVex(typeof(string)), false, "Parameter 1") as string;
                }
                if(overrideStep.InputMapping.FirstOrDefault(im => im.InputDataName == "Parameter 2") != null)
                {
                    statistic.Parameter2 = overrideStep.InputMapping.FirstOrDefault(im => im.InputDataName == "Parameter 2")
                        .GetInputValue(overrideStep.WrappedStep as IDataConsumer, flowStateData,
                            new QuameVex(typeof(string)), false, "Parameter 2") as string;
                }
                if(overrideStep.InputMapping.FirstOrDefault(im => im.InputDataName == "Parameter 3") != null)
                {
                    statistic.Parameter3 = overrideStep.InputMapping.FirstOrDefault(im => im.InputDataName == "Parameter 3")
                        .GetInputValue(overrideStep.WrappedStep as IDataConsumer, flowStateData,
                            new QuameVex(typeof(string)), false, "Parameter 3") as string;
                }
                if(overrideStep.InputMapping.FirstOrDefault(im => im.InputDataName == "Parameter 4") != null)
                {
                    statistic.Parameter4 = overrideStep.InputMapping.FirstOrDefault(im => im.InputDataName == "Parameter 4")
                        .GetInputValue(overrideStep.WrappedStep as IDataConsumer, flowStateData,
                            new QuameVex(typeof(string)), false, "Parameter 4") as string;
                }
                if(overrideStep.InputMapping.FirstOrDefault(im => im.InputDataName == "Parameter 5") != null)
                {
                    statistic.Parameter5 = overrideStep.InputMapping.FirstOrDefault(im => im.InputDataName == "Parameter 5")
                        .GetInputValue(overrideStep.WrappedStep as IDataConsumer, flowStateData,
                            new QuameVex(typeof(string)), false, "Parameter 5") as string;
                }
                // Handed to the ORM's batching insert with a five-second span rather than written
                // inline.
                orm.AutoBatchInsert(statistic, TimeSpan.FromSeconds(5));
            }
        }

        /// <summary>
        /// Builds the "Flow Data" constants from the root user context's account: email address,
        /// account id and home folder id.
        /// </summary>
        internal static RuleConstantData GetRuleConstantData()
        {
            return new RuleConstantData( UserContextHolder.GetRootUserContext().GetAccount().EmailAddress
                                        , UserContextHolder.GetRootUserContext().GetAccount().AccountID
                                        , UserContextHolder.GetRootUserContext().GetAccount().HomeFolderID );
        }

        /// <summary>
        /// Flow data as a rule would start with, minus the inputs: the Flow Data constants plus the
        /// flow constants and lookup lists.
        /// </summary>
        public static FlowStateData GetStaticData()
        {
            FlowStateData result = new FlowStateData()
                                   {
                                       { "Flow Data", GetRuleConstantData() }
                                   };
            AddInitialData( result );
            return result;
        }

        /// <summary>
        /// Records run statistics. When a debugging session is pending and differs from the one
        /// active on this thread, it opens a child debug record for this rule and makes it the
        /// thread's active session. Returns the tracking id to use: the given one, or a new GUID
        /// when a session is opened and none was given.
        /// </summary>
        public static string RuleStarted(Rule rule, string ruleTrackingId = null)
        {
            if (ClientStatisticsSettings.Instance.RuleRunSummary)
            {
                RecordStatThreadJob.RuleRunSummary++;
            }

            if (ClientStatisticsSettings.Instance.RuleRun)
            {
                // Queued rather than written immediately; email, session and user id fall back to
                // null when there is no root user context.
                ClientStatisticService.QueueClientStats(UserContextHolder.GetRootUserContext(), new ClientStatistic
                {
                    ActionName = "Run Rule",
                    DateTime = DateUtilities.Now(),
                    ApplicationName = rule.Name,
                    EmailAddress = UserContextHolder.GetRootUserContext() == null ? null : UserContextHolder.GetRootUserContext().GetAccount().EmailAddress,
                    SessionId = UserContextHolder.GetRootUserContext()?.SessionId,
                    UserId = UserContextHolder.GetRootUserContext()?.GetAccount()?.AccountID,
                    SectionName = rule.Name
                });
            }

            //check if rule notated as ready for debugging.
            var debuggingId = DebugDataStorage.PeekDebuggingId();
            if (!String.IsNullOrWhiteSpace(debuggingId) && debuggingId != RuleEngine.DebuggingId)
            {
                var newTrackingId = string.IsNullOrWhiteSpace(ruleTrackingId)
                    ? System.Guid.NewGuid().ToString() : ruleTrackingId;
                
                try{
                    RuleEngine.IsDebugging = true;

                    RuleEngine.DebuggingParams = new DebugParameters()
                    {
                        TopTrackingId = newTrackingId,                
                        DebuggingId = DebugDataStorage.CreateChild(debuggingId, new DebugDataInfo()
                        {
                            EntityId = rule.Id,
                            EntityType = DebugDataRootType.Rule,
                            TrackingId = newTrackingId
                        }, false, null, true),                                
                    };
                }
                catch (Exception ex)
                {
                    // If the debug record cannot be created, debugging is switched off for this
                    // thread, but the new tracking id is still returned.
                    log.Warn(ex, "Couldn't create debug parameters for rule.");

                    RuleEngine.IsDebugging = false;
                    RuleEngine.DebuggingParams = null;
                }
                ruleTrackingId = newTrackingId;
            }

            return ruleTrackingId;
        }

        /// <summary>
        /// Adds the cached constants and lookup-list references to the data. On the first call on a
        /// thread it builds the cache and calls itself once, and that second call takes the cached
        /// branch. While debugging, it also stores the resulting data as the input values of the
        /// rule's debug record.
        /// </summary>
        public static void AddInitialData(FlowStateData data, string ruleTrackingId = null)
        {
            if (toAdd != null)
            {
                data.AddValues(toAdd, false);

                // Runs only when a tracking id is given, so calls from GetStaticData and from
                // default-input evaluation leave the debug data alone.
                if (!string.IsNullOrWhiteSpace(ruleTrackingId) && IsDebugging)
                {
                    string topDebuggingId;
                    if(DebugDataStorage.IsTrackingIdRegistered(ruleTrackingId, out topDebuggingId))
                    {
                        var rdd = DebugDataStorage.Retrieve(topDebuggingId) as RuleDebugData;
                        if(rdd != null)
                        {
                            rdd.InputValues = data.ToDataPairArray();
                        }                        		                        
                    }
                }

                return;
            }

            List<KeyValuePairDataStructure> constants = new List<KeyValuePairDataStructure>();
            // Each flow constant and lookup list is added as a reference object keyed by its name,
            // the first tuple item.
            foreach(var constantSet in FlowConstant.GetConstantsObject(false))
            {
                constants.Add(new KeyValuePairDataStructure(constantSet.Item1, new FlowConstantDataReference(constantSet.Item1, constantSet.Item2)));
            }
            foreach (var constantSet in LookupListFlowBehavior.GetConstantsObjects())
            {
                constants.Add(new KeyValuePairDataStructure(constantSet.Item1, new LookupListDataReference(constantSet.Item1, constantSet.Item2)));
            }
            toAdd = constants.ToArray();

            AddInitialData(data, ruleTrackingId);
        }

        public static object RunRule(string ruleId)
        {
            return RunRule(ruleId, null, null);
        }

        public static object RunRule(string ruleId, DataPair[] inputData)
        {
            return RunRule(ruleId, inputData, null);
        }

        public static object RunRule(string ruleId, string ruleTrackingId)
        {
            return RunRule(ruleId, null, ruleTrackingId);
        }
        
        /// <summary>
        /// Rejects inputs that DataUtilities reports as duplicates, listing them in the message.
        /// The overload taking a Rule does not make this check.
        /// </summary>
        public static object RunRule(string ruleId, DataPair[] inputData, string ruleTrackingId)
        {
            var dupes = DataUtilities.GetDuplicateValues(inputData);
            if(dupes.Length > 0)
            {
                throw new BusinessRuleException("Duplicate values in rule execution: " + string.Join(", ", dupes));
            }

            // With two arguments this binds to the internal overload, so registered loaders are
            // tried before the cache and configuration storage.
            Rule rule = LoadRuleByID(ruleId, false);
            return RunRule(rule, inputData, ruleTrackingId);
        }

        public static object RunRule(Rule rule, DataPair[] inputData, string ruleTrackingId)
        {
            // Discards the path and end step and keeps only the built output value.
            return RunRuleWithOutcomeAndRuleEvaluation(rule, inputData, ruleTrackingId).OutputData;
        }

        

        /// <summary>
        /// Shared by all threads and all rule ids; serializes cache misses in LoadRuleByID.
        /// </summary>
        private static object loadLock = new object();

        /// <summary>
        /// Used here only to queue execution statistics.
        /// </summary>
        private static DynamicORM orm = new DynamicORM();

        internal static Log log = new Log("Rule Engine");

        /// <summary>
        /// Validates the rule, fills default inputs, then evaluates it. Any exception is reported
        /// to the debugger when debugging, then rethrown unchanged.
        /// </summary>
        public static RuleEngineOutput RunRuleWithOutcomeAndRuleEvaluation(Rule rule, DataPair[] inputData,
            string ruleTrackingId = null)
        {
            try
            {
                log.Info("[Starting Rule] " + rule.Name);
                ValidateBeforeRun(rule);

                // Remembered so that a unit-test session started during this run is ended
                // afterwards, while one already running before is left alone.
                bool partOfUnitTest = FlowEngine.IsUnitTesting();

                if (string.IsNullOrWhiteSpace(ruleTrackingId))
                {
                    ruleTrackingId = Guid.NewGuid().ToString();
                }

                // add an inputdata for the overall rule inputs.
                if (!rule.InputData.IsEmpty())
                {
                    // Default handling needs a non-null array to search and extend.
                    if (inputData == null)
                    {
                        inputData = new DataPair[0];
                    }
                    
                    // Scratch data for evaluating default mappings. It holds the supplied inputs
                    // plus constants and is separate from the start data built later.
                    FlowStateData data = new FlowStateData(inputData)
                    {
                        { "Flow Data", GetRuleConstantData() }
                    };
                    AddInitialData(data);

                    foreach (var inputDesc in rule.InputData)
                    {
                        DataPair override_ = inputData.FirstOrDefault(f => f.Name == inputDesc.Name);

                        // A declared input that is absent or has a null value takes the default
                        // from the data override step's mapping. For example, a declared Region
                        // missing from the call gets a new pair appended. A passed Region with a
                        // null value has its OutputValue overwritten in the same pair object,
                        // which the caller's array also holds.
                        if (override_?.OutputValue == null)
                        {
                            // need to get the default value.
                            var im = rule.GetDataOverrideStep().InputMapping.FirstOrDefault(mapping => mapping.InputDataName == inputDesc.Name);

                            if (im != null)
                            {
                                var value = im.GetInputValue(rule.GetDataOverrideStep().WrappedStep as IDataConsumer,
                                    data, new QuameVex(typeof(string)), false, inputDesc.Name);

                                if (override_ == null)
                                {
                                    override_ = new DataPair(inputDesc.Name, value);
                                    // Concat builds a new array, so the caller's array does not
                                    // gain the appended pair.
                                    inputData = inputData.Concat(new[] {override_}).ToArray();
                                }
                                else
                                {
                                    override_.OutputValue = value;
                                }
                            }
                        }
                    }
                }

                DateTime startTime = DateTime.UtcNow;

                using (ProfilerService.StartProfile(ProfilerType.Rule, rule.Name))
                {
                    HeartbeatData hbData = CaptureHeartbeat.CurrentCaptureData;
                    // Counts every run in the current heartbeat data, delegated or not.
                    hbData.NumberOfRuleExecutions = hbData.NumberOfRuleExecutions + 1;

                    // May switch on debugging and replace the tracking id, so it must run before
                    // the start data is built with that id.
                    ruleTrackingId = RuleStarted(rule, ruleTrackingId);

                    FlowStateData startData = new FlowStateData(inputData ?? new DataPair[0]);
                    startData.Add("Flow Data", GetRuleConstantData());
                    // Passing the tracking id lets an active debug session record these inputs.
                    AddInitialData(startData, ruleTrackingId);

                    IRuleBehavior irb = rule.GetRuleBehavior();
                    // The behavior may adjust the start data before any step runs.
                    irb?.ProcessInputValues(rule, startData);

                    // Delegated behaviors replace the whole step evaluation, so audit capture and
                    // the unit-test cleanup below are skipped. The completion event is still sent,
                    // which also ends debugging and writes statistics.
                    if (irb is IDelegatedExecutionRuleBehavior)
                    {
                        IDelegatedExecutionRuleBehavior debr = (IDelegatedExecutionRuleBehavior) irb;
                        RuleEngineOutput res = debr.Execute(rule, ruleTrackingId, startData);
                        SendRuleCompletedEvent(rule.Id, rule, inputData, startTime, DateTime.UtcNow, ruleTrackingId, string.Empty,
                            res.OutputPath, res.OutputData);
                        return res;
                    }

                    // begin rule auditing
                    StartRuleCapture(rule, startData);

                    // The root is the first non-null step with no parent group; a rule with no
                    // steps, or only child steps, fails here.
                    RuleStep root = ((rule.Steps ?? new RuleStep[0]).FirstOrDefault(step => step != null && string.IsNullOrEmpty(step.ParentGroupId)));
                    if (root == null)
                    {
                        throw new InvalidOperationException("No root step found.");
                    }

                    RuleStep lastStep = null;
                    RuleOutputPath path;

                    // do we have a missing flag? if not, then just directly run
                    if (rule.HasMissingOutput &&
                        (rule.GetRuleBehavior() != null &&
                         rule.GetRuleBehavior().EvaluteMissingPolicy != EvaluateMissing.ChangesRuleOutcome))
                    {
                        // When the behavior's policy is anything but ChangesRuleOutcome, any null
                        // anchor value ends the run as MissingData without evaluating the tree, so
                        // lastStep stays null.
                        var out_ = GetMissingDataRuleIds(rule, startData);

                        if (out_ != null)
                        {
                            // the policy disallows rule evaluation
                            path = RuleOutputPath.MissingData;
                        }
                        else
                        {
                            lastStep = RunRuleStepInternal(rule, ruleTrackingId, root, startData, out path);
                        }
                    }
                    else
                    {
                        // Here the rule has no behavior or its policy is ChangesRuleOutcome. It is
                        // evaluated normally, and only a False outcome is re-checked for missing
                        // data.
                        if (rule.HasMissingOutput)
                        {
                            lastStep = RunRuleStepInternal(rule, ruleTrackingId, root, startData, out path);

                            // if the false path has missing data, check to see if it evaluates to true
                            //   when all of the || statements are forced to false. If true, then we have missing data
                            var d = IsDebugging;
                            // The rerun is kept out of debug reporting; the finally block restores
                            // the flag even if the rerun throws.
                            IsDebugging = false;
                            try
                            {
                                if (path == RuleOutputPath.False)
                                {
                                    var missingDataRuleIds = GetMissingDataRuleIds(rule, startData);
                                    if (missingDataRuleIds != null)
                                    {
                                        // A copy of the start data carries the ids of
                                        // null-anchored steps under a reserved key. If the rerun
                                        // gives a different path, the false result is reported as
                                        // MissingData. lastStep keeps the first run's step.
                                        var newStartData = new FlowStateData(startData);
                                        newStartData["__EVALUATE_TRUE_LIST__"] = missingDataRuleIds;
                                        RunRuleStepInternal(rule, ruleTrackingId, root, newStartData, out var newPath);

                                        if (path != newPath)
                                        {
                                            path = RuleOutputPath.MissingData;
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                IsDebugging = d;
                            }
                        }
                        else
                        {
                            lastStep = RunRuleStepInternal(rule, ruleTrackingId, root, startData, out path);
                        }
                    }

                    // Runs actions and builds the output; this happens for every path, including
                    // MissingData.
                    object outputValue = GetDataResultForPath(rule, path, startData, ruleTrackingId, lastStep);

                    // Only a run that was not already inside a unit test may end one.
                    if (!partOfUnitTest)
                    {
                        if (FlowEngine.IsUnitTesting())
                        {
                            // we must have just started this unit test.. since it was not part of a unit test before
                            FlowEngine.EndUnitTesting();
                        }
                    }

                    DateTime endTime = DateTime.UtcNow;
                    // Clears this thread's debugging state and writes statistics, so anything that
                    // still needs debugging must happen before this call.
                    SendRuleCompletedEvent(rule.Id, rule, inputData, startTime, endTime, ruleTrackingId, lastStep == null ? string.Empty : lastStep.Id, path, outputValue);

                    // The audit is tied to the group containing the last step, or to the root when
                    // no step ended the path.
                    EndRuleCapture(rule, lastStep?.ParentGroupId ?? root.Id, startData, outputValue, endTime.Subtract(startTime));

                    return new RuleEngineOutput
                    {
                        OutputPath = path, 
                        OutputData = outputValue, 
                        EndStep = lastStep
                    };
                }
            }
            catch (Exception ex)
            {
                // Only rule-level reporting happens here; the bare throw keeps the original stack
                // trace.
                if (IsDebugging)
                {
                    SendRuleExceptionEvent(rule.Id, ruleTrackingId, ex);
                }
                throw;
            }
        }

        /// <summary>
        /// Result of one run: the path taken, the built output value and the step recorded as the
        /// end of evaluation. For a group root the end step is null whenever the outcome is not
        /// True.
        /// </summary>
        public class RuleEngineOutput
        {
            public RuleOutputPath OutputPath { get; set; }
            public object OutputData { get; set; }
            public RuleStep EndStep { get; set; }
        }

        /// <summary>
        /// Makes sure that the rule is valid, can run, and passes all constraints. If any of these fail,
        /// then this method will throw an Exception.
        /// </summary>
        /// <param name="rule">The specified rule.</param>
        internal static void ValidateBeforeRun(Rule rule)
        {
            // ensure this is allowed to run.
            if (rule.HasBreakingIssues)
            {
                // Only issues flagged as breaking count, so a rule marked as broken with none
                // found still runs. One issue gives a singular message; several are joined one per
                // line.
                var issues = rule.GetValidationIssues().Where(issue => issue?.IsBreakingIssue ?? false).ToArray();
                if (issues.Length == 1)
                {
                    throw new BusinessRuleException("Rule can not be executed due to the breaking issue:" + Environment.NewLine + issues[0].Reason);
                }
                if (issues.Length > 1)
                {
                    throw new BusinessRuleException(
                        $"Rule can not be executed due to {issues.Count()} breaking issues:{Environment.NewLine}" +
                        string.Join(Environment.NewLine, issues.Select(i => i.Reason).ToArray()));
                }
            }

            // Invalid, disabled and out-of-date-range rules only log warnings, filtered for
            // duplicates, and still execute.
            if (rule.InvalidWhenLoaded)
            {
                log.WarnFilteredForDuplicates($"Rule: {rule.Name} is invalid when being executed");
            }

            if (rule.disabled)
            {
                log.WarnFilteredForDuplicates("Rule {0} is disabled but is still being called", rule.Name);
            }

            // ensure it is active.
            if (!rule.IsValidPerDates(DateUtilities.FastNow()))
            {
                log.WarnFilteredForDuplicates("Rule {0} is not valid because it is out of date range", rule.Name);
            }
        }

        /// <summary>
        /// Returns a list of the leftmost child rule steps that have null value.
        /// </summary>
        /// <param name="rule">The rule.</param>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        private static string[] GetMissingDataRuleIds(Rule rule, FlowStateData data)
        {
            // Stays null, rather than becoming an empty array, when nothing is missing; callers
            // test for null.
            List<string> ruleIds = null;
            
            foreach (RuleStep ruleStep in rule.Steps)
            {
                // Every step in the rule's array is checked in order. Only plain steps outside
                // enumerators that have a wrapped step, an anchor mapping and anchor data qualify.
                if (ruleStep.StepType == RuleStepType.Step &&
                    !ruleStep.IsEnumeratorChild &&
                    ruleStep.WrappedStep != null &&
                    ruleStep.AnchorDataMapping != null &&
                    ruleStep.AnchorData != null)
                {
                    object ov = ruleStep.AnchorDataMapping.GetInputValue(ruleStep.WrappedStep as IDataConsumer, data,
                        ruleStep.AnchorData.Type, ruleStep.AnchorData.IsList, ruleStep.AnchorData.Name);

                    // Data references are resolved, so a reference to a null value also counts as
                    // missing.
                    if (ov is AbstractDataReference)
                    {
                        ov = ((AbstractDataReference) ov).GetValue();
                    }

                    if (ov == null)
                    {
                        if (ruleIds == null)
                        {
                            ruleIds = new List<string>();
                        }

                        ruleIds.Add(ruleStep.Id);
                    }
                }
            }
            
            return ruleIds?.ToArray();
        }

        /// <summary>
        /// Dispatches on the root type and maps the boolean to True or False; it never produces
        /// MissingData itself. For a plain step root, lastStep is the root whatever the result; for
        /// group roots it is null when the result is false.
        /// </summary>
        private static RuleStep RunRuleStepInternal(Rule rule, string ruleTrackingId, RuleStep root, FlowStateData startData, out RuleOutputPath outputPath)
        {
            bool partialEvaluation;
            RuleStep lastStep;

            if (root.StepType == RuleStepType.Step)
            {
                partialEvaluation = RunStep(rule, root, rule.Id, ruleTrackingId, startData);
                lastStep = root;
            }
            else if (root.StepType == RuleStepType.AllGroup)
            {
                partialEvaluation = RunAllStep(rule, root, rule.Id, ruleTrackingId, startData, out lastStep);
            }
            else if (root.StepType == RuleStepType.AnyGroup)
            {
                partialEvaluation = RunAnyStep(rule, root, rule.Id, ruleTrackingId, startData, out lastStep);
            }
            else
            {
                throw new InvalidOperationException("Unknown root step type.");
            }

            outputPath = partialEvaluation ? RuleOutputPath.True : RuleOutputPath.False;
            return lastStep;
        }
        
        /// <summary>
        /// Runs only when a capture is active, labelling the rule as Truth Table or Statement Rule.
        /// </summary>
        private static void StartRuleCapture(Rule rule, FlowStateData startData)
        {
            if (RuleAuditCapture.CurrentCapture != null)
            {
                RuleAuditCapture.StartRuleCapture(rule.Id
                                                  , rule.Name
                                                  , rule.IsTruthTable ? "Truth Table" : "Statement Rule"
                                                  , startData.ToDataPairs());
            }
        }

        /// <summary>
        /// Truth tables write their own audit and return. Otherwise the recorded phrases are keyed
        /// by step id, a later phrase replacing an earlier one for the same step, and used to
        /// render the rule text in HTML and plain forms.
        /// </summary>
        private static void EndRuleCapture(Rule rule, string parentGroupId, FlowStateData startData, object outputData, TimeSpan timeTaken)
        {
            if (rule.IsTruthTable && RuleAuditCapture.CurrentCapture != null)
            {
                rule.CaptureTruthTableRuleAudit(parentGroupId, startData, outputData);
                return;
            }

            var captureDetails = RuleAuditCapture.CurrentCaptureDetails;
            if (captureDetails != null)
            {
                var ruleStepPhraseHtmlDict = new Dictionary<string, string>();
                var ruleStepPhraseTextDict = new Dictionary<string, string>();

                foreach (var d in captureDetails.Phrases)
                {
                    ruleStepPhraseHtmlDict[d.RuleStepId] = d.PhraseRuleValueTextHtml;
                    ruleStepPhraseTextDict[d.RuleStepId] = d.PhraseRuleValueText;
                }

                string textForHtml = rule.GetRuleText(string.Empty, true, ruleStepPhraseHtmlDict);
                string textOnly = rule.GetRuleText(string.Empty, false, ruleStepPhraseTextDict);

                RuleAuditCapture.EndRuleCapture(rule.Id, textForHtml, textOnly, outputData, timeTaken);
            }
        }

        /// <summary>
        /// Runs the rule-level actions for the path first, then picks the result pairs. True uses
        /// the end step's mapped outputs; False and MissingData use the rule's outcome-path
        /// results. BuildResultOutputData then merges these with the action outputs.
        /// </summary>
        private static object GetDataResultForPath(Rule rule, RuleOutputPath outputPath, FlowStateData startData, string ruleTrackingId, RuleStep endStep)
        {
            DataPair[] actionValues = null;
            if (rule.CanRunActions())
            {
                actionValues = RunRuleActionsForRule(rule, ruleTrackingId, startData, outputPath);
            }

            DataPair[] actualResults = null;
            
            if (outputPath == RuleOutputPath.True)
            {
                // if the rule does not have a step, then we know this as TRUE, return true
                if (endStep == null && (rule.Steps == null || rule.Steps.Length <= 1))
                {
                    // this handles the situation where a rule has no steps (i.e. its newly created). In this case we want to
                    // just return TRUE.
                    if (rule.SetOutputValueForEndSteps)
                    {
                        actualResults = rule.GetResultsForOutcomePath(startData, RuleOutputPath.True);
                    }
                    else
                    {
                        actualResults = new DataPair[] {new DataPair("RuleResult", true)};
                    }
                }
                // throw error if past this point there is no end step.
                else if (endStep == null)
                {
                    throw new InvalidOperationException("TRUE result obtained without any end step.");
                }
                else
                {
                    // For truth tables the matched row's actions also run, and their outputs
                    // replace the rule-level action outputs collected above.
                    if(rule.IsTruthTable && rule.CanRunActions())
                    {
                        // The row is the end step's parent group.
                        RuleStep row = rule.GetStepById(endStep.ParentGroupId);
                        actionValues = RunRuleActionsForTruthTable(rule, ruleTrackingId, startData, outputPath, row);
                    }
                    actualResults = endStep.GetMappedOutputValueForEndStep(startData);
                }
            }
            else if (outputPath == RuleOutputPath.False)
            {
                actualResults = rule.GetResultsForOutcomePath(startData, RuleOutputPath.False);
            }
            else if (outputPath == RuleOutputPath.MissingData)
            {
                actualResults = rule.GetResultsForOutcomePath(startData, RuleOutputPath.MissingData);
            }

            // Any path other than these three leaves actualResults null.
            return rule.BuildResultOutputData(actualResults, actionValues, null, outputPath);
        }

        internal static DataPair[] RunRuleActionsForTruthTable(Rule rule, string ruleTrackingId, FlowStateData startData, RuleOutputPath path, RuleStep row)
        {
            // Runs the actions attached to the given truth-table row for the path.
            return RunRuleActionsInternal(rule, ruleTrackingId, startData, path, row);
        }

        internal static DataPair[] RunRuleActionsForRule(Rule rule, string ruleTrackingId, FlowStateData startData, RuleOutputPath path)
        {
            // Rule-level actions, with no row.
            return RunRuleActionsInternal(rule, ruleTrackingId, startData, path, null);
        }

        /// <summary>
        /// Runs the actions of the specified rule for the given outcome path.
        /// </summary>
        /// <param name="rule">The specified rule.</param>
        /// <param name="ruleTrackingId">The tracking id given to the client event service for firing events.</param>
        /// <param name="startData">The initial data to give the Rule.</param>
        /// <param name="path">The outcome path.</param>
        /// <param name="row">The truth table row, if any.</param>
        /// <returns>The values output by the actions.</returns>
        private static DataPair[] RunRuleActionsInternal(Rule rule, string ruleTrackingId, FlowStateData startData, RuleOutputPath path, RuleStep row)
        {
            // Actions run in the order GetActions returns them, and null entries are skipped.
            List<DataPair> actionValues = new List<DataPair>();
            IRuleAction[] actions = rule.GetActions(path, row);
            if (actions != null && actions.Length > 0)
            {
                foreach (IRuleAction action in actions)
                {
                    if (action != null)
                    {
                        try
                        {
                            string correlatedId = null;
                            // While debugging, the action's debug context is tied to the top-level
                            // session for this tracking id; otherwise the context gets a null id.
                            if (IsDebugging)
                            {
                                //correlated debugging events
                                string debuggingId;
                                correlatedId = DebugDataStorage.IsTrackingIdRegistered(ruleTrackingId, out debuggingId).Let(r =>
                                {
                                    if (r) return debuggingId;
                                    else return null;
                                });
                            }
                            using (DebugRuleContext.CreateDebugRuleContext(correlatedId))
                            {
                                action.RunAction(rule, ruleTrackingId, startData);
                                // Extra outputs are collected only when the rule allows actions to
                                // output data. There is one pair per declared output name, read
                                // after the action has run.
                                if (action is IAddOutputRuleAction && rule.AllowActionsToOutputData)
                                {
                                    foreach (DataDescription dd in(action as IAddOutputRuleAction).GetAdditionalOutputs(rule) ?? new DataDescription[0])
                                    {
                                        actionValues.Add(new DataPair(dd.Name, (action as IAddOutputRuleAction).GetAdditionOutputValue(rule, startData, dd.Name)));
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // The first failing action stops the rest; the wrapper names the
                            // action's type and id.
                            throw new LoggedException("Error running action " + action.GetType().FullName + " - " + action.Id, e);
                        }
                    }
                }
            }
            return actionValues.ToArray();
        }

        /// <summary>
        /// Runs a single step.
        /// </summary>
        /// <param name="r">The specific rule.</param>
        /// <param name="step">The step to run.</param>
        /// <param name="ruleId">The id of the rule</param>
        /// <param name="ruleTrackingId">The id to use to track the processing of this specific rule.</param>
        /// <param name="data">The data to use for this step.</param>
        /// <param name="beyondThePath">Flag indicating whether we are running a step that just got evaluated but really should not have been.</param>
        /// <returns>Same as return value of <see cref="RuleStep.Run"/></returns>
        private static bool RunStep(Rule r, RuleStep step, string ruleId, string ruleTrackingId,
            FlowStateData data, bool beyondThePath = false)
        {
            if (step == null) throw new ArgumentNullException("step");
            if (data == null) throw new ArgumentNullException("data");
            // Every failure is rethrown as a LoggedException. For steps with a wrapped step, one
            // level of inner exception is unwrapped so the message names the verb and the
            // underlying cause.
            try
            {
                return step.Run(ruleId, ruleTrackingId, data, beyondThePath);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                
                if (step.WrappedStep != null)
                {
                    // This exception happened in the step, not the rule, so we want to get the inner exception
                    ex = ex.InnerException ?? ex;
                    message = "Error running rule '" + step.GetVerbInfo() + "': " + ex.Message;
                }
                
                if (IsDebugging)
                {
                    // Step exceptions reach the debugger here; the rule-level handler adds a
                    // separate rule exception event.
                    SendRuleStepExceptionEvent(ruleId, ruleTrackingId, step.Id, ex);
                }
                throw new LoggedException(message, ex);
            }
        }

        /// <summary>
        /// Runs the specified step.
        /// </summary>
        /// <param name="step">The step to run.</param>
        /// <param name="ruleId">The id of the rule</param>
        /// <param name="ruleTrackingId">The id to use to track the processing of this specific rule.</param>
        /// <param name="data">The data to use for this step.</param>
        /// <param name="endStep">The end branch step.</param>
        /// <param name="beyondThePath">Flag indicating whether we are running a step that just got evaluated but really should not have been.</param>
        /// <param name="rule"></param>
        /// <returns>
        /// Same as return value of <see cref="RuleStep.Run" />
        /// </returns>
        internal static bool RunAllStep(Rule rule, RuleStep step, string ruleId, string ruleTrackingId, FlowStateData data, out RuleStep endStep, bool beyondThePath = false)
        {
            if (rule == null)
            {
                throw new ArgumentNullException("rule");
            }
            if (step == null)
            {
                throw new ArgumentNullException("step");
            }
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // All-of evaluation over children whose parent is this group, in array order; only
            // Step and AnyGroup children run. Example: A true, B false, then C. C is not run
            // unless RunAllPhrases is set, in which case it runs beyond the path with its result
            // ignored. Either way the group returns false with endStep null.
            endStep = null;
            var children = (rule.Steps ?? new RuleStep[0]).Where(s => s != null && s.ParentGroupId == step.Id);
            bool isTrue = true;
            foreach (var item in children.Where(s => s.StepType == RuleStepType.Step || s.StepType == RuleStepType.AnyGroup))
            {
                if (!beyondThePath)
                {
                    // endStep follows the last child evaluated, or the end step found inside a
                    // nested any-group, so on success it is the final step on the true path.
                    endStep = item;
                    bool res = false;

                    if (item.StepType == RuleStepType.Step)
                    {
                        res = RunStep(rule, item, ruleId, ruleTrackingId, data);
                    }
                        
                    if (item.StepType == RuleStepType.AnyGroup)
                    {
                        RuleStep tmp;
                        res = RunAnyStep(rule, item, ruleId, ruleTrackingId, data, out tmp);
                        if (tmp != null)
                        {
                            endStep = tmp;
                        }
                    }
                    if (!res)
                    {
                        isTrue = false;
                        if (!RunAllPhrases)
                        {
                            break;
                        }
                        else
                        {
                            // Once the outcome is false, the remaining children run only for
                            // reporting.
                            beyondThePath = true;
                        }
                    }
                }
                else
                {
                    //leaving steps false
                    if (item.StepType == RuleStepType.Step)
                    {
                        RunStep(rule, item, ruleId, ruleTrackingId, data, true);
                    }
                    if (item.StepType == RuleStepType.AnyGroup)
                    {
                        RuleStep tmp;
                        RunAnyStep(rule, item, ruleId, ruleTrackingId, data, out tmp, true);
                    }
                }
            }
            // When beyondThePath is passed in as true nothing changes isTrue, so the method
            // returns true; callers in that mode discard the result.
            if(!isTrue)
            {
                // A false group never reports an end step.
                endStep = null;
            }

            return isTrue;
        }

        private static bool RunAnyStep(Rule rule, RuleStep step, string ruleId, string ruleTrackingId, FlowStateData data, out RuleStep endStep, bool beyondThePath = false)
        {
            if (rule == null)
            {
                throw new ArgumentNullException("rule");
            }
            if (step == null)
            {
                throw new ArgumentNullException("step");
            }
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            endStep = null;
            // Any-of evaluation over child all-groups only; the first true group decides the
            // result and its end step. With RunAllPhrases the remaining groups still run beyond
            // the path, and the chosen end step is kept.
            var children = (rule.Steps ?? new RuleStep[0]).Where(s => s != null && s.StepType == RuleStepType.AllGroup && s.ParentGroupId == step.Id);
            bool isTrue = false;
            foreach (var item in children)
            {
                if (!beyondThePath)
                {
                    // The out argument of the call below overwrites this, so a false group leaves
                    // endStep null until a later group succeeds.
                    endStep = item;
                    if (RunAllStep(rule, item, ruleId, ruleTrackingId, data, out endStep))
                    {
                        isTrue = true;

                        if (!RunAllPhrases)
                        {
                            break;
                        }
                        beyondThePath = true;
                    }
                }
                else
                {
                    //leaving steps - false
                    RuleStep tmp = null;
                    RunAllStep(rule, item, ruleId, ruleTrackingId, data, out tmp, true);
                }
            }

            if(!isTrue)
            {
                endStep = null;
            }

            return isTrue;
        }

        /// <summary>
        /// Collects the data a step can read: the rule's flow inputs plus the element description
        /// of each list step among its ancestors, nearest first. A path narrows the list to
        /// matching read descriptions, and the rule behavior, if any, gets the last say.
        /// </summary>
        public static DataDescription[] GetRuleStepInputs(Rule rule, RuleStep step, string path = null)
        {
            if (step == null)
            {
                throw new ArgumentNullException("step");
            }
            rule = rule ?? step.Rule;
            if (rule == null)
            {
                throw new ArgumentNullException("rule");
            }

            List<DataDescription> parentOutputs = new List<DataDescription>((rule.GetFlowInputs() ?? new DataDescription[0]));

            RuleStep pstep = step;
            // Walks the parent group ids upward; an empty parent id or an id that matches no step
            // ends the walk.
            while (pstep != null)
            {
                pstep = string.IsNullOrWhiteSpace(pstep.ParentGroupId) ? null : rule.GetStepById(pstep.ParentGroupId);
                if (pstep == null)
                {
                    break;
                }

                if (pstep.WrappedStep is IListRuleStep)
                {
                    DataDescription listDescription = ((IListRuleStep) pstep.WrappedStep).ElementData;
                    // Absent or invalid element descriptions are skipped.
                    if (listDescription != null && listDescription.IsValid())
                    {
                        parentOutputs.Add(listDescription);
                    }
                }
            }

            DataDescription[] dd = null;
            if (string.IsNullOrWhiteSpace(path))
            {
                dd = parentOutputs.ToArray();
            }
            else
            {
                dd = parentOutputs.ToArray().GetDataDescriptions(path, DataDescriptionType.Read);
            }

            IRuleBehavior behavior = rule.GetRuleBehavior();
            return behavior == null ? dd : behavior.ProcessTreeInputDeclaration(rule, path, dd);
        }

        public static DataDescription[] GetRuleStepInputs(this RuleStep step, string path = null)
        {
            // Extension form that takes the rule from the step itself.
            return GetRuleStepInputs(step.Rule, step, path);
        }

        /// <summary>
        /// Provides a callback to the execution start of all rules.
        /// </summary>
        [ThreadStatic]
        public static IRuleEngineObserver RuleEngineObserver;

        public static void AddInitialData(FlowStateData data)
        {
            // Same as passing no tracking id, so no debug input capture happens.
            AddInitialData(data, null);
        }

        /// <summary>
        /// Adds a RuleEngine Implementation. Used to start rules using external sources.
        /// </summary>
        /// <param name="ruleEngine"></param>
        public static void AddRuleEngineLoader(IRuleEngineImplementation ruleEngine)
        {
            // Loaders are kept for the process lifetime in a static list shared by all threads and
            // are tried in the order added.
            ruleEngines.Add(ruleEngine);
        }

        internal static Rule LoadRuleByID(string ruleId, bool returnNewOnEmptyConfiguration)
        {
            // The first loader returning non-null wins, and its rule is returned without going
            // through the rule cache.
            foreach (IRuleEngineImplementation engine in ruleEngines)
            {
                Rule rule = engine.LoadRule(ruleId);
                if (rule != null) return rule;
            }

            // A rule no loader supplies is read from the configuration storage, which throws when
            // it is not there, so callers never receive null from here.
            return LoadRuleByID(ruleId, returnNewOnEmptyConfiguration, true, false);
        }

        public static void RuleStarted(Rule rule)
        {
        }

        /// <summary>
        /// Shared across threads rather than thread-static; filled by AddRuleEngineLoader.
        /// </summary>
        static List<IRuleEngineImplementation> ruleEngines = new List<IRuleEngineImplementation>();
    }
}
