/*
 * Gathers every lookup list in the system into one shared, periodically rebuilt dictionary keyed
 * by list name, and supplies the flow behavior used by flows that produce such lists.
 * BuildDefinition fills the dictionary from registered ILookupListProvider types, from public
 * types marked with LookupListAttribute, and from flows in the flow-management constants folder
 * whose behavior is this class, LookupListFlowBehaviorObjectOutput or
 * LookupListFlowBehaviorDataRow. AllValues and GetConstantDefinitions rebuild when the clock
 * passes nextCheckTime; lockObj lets one caller claim the rebuild by pushing nextCheckTime ten
 * minutes ahead. Saving a lookup flow, or running the "Refresh Lookup Lists" action, moves
 * nextCheckTime back so the next read rebuilds.
 */
namespace TorveNor.Design.ToolboxFilter
{
    using System;
    using System.Collections;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Threading;
    using TorveNor.Data.ORMapper;
    using TorveNor.Design.DataStructure;
    using TorveNor.Design.Flow;
    using TorveNor.Design.Flow.CoreSteps.StandardSteps;
    using TorveNor.Design.Flow.Mapping;
    using TorveNor.Design.Flow.Service.Execution;
    using TorveNor.Design.Properties;
    using TorveNor.ServiceLayer;
    using TorveNor.ServiceLayer.Actions;
    using TorveNor.ServiceLayer.Actions.Common;
    using TorveNor.ServiceLayer.Services.ConfigurationStorage;
    using TorveNor.ServiceLayer.Services.ContextData;
    using TorveNor.ServiceLayer.Services.Folder;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.Utilities;
    using TorveNor.Utilities.Data;


    /// <summary>
    /// Flow behavior for lookup list flows: it fixes the outputs to a single "Done" outcome
    /// carrying DataPair items, hides flow inputs, allows only synchronous steps, and adds category
    /// and refresh actions. Its static members hold the process-wide lookup cache that every
    /// designer reads.
    /// </summary>
    public class LookupListFlowBehavior : DefaultFlowBehavior, ISaveAwareFlowBehavior, IContextProviderFlowBehavior
    {
        /// <summary>
        /// Maps list name (provider type name, category name or flow entity name) to its sorted,
        /// filtered and capped pairs. BuildDefinition replaces the whole dictionary with a single
        /// assignment instead of editing it, so a reader holding the old reference keeps seeing a
        /// complete earlier snapshot.
        /// </summary>
        private static ConcurrentDictionary<string, DataPair[]> allValues =
            new ConcurrentDictionary<string, DataPair[]>();

        /// <summary>
        /// Instant after which the next read of the cache starts a rebuild; MinValue forces a
        /// rebuild on the first read. The save hook and the refresh action write it as well as the
        /// rebuild code.
        /// </summary>
        internal static DateTime nextCheckTime = DateTime.MinValue;

        /// <summary>
        /// Guards the check-and-claim step of a rebuild so that only one thread sees an expired
        /// nextCheckTime and moves it forward.
        /// </summary>
        private static Object lockObj = new object();

        public override string Name => "Lookup List Flow";

        public override bool IncludeInRecentResults => false;

        public override string GetUserMessage(Flow f)
        {
            return
                "Lookup list flows return a list of 'data pair' (key/value pair) objects that are available in all designers";
        }

        public override bool IsUserSettable => false;

        public override void OnBehaviorAssigned(Flow f)
        {
            base.OnBehaviorAssigned(f);
        }

        public override bool ConstrainFlowOutputs => true;

        /// <summary>
        /// One "Done" outcome whose "ListData" description is typed DataPair; BuildDefinition reads
        /// the first result item of these flows as a DataPair array.
        /// </summary>
        public override OutcomeScenarioData[] DefaultOutputs => new OutcomeScenarioData[]
        {
            new OutcomeScenarioData("Done", new DataDescription[]
            {
                new DataDescription(typeof(DataPair), "ListData", true),
            }),
        };

        public override bool ShowFlowInputs => false;

        /// <summary>
        /// When the flow's registration carries extension data, reflection over the flow and over
        /// that extension data are blended so members of both can be referenced; otherwise only the
        /// flow itself is exposed.
        /// </summary>
        public IContextProvider GetContextProvider(Flow flow)
        {
            if (flow.Source != null && flow.Source.ExtensionData != null)
            {
                var blender = new BlenderContextProvider();
                blender.AddProvider(new ReflectionContextProvider(flow));
                blender.AddProvider(new ReflectionContextProvider(flow.Source.ExtensionData));
                return blender;
            }
            else
            {
                return new ReflectionContextProvider(flow);
            }
        }

        /// <summary>
        /// Only sync steps are allowed because BuildDefinition runs these flows with StartSyncFlow
        /// and reads their result right away.
        /// </summary>
        public override bool OnlySyncSteps => true;

        /// <summary>
        /// Setting nextCheckTime to the present means the next read, a moment later, sees FastNow()
        /// greater than it and rebuilds, so the saved flow's new output shows up.
        /// </summary>
        public override void OnFlowSave(Flow f)
        {
            base.OnFlowSave(f);
            nextCheckTime = DateUtilities.FastNow();
        }

        #region ISaveAwareFlowBehavior Members

        /// <summary>
        /// Gives the registration a LookupListExtensionData before it is saved so later category
        /// lookups have an object to read; existing extension data is kept as it is.
        /// </summary>
        public void OnSave(ElementRegistration elementRegistration, Flow flow)
        {
            if (elementRegistration.ExtensionData == null)
            {
                elementRegistration.ExtensionData = new LookupListExtensionData();
            }
        }

        /// <summary>
        /// Missing extension data is created and stored at once (SetDirty, then Store) because the
        /// edit action below is bound to that object. Two actions are returned: edit the list
        /// category and force a refresh.
        /// </summary>
        public BaseActionType[] GetAdditionalActions(ElementRegistration elementRegistration, Flow flow)
        {
            if (elementRegistration.ExtensionData == null)
            {
                elementRegistration.ExtensionData = new LookupListExtensionData();
                elementRegistration.SetDirty();
                DynamicORM orm = new DynamicORM();
                orm.Store(elementRegistration);
            }

            // The edit action works on the registration's own extension data object and calls
            // SetExtensionData when the user confirms with "SET CATEGORY"; the cancel name is left
            // null.
            return new BaseActionType[]
            {
                new EditObjectAction(
                    typeof(ElementRegistration),
                    "Set List Category",
                    "",
                    "List Category",
                    elementRegistration.ExtensionData,
                    null,
                    SetExtensionData)
                {
                    OkActionName = "SET CATEGORY",
                    CancelActionName = null,
                },
                new SimpleAction("Refresh Lookup Lists", null, () =>
                {
                    // This only expires the cache; the rebuild itself runs on the next read of
                    // AllValues or GetConstantDefinitions.
                    LookupListFlowBehavior.nextCheckTime = DateTime.MinValue;
                }),
            };
        }

        /// <summary>
        /// Reloads the registration by the edited extension data's EntityId under a system user
        /// context, marks it and the edited object dirty, and stores the registration through
        /// DynamicORM.
        /// </summary>
        private void SetExtensionData(AbstractUserContext usercontext, object obj)
        {
            ElementRegistration elementRegistration = ConfigurationStorageService.GetInternal(
                new SystemUserContext(),
                (obj as LookupListExtensionData).EntityId,
                false);
            elementRegistration.SetDirty();
            (obj as IORMEntity).SetDirty();
            DynamicORM orm = new DynamicORM();
            orm.Store(elementRegistration);
        }

        /// <summary>
        /// Finds registrations in the constants folder whose BehaviorType string exactly equals
        /// this class's full name; a registration whose behavior is a different class name is not
        /// returned.
        /// </summary>
        static ElementRegistration[] GetAllDataPairLookupFlows()
        {
            return Folder.GetEntitiesInFolder<ElementRegistration>(
                TorveNor.ServiceLayer.Constants.
                FLOW_MANAGEMENT_CONSTANTS_FOLDER_ID)
                .Where(e => e.BehaviorType == typeof(LookupListFlowBehavior).FullName)
                .ToArray();
        }

        /// <summary>
        /// Same scan as above, matched against LookupListFlowBehaviorObjectOutput, whose flow
        /// outputs are turned into pairs member by member.
        /// </summary>
        static ElementRegistration[] GetAllObjectLookupFlows()
        {
            return Folder.GetEntitiesInFolder<ElementRegistration>(
                TorveNor.ServiceLayer.Constants.
                FLOW_MANAGEMENT_CONSTANTS_FOLDER_ID)
                .Where(e => e.BehaviorType == typeof(LookupListFlowBehaviorObjectOutput).FullName)
                .ToArray();
        }

        /// <summary>
        /// Same scan as above, matched against LookupListFlowBehaviorDataRow, whose flow outputs
        /// are DynamicDataRow values.
        /// </summary>
        static ElementRegistration[] GetAllDataRowLookupFlows()
        {
            return Folder.GetEntitiesInFolder<ElementRegistration>(
                TorveNor.ServiceLayer.Constants.
                FLOW_MANAGEMENT_CONSTANTS_FOLDER_ID)
                .Where(e => e.BehaviorType == typeof(LookupListFlowBehaviorDataRow).FullName)
                .ToArray();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Drops every item whose Name equals a lookup list key. The filter is deferred and reads
        /// AllValues inside the lambda, so each enumerated item can start a cache rebuild when the
        /// cache has expired.
        /// </summary>
        public static IEnumerable<DataPair> ExcludeLookups(IEnumerable<DataPair> data)
        {
            return data.Where(d => !AllValues.Keys.Contains(d.Name));
        }

        public static IEnumerable<DataDescription> ExcludeLookups(IEnumerable<DataDescription> data)
        {
            return data.Where(d => !AllValues.Keys.Contains(d.Name));
        }

        /// <summary>
        /// Double-checked refresh: a read that finds the cache unexpired returns without locking.
        /// Once expired, one caller takes the lock, rechecks, pushes nextCheckTime ten minutes
        /// ahead and rebuilds after releasing the lock. Example: at 12:00 thread A claims, which
        /// sets 12:10; thread B at 12:00:01 rechecks under the lock, sees 12:00:01 &lt; 12:10 and
        /// returns the current dictionary while A builds.
        /// </summary>
        public static ConcurrentDictionary<string, DataPair[]> AllValues
        {
            get
            {
                if (DateUtilities.FastNow() > nextCheckTime)
                {
                    // With no dictionary yet, the build runs while the lock is held, so concurrent
                    // first callers wait for it instead of getting null.
                    if (allValues == null)
                    {
                        object lockTarget = lockObj;
                        bool lockTaken = false;
                        try
                        {
                            Monitor.Enter(lockTarget, ref lockTaken);
                            if (allValues != null)
                            {
                                // Another thread may have finished a build while this one waited
                                // for the lock; if so, that result is returned instead of building
                                // again.
                                if (DateUtilities.FastNow() < nextCheckTime)
                                {
                                    return allValues;
                                }
                            }

                            BuildDefinition();
                        }
                        finally
                        {
                            if (lockTaken)
                            {
                                Monitor.Exit(lockTarget);
                            }
                        }
                    }
                    else
                    {
                        bool getDefTemp = false;
                        object lockTarget = lockObj;
                        bool lockTaken = false;
                        try
                        {
                            Monitor.Enter(lockTarget, ref lockTaken);
                            // Recheck under the lock: a caller that loses the race finds
                            // nextCheckTime already moved forward and returns the existing
                            // dictionary.
                            if (DateUtilities.FastNow() < nextCheckTime)
                            {
                                return allValues;
                            }

                            getDefTemp = true;
                            // don't scan again for 10 minutes so nobody else is trying to build this at the same time
                            nextCheckTime = DateUtilities.FastNow().AddMinutes(10);
                        }
                        finally
                        {
                            if (lockTaken)
                            {
                                Monitor.Exit(lockTarget);
                            }
                        }

                        // The build runs outside the lock so other readers are not blocked for the
                        // length of every provider and flow run; they keep getting the previous
                        // dictionary until the new one is assigned.
                        if (getDefTemp)
                        {
                            BuildDefinition();
                        }
                    }
                }

                return allValues;
            }
        }

        /// <summary>
        /// Uses the same refresh protocol as AllValues, then projects only the keys into
        /// DataDescription entries typed LookupData, one per list; the pair values are not part of
        /// the result.
        /// </summary>
        public static DataDescription[] GetConstantDefinitions()
        {
            if (DateUtilities.FastNow() > nextCheckTime)
            {
                if (allValues == null)
                {
                    object lockTarget = lockObj;
                    bool lockTaken = false;
                    try
                    {
                        Monitor.Enter(lockTarget, ref lockTaken);
                        if (allValues != null)
                        {
                            if (DateUtilities.FastNow() < nextCheckTime)
                            {
                                return allValues.Select(v => new DataDescription(typeof(LookupData), v.Key))
                                    .ToArray();
                            }
                        }

                        BuildDefinition();
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(lockTarget);
                        }
                    }
                }
                else
                {
                    bool getDefTemp = false;
                    object lockTarget = lockObj;
                    bool lockTaken = false;
                    try
                    {
                        Monitor.Enter(lockTarget, ref lockTaken);
                        if (DateUtilities.FastNow() < nextCheckTime)
                        {
                            return allValues.Select(v => new DataDescription(typeof(LookupData), v.Key))
                                .ToArray();
                        }

                        getDefTemp = true;
                        nextCheckTime = DateUtilities.FastNow().AddMinutes(10);
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(lockTarget);
                        }
                    }

                    if (getDefTemp)
                    {
                        BuildDefinition();
                    }
                }
            }

            return allValues.Select(v => new DataDescription(typeof(LookupData), v.Key)).ToArray();
        }

        /// <summary>
        /// Builds into a local dictionary and publishes it with a single assignment at the end.
        /// Sources run in order: registered providers, attribute-marked types, then DataPair,
        /// object and data-row flows, each uncategorized before categorized. A later source that
        /// writes the same key replaces the earlier list, except the attribute loop, which appends.
        /// </summary>
        private static void BuildDefinition()
        {
            var definitions = new ConcurrentDictionary<string, DataPair[]>();

            // Each list is capped at this count after empty names and null values are filtered
            // out.
            int maxLookupListItems = DesignerSettings.Instance.MaxLookupListSize;

            // Types are keyed by their short Name, so two types with the same name in different
            // namespaces write to the same key and the later one wins.
            foreach (Type t in LookupListRegistration.Instance.RegisteredTypes)
            {
                if (t.IsAbstract || t.IsInterface)
                {
                    continue;
                }

                ILookupListProvider registeredProvider = LookupListRegistration.Instance.GetObject(t);
                if (registeredProvider != null)
                {
                    Dictionary<string, object> lookupItems = registeredProvider.GetLookupItems(t);
                    if (lookupItems != null)
                    {
                        DataPair[] pairs = lookupItems.Select(
                            i => new DataPair(i.Key, i.Value)).ToArray();
                        if (pairs != null && pairs.Length > 0)
                        {
                            // Sorting happens before filtering and Take, so the cap keeps the
                            // first entries in DataPair's own order: with 500 valid items and a
                            // limit of 100, the first 100 sorted entries remain.
                            Array.Sort(pairs);
                            definitions[t.Name] = pairs
                                .Where(c => !string.IsNullOrEmpty(c.Name) &&
                                            c.OutputValue != null)
                                .Take(maxLookupListItems)
                                .ToArray();
                        }
                    }
                }
            }

            // Unlike the loop above, each type runs inside its own try, so one failing provider is
            // logged and the rest still build.
            foreach (Type t in TypeUtilities.FindAllPublicTypeWithAttribute(
                typeof(LookupListAttribute)))
            {
                try
                {
                    ILookupListProvider registeredProvider = LookupListRegistration.Instance
                        .GetObject(t);

                    if (registeredProvider == null)
                    {
                        continue;
                    }

                    Dictionary<string, object> lookupItems = registeredProvider
                        .GetLookupItems(t);

                    if (lookupItems == null)
                    {
                        continue;
                    }

                    var pairs = lookupItems.Select(
                        i => new DataPair(i.Key, i.Value)).ToArray();
                    if (pairs == null || pairs.Length == 0)
                    {
                        continue;
                    }

                    Array.Sort(pairs);

                    var name = t.Name;
                    // When the type is defined as a lookup-list data structure with a non-empty
                    // category, its pairs go under that category name, so several types can feed
                    // one shared list.
                    var dataStructure = DataStructureService.GetDataStructureByName(t.FullName);
                    if (dataStructure is DefinedDataStructure definedDataStructure)
                    {
                        name = definedDataStructure.IsLookupList &&
                            !string.IsNullOrEmpty(definedDataStructure.LookupListCategory)
                                ? definedDataStructure.LookupListCategory
                                : name;
                    }

                    // Any list already stored under this name, including one from the provider
                    // loop, comes first and the new pairs are appended after it.
                    var list = new List<DataPair>();
                    if (definitions.ContainsKey(name))
                    {
                        list.AddRange(definitions[name]);
                    }

                    list.AddRange(pairs.Where(c => !string.IsNullOrEmpty(c.Name) &&
                                                   c.OutputValue != null));
                    // The combined list is not sorted again; earlier entries come first, so the
                    // cap cuts from the newly appended pairs.
                    definitions[name] = list
                        .Take(maxLookupListItems)
                        .ToArray();
                }
                catch (Exception exc)
                {
                    new Log("Lookup List").Warn(exc, "Could not run flow for lookup list");
                }
            }

            // Uncategorized
            foreach (ElementRegistration registeredFlow in GetAllDataPairLookupFlows()
                .Where(poss => poss.ExtensionData == null ||
                               string.IsNullOrEmpty(poss.GetExtensionData<LookupListExtensionData>().
                                   ConstantListCategoryName)))
            {
                try
                {
                    // Loads the registered flow and runs it synchronously with empty state data;
                    // the first result item holds the "Done" output.
                    Flow flow = FlowEngine.LoadFlowByID(registeredFlow.ComponentRegistrationId, false, true, false);
                    FlowCompletedInstruction res = FlowEngine.StartSyncFlow(flow, new FlowStateData());
                    if (res.ResultData == null || res.ResultData.Length == 0)
                    {
                        continue;
                    }

                    // Any output that is not a DataPair array becomes null and the flow is
                    // skipped.
                    DataPair[] pairs = res.ResultData[0].OutputValue as DataPair[];
                    if (pairs == null || pairs.Length == 0)
                    {
                        continue;
                    }

                    // Clean-up runs only when some name contains a dot. Names that
                    // IsInvalidFieldName rejects are logged and lose their dots (for example
                    // "Region.North" becomes "RegionNorth"), then every name in the batch passes
                    // through StripInvalidCharactersFromVariableName. The pairs returned by the
                    // flow are changed in place.
                    if (pairs.Any(ri => ri.Name != null && ri.Name.Contains(".")))
                    {
                        foreach (DataPair ri in pairs)
                        {
                            if (ri.Name != null && StringUtils.IsInvalidFieldName(ri.Name))
                            {
                                new Log("Lookup List").Warn("Invalid Name From Lookup List Flow " + ri.Name);
                                ri.Name = ri.Name.Replace(".", "");
                            }
                        }

                        Array.ForEach(
                            pairs,
                            ri => { ri.Name = StringUtils.StripInvalidCharactersFromVariableName(ri.Name); });
                    }

                    Array.Sort(pairs);
                    // Keyed by the registration's EntityName; a same-named key written by an
                    // earlier source is replaced.
                    definitions[registeredFlow.EntityName] = pairs
                        .Where(c => !string.IsNullOrEmpty(c.Name) &&
                                    c.OutputValue != null)
                        .Take(maxLookupListItems)
                        .ToArray();
                }
                catch (Exception exc)
                {
                    new Log("Lookup List").Warn(exc, "Could not run flow for lookup list");
                }
            }

            // Categorized
            foreach (IGrouping<string, ElementRegistration> flowCategory in
                GetAllDataPairLookupFlows()
                    .Where(poss => poss.ExtensionData != null &&
                                   !string.IsNullOrEmpty(poss.GetExtensionData<LookupListExtensionData>().
                                       ConstantListCategoryName))
                    .GroupBy(i => i.GetExtensionData<LookupListExtensionData>().ConstantListCategoryName))
            {
                // Outputs of every flow in one category are concatenated, then sorted, filtered
                // and capped together under the category name. Names are not prefixed here, so
                // equal names from two flows both stay in the list.
                var list = new List<DataPair>();
                foreach (ElementRegistration registeredFlow in flowCategory)
                {
                    try
                    {
                        Flow flow = FlowEngine.LoadFlowByID(registeredFlow.ComponentRegistrationId, false, true, false);
                        FlowCompletedInstruction res = FlowEngine.StartSyncFlow(flow, new FlowStateData());
                        if (res.ResultData == null || res.ResultData.Length == 0)
                        {
                            continue;
                        }

                        DataPair[] pairs = res.ResultData[0].OutputValue as DataPair[];
                        if (pairs == null || pairs.Length == 0)
                        {
                            continue;
                        }

                        if (pairs.Any(ri => ri.Name != null && ri.Name.Contains(".")))
                        {
                            foreach (DataPair ri in pairs)
                            {
                                if (ri.Name != null && StringUtils.IsInvalidFieldName(ri.Name))
                                {
                                    new Log("Lookup List").Warn("Invalid Name From Lookup List Flow " + ri.Name);
                                    ri.Name = ri.Name.Replace(".", "");
                                }
                            }

                            Array.ForEach(
                                pairs,
                                ri => { ri.Name = StringUtils.StripInvalidCharactersFromVariableName(ri.Name); });
                        }

                        list.AddRange(pairs);
                    }
                    catch (Exception exc)
                    {
                        new Log("Lookup List").Warn(exc, "Could not run flow for lookup list");
                    }
                }

                // Sorting follows the merge, so the cap applies to the whole category and not to
                // each flow.
                list.Sort();
                definitions[flowCategory.Key] = list
                    .Where(c => !string.IsNullOrEmpty(c.Name) &&
                                c.OutputValue != null)
                    .Take(maxLookupListItems)
                    .ToArray();
            }

            // Uncategorized
            foreach (ElementRegistration registeredFlow in GetAllObjectLookupFlows()
                .Where(poss => poss.ExtensionData == null ||
                               string.IsNullOrEmpty(poss.GetExtensionData<LookupListExtensionData>().
                                   ConstantListCategoryName)))
            {
                try
                {
                    Flow flow = FlowEngine.LoadFlowByID(registeredFlow.ComponentRegistrationId, false, true, false);
                    FlowCompletedInstruction res = FlowEngine.StartSyncFlow(flow, new FlowStateData());
                    if (res.ResultData == null || res.ResultData.Length == 0)
                    {
                        continue;
                    }

                    // The flow's output object is turned into one pair per readable data member
                    // instead of being read as a ready-made pair array.
                    DataPair[] pairs = TransformToDataPair(res.ResultData[0].OutputValue);

                    if (pairs == null || pairs.Length == 0)
                    {
                        continue;
                    }

                    Array.Sort(pairs);
                    definitions[registeredFlow.EntityName] = pairs
                        .Where(c => !string.IsNullOrEmpty(c.Name) &&
                                    c.OutputValue != null)
                        .Take(maxLookupListItems)
                        .ToArray();
                }
                catch (Exception exc)
                {
                    new Log("Lookup List").Warn(exc, "Could not run flow for lookup list");
                }
            }

            // Categorized
            foreach (IGrouping<string, ElementRegistration> flowCategory in
                GetAllObjectLookupFlows()
                    .Where(poss => poss.ExtensionData != null &&
                                   !string.IsNullOrEmpty(poss.GetExtensionData<LookupListExtensionData>().
                                       ConstantListCategoryName))
                    .GroupBy(i => i.GetExtensionData<LookupListExtensionData>().ConstantListCategoryName))
            {
                var catName = flowCategory.Key;
                var list = new List<DataPair>();
                foreach (ElementRegistration registeredFlow in flowCategory)
                {
                    try
                    {
                        Flow flow = FlowEngine.LoadFlowByID(registeredFlow.ComponentRegistrationId, false, true, false);
                        FlowCompletedInstruction res = FlowEngine.StartSyncFlow(flow, new FlowStateData());
                        if (res.ResultData == null || res.ResultData.Length == 0)
                        {
                            continue;
                        }

                        DataPair[] pairs = TransformToDataPair(res.ResultData[0].OutputValue);
                        if (pairs == null || pairs.Length == 0)
                        {
                            continue;
                        }

                        foreach (var pair in pairs)
                        {
                            // Prefixing with category and flow name keeps members from different
                            // flows apart inside one category list: category "Colors", flow
                            // "Palette", member "Red" gives "Colors.Palette.Red". The prefixed
                            // names do not go through the dot clean-up used for DataPair flows.
                            pair.Name = catName + "." + registeredFlow.Name + "." + pair.Name;
                        }

                        list.AddRange(pairs);
                    }
                    catch (Exception exc)
                    {
                        new Log("Lookup List").Warn(exc, "Could not run flow for lookup list");
                    }
                }

                list.Sort();
                definitions[flowCategory.Key] = list
                    .Where(c => !string.IsNullOrEmpty(c.Name) &&
                                c.OutputValue != null)
                    .Take(maxLookupListItems)
                    .ToArray();
            }

            // Uncategorized
            foreach (ElementRegistration registeredFlow in GetAllDataRowLookupFlows().Where(
                poss => poss.ExtensionData == null ||
                        string.IsNullOrEmpty(poss.GetExtensionData<LookupListExtensionData>().
                            ConstantListCategoryName)))
            {
                try
                {
                    Flow flow = FlowEngine.LoadFlowByID(registeredFlow.ComponentRegistrationId, false, true, false);
                    FlowCompletedInstruction res = FlowEngine.StartSyncFlow(flow, new FlowStateData());
                    if (res.ResultData == null || res.ResultData.Length == 0)
                    {
                        continue;
                    }

                    // Output that is not a DynamicDataRow becomes null here and then an empty
                    // array, so the flow is skipped by the length check.
                    DataPair[] dataPairs = TransformRowToDataPair(res.ResultData[0].
                        OutputValue as DynamicDataRow);
                    if (dataPairs == null || dataPairs.Length == 0)
                    {
                        continue;
                    }

                    if (dataPairs == null || dataPairs.Length == 0)
                    {
                        continue;
                    }

                    Array.Sort(dataPairs);
                    definitions[registeredFlow.EntityName] = dataPairs
                        .Where(c => !string.IsNullOrEmpty(c.Name) &&
                                    c.OutputValue != null)
                        .Take(maxLookupListItems)
                        .ToArray();
                }
                catch (Exception exc)
                {
                    new Log("Lookup List").Warn(exc, "Could not run flow for lookup list");
                }
            }


            // Categorized
            foreach (IGrouping<string, ElementRegistration> flowCategory in
                GetAllDataRowLookupFlows()
                    .Where(poss => poss.ExtensionData != null &&
                                   !string.IsNullOrEmpty(poss.GetExtensionData<LookupListExtensionData>().
                                       ConstantListCategoryName))
                    .GroupBy(i => i.GetExtensionData<LookupListExtensionData>().ConstantListCategoryName))
            {
                var catName = flowCategory.Key;
                var list = new List<DataPair>();
                foreach (ElementRegistration registeredFlow in flowCategory)
                {
                    try
                    {
                        Flow flow = FlowEngine.LoadFlowByID(registeredFlow.ComponentRegistrationId, false, true, false);
                        FlowCompletedInstruction res = FlowEngine.StartSyncFlow(flow, new FlowStateData());
                        if (res.ResultData == null || res.ResultData.Length == 0)
                        {
                            continue;
                        }

                        DataPair[] dataPairs = TransformRowToDataPair(res.ResultData[0].
                            OutputValue as DynamicDataRow);
                        if (dataPairs == null || dataPairs.Length == 0)
                        {
                            continue;
                        }

                        foreach (var dataPair in dataPairs)
                        {
                            // Same category and flow prefix as for object flows, applied to each
                            // column pair of the row.
                            dataPair.Name = catName + "." + registeredFlow.Name + "." + dataPair.Name;
                        }

                        list.AddRange(dataPairs);
                    }
                    catch (Exception exc)
                    {
                        new Log("Lookup List").Warn(exc, "Could not run flow for lookup list");
                    }
                }

                list.Sort();
                definitions[flowCategory.Key] = list
                    .Where(c => !string.IsNullOrEmpty(c.Name) &&
                                c.OutputValue != null)
                    .Take(maxLookupListItems)
                    .ToArray();
            }

            // One reference assignment publishes the new dictionary; readers get either the
            // previous one or this one, never a partly built one.
            allValues = definitions;

            // Set after the build finishes, so the next automatic rebuild is due ten minutes after
            // completion, not after the claim made in AllValues.
            nextCheckTime = DateUtilities.FastNow().AddMinutes(10);
        }

        /// <summary>
        /// A null row gives an empty array rather than null, which the callers' length checks then
        /// skip.
        /// </summary>
        private static DataPair[] TransformRowToDataPair(DynamicDataRow dynamicDataRow)
        {
            if (dynamicDataRow == null)
            {
                return new DataPair[] { };
            }

            return dynamicDataRow.GetDataPairs();
        }

        /// <summary>
        /// Reflects over the output's runtime type and makes one pair per data member accessor,
        /// with the member name as the pair name. A member whose value read throws is left out
        /// silently; null output gives an empty array.
        /// </summary>
        private static DataPair[] TransformToDataPair(object outputValue)
        {
            if (outputValue == null)
            {
                return new DataPair[] { };
            }

            List<DataPair> list = new List<DataPair>();

            foreach (DataMemberAccessor dataMemberAccessor in DataUtilities.GetDataMemberAccessorsForClass(
                outputValue.GetType(), true, true, true))
            {
                try
                {
                    list.Add(new DataPair(dataMemberAccessor.Name, dataMemberAccessor.GetValue(outputValue)));
                }
                catch
                {
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// GetConstantDefinitions is called only to trigger a refresh when the cache has expired;
        /// its result is discarded and each key of the current dictionary is paired with a
        /// LookupData whose lookupName is that key.
        /// </summary>
        public static Tuple<string, LookupData>[] GetConstantsObjects()
        {
            GetConstantDefinitions();
            return allValues.Select(v => new Tuple<string, LookupData>(v.Key, new LookupData
            {
                lookupName = v.Key
            })).ToArray();
        }

        #endregion
    }
}
