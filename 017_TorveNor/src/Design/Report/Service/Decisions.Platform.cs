/*
 * Routes report-view context calls to the cluster server that owns the context cache. It also
 * keeps an in-process registry of report definitions, defines the cluster message for changed
 * report definitions, and builds one flat "All Filters" property category from several context
 * providers. ForwardCallToRepoViewContextCacheOwnerAttribute pulls the "reportViewContextId"
 * argument out of an intercepted call and passes ownership questions to
 * ReportViewContextCacheOwnerProvider. That provider checks its static owner map first, otherwise
 * asks the remote server over REST, and remembers positive answers. ReportFiltersContextProvider
 * roots its generator tree in ReportFiltersCategoryGenerator, which walks each added provider
 * breadth-first, wraps property nodes and then follows the provider's NodeChanged events to keep
 * those wrappers in step.
 */
using TorveNor.AOP;
using TorveNor.Utilities;
using TorveNor.CacheOwnerProviders;
using TorveNor.Utilities.RESTServices;
using TorveNor.ServiceLayer.Services.PeerCache;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.Design.Report.Service;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities.Data;
using System.Runtime.Serialization;
using TorveNor.Design.Properties;
using System.Diagnostics;
using TorveNor.Design.Properties.Internal;

namespace TorveNor.Design.Report.Service{
	public class ReportViewContextCacheOwnerProvider : BaseCacheOwnerProvider{
        /// <summary>
        /// Maps a cache key to the IP address of the server known to own it; static, so shared by
        /// every provider instance, and filled only by IsOwner after a positive remote answer.
        /// </summary>
        internal static SyncDictionary<string, string> reportViewContextCacheOwner = new SyncDictionary<string, string>();

        /// <summary>
        /// One REST client per portal base URL, created on first use in GetReportViewServiceClient
        /// and reused for every later call to that server.
        /// </summary>
        private static SyncDictionary<string, ReportViewServiceClient> formServiceClientCache = new SyncDictionary<string, ReportViewServiceClient>(); 

        /// <summary>
        /// A cached match answers true without a network call; otherwise the server's portal is
        /// asked remotely. A negative answer is not stored, so the next call for the same key asks
        /// again.
        /// </summary>
        protected override bool IsOwner(PlatformServer server, string cacheKey)
        {
            
            // Both conditions are needed: a key cached against a different server's IP falls
            // through to the remote query instead of returning false.
            if (reportViewContextCacheOwner.ContainsKey(cacheKey) && reportViewContextCacheOwner[cacheKey] == server.IpAddress)
            {
                return true;
            }

            var client = GetReportViewServiceClient(NotifyClusterHelper.GetServerPortalBaseURL(server));
            var result = client.IsReportViewContextCacheOwner(UserContextHolder.GetCurrent(),cacheKey);

            if (result)
            {
                // Overwrites any earlier owner recorded for this key, so ownership that moved to
                // this server replaces the old entry.
                reportViewContextCacheOwner[cacheKey] = server.IpAddress;
            }
            return result;
        }

	    /// <summary>
	    /// The base class uses this proxy to forward the call; it is the same cached client that
	    /// IsOwner queries.
	    /// </summary>
	    protected override BaseRestService GetClientServiceProxy(PlatformServer server)
	    {
            return GetReportViewServiceClient(NotifyClusterHelper.GetServerPortalBaseURL(server));
	    }

	    private static ReportViewServiceClient GetReportViewServiceClient(string portalBaseUrl)
	    {
	        // The client for a URL is built only on the first request; later calls get the same
	        // instance from the static cache.
	        if (!formServiceClientCache.ContainsKey(portalBaseUrl))
	        {
	            formServiceClientCache.Add(portalBaseUrl, new ReportViewServiceClient(portalBaseUrl));
	        }

            return formServiceClientCache[portalBaseUrl];
	    }
	}

    /// <summary>
    /// Aspect attribute that finds the report view context id among the intercepted method's
    /// arguments and lets the base class decide, through the owner provider, whether the call runs
    /// here or is forwarded; the constructor flag is stored for the base class.
    /// </summary>
    public class ForwardCallToRepoViewContextCacheOwnerAttribute : BaseCheckCacheOwnerAttribute
    {
        /// <summary>
        /// Must match the intercepted method's parameter name exactly; a method without such a
        /// parameter yields a null cache key.
        /// </summary>
        private const string REPORT_VIEW_CONTEXT_ID = "reportViewContextId";
        ReportViewContextCacheOwnerProvider provider;

        public ForwardCallToRepoViewContextCacheOwnerAttribute(bool throwErrorWhenOwnerNotFound = true)
        {
            this.ThrowErrorWhenOwnerNotFound = throwErrorWhenOwnerNotFound;
        }

        /// <summary>
        /// The context counts as present on this server when ReportViewContextStorage returns a
        /// non-null entry for the id.
        /// </summary>
        protected override bool IsCacheOwnerPresent(string reportViewContextId)
        {
            return ReportViewContextStorage.GetById(reportViewContextId) != null;
        }

        protected override string GetCacheKey(AspectMethodAttribute.BeforeInvokeData beforeInvokeData)
        {
            // The pattern match both finds the parameter and rules out a missing one; a value that
            // is not a string, or is null or empty, yields null.
            if (beforeInvokeData.Parms.FirstOrDefault(s => s.Name == REPORT_VIEW_CONTEXT_ID) is AspectParameter reportViewContextIdParameter && !string.IsNullOrEmpty(reportViewContextIdParameter.Value as string))
            {
                return reportViewContextIdParameter.Value as string;
            }
            return null;
        }

        /// <summary>
        /// Created once per attribute instance on first access; the owner map it consults is
        /// static, so all instances share the ownership answers.
        /// </summary>
        protected override BaseCacheOwnerProvider CacheOwnerProvider
        {
            get
            {
                if (provider == null)
                {
                    provider = new ReportViewContextCacheOwnerProvider();
                }

                return provider;
            }
        }
    }

    /// <summary>
    /// Lazily resolved process-wide values: the configuration storage service from ServicesHolder
    /// and the id of the Components system folder.
    /// </summary>
    public static class DaltaBex
    {
        private static IConfigurationStorageService configSerivce;

        private static string systemFolderID;
        public static IConfigurationStorageService ConfigSerivce
        {
            [DebuggerStepThrough]
            get
            {
                // Resolved on first access only; if ServicesHolder returns null the field stays
                // null and the lookup repeats on the next access.
                if (configSerivce == null)
                {

                    configSerivce =
                        ServicesHolder.GetService<IConfigurationStorageService>();
                }

                return configSerivce;
            }
        }

        public static string SystemFolderID
        {
            get
            {
                // A null or empty result leaves the field unset, so the lookup runs again next
                // time. The first caller's user context is used, and the id is then reused for
                // every caller.
                if (string.IsNullOrEmpty(systemFolderID))
                {
                    systemFolderID = FolderService.Instance.GetSystemFolderID(UserContextHolder.GetCurrent(), TorveNor.ServiceLayer.Services.Folder.SystemFolder.Components);
                }

                return systemFolderID;
            }
        }
    }

    /// <summary>
    /// Holds ReportDefinition objects in a SharedContentCache named "InMemoryRegCache". Ids are
    /// context ids from ContextProviderRegistration with the "RD_" prefix, which lets
    /// IsInMemoryRegId tell them from other context ids.
    /// </summary>
    public static class InMemoryRegistration
    {
        private static SharedContentCache<ReportDefinition> registration = new SharedContentCache<ReportDefinition>("InMemoryRegCache") { CacheType = SharedCacheType.Active};
        private const string PREFIX = "RD_";

        public static event ObjectEdited ObjectEdited;

        private static string PrependPrefix(string contextId)
        {
            return PREFIX + contextId;
        }

        /// <summary>
        /// Example: "RD_abc" gives true and "abc" gives false; a null id throws from StartsWith.
        /// </summary>
        public static bool IsInMemoryRegId(string reportContextId)
        {
            return reportContextId.StartsWith(PREFIX);
        }

        /// <summary>
        /// Registers a reflection context provider over the target, then stores the target under
        /// the prefixed id; returns null when TryAdd refuses the id.
        /// </summary>
        public static string AddObjectToRegistration(ReportDefinition target)
        {
            var id = PrependPrefix(ContextProviderRegistration.RegisterContext(new ReflectionContextProvider(target)));
            if(id !=null && registration.TryAdd(id, target))
                return id;
            return null;

        }

        /// <summary>
        /// Variant for callers that need the registration to exist: throws instead of returning
        /// null.
        /// </summary>
        public static ReportDefinition GetObjectFromRegistrationSafe(string objectContextID)
        {
            var val = GetObjectFromRegistration(objectContextID);
            if (val == null)
            {
                throw new InvalidOperationException($"Object registration for id='{objectContextID}' not found.");
            }
            return val;
        }

        public static ReportDefinition GetObjectFromRegistration(string objectContextID)
        {
            ReportDefinition val = null;
            if (registration.TryGetValue(objectContextID, out val))
            {
                return val;
            }
            return null;
        }

        /// <summary>
        /// Returns the runtime type of the stored definition, which may be a subclass of
        /// ReportDefinition.
        /// </summary>
        public static Type GetTypeFromRegistration(string objectContextID)
        {
            ReportDefinition val = null;
            if (registration.TryGetValue(objectContextID, out val))
            {
                return val.GetType();
            }
            return null;
        }

        /// <summary>
        /// Reverse lookup by value: scans the values, then a snapshot of the entries, so cost grows
        /// with the number of registrations; if the object is stored under several ids, the first
        /// one enumerated is returned.
        /// </summary>
        public static string GetRegistrationID(ReportDefinition @object)
        {
            if (registration.Values.Contains(@object))
            {
                return registration.ToArray().FirstOrDefault(r => r.Value == @object).Key;
            }
            return null;
        }

        public static void Remove(string objectContextID)
        {
            registration.Remove(objectContextID);
        }

        /// <summary>
        /// Removes only the one id that GetRegistrationID finds; any other ids for the same object
        /// stay registered.
        /// </summary>
        public static void RemoveValue(ReportDefinition value)
        {
            if (registration.Values.Contains(value))
            {
                var regKey = GetRegistrationID(value);
                if (regKey != null)
                {
                    registration.Remove(regKey);
                }
            }
        }
    }

    /// <summary>
    /// Cluster event raised when a report definition changes; the DataContract marks ReportId and
    /// ReportContextId as the serialized fields.
    /// </summary>
    [DataContract]
    public class ReportDefinitionChangedMessage : IMergeableEvent, IPlatformEvent
    {
        public ReportDefinitionChangedMessage()
        {

        }

        [DataMember]
        public string ReportId { get; set; }

        [DataMember]
        public string ReportContextId { get; set; }

        /// <summary>
        /// Two pending messages merge when they name the same ReportId; since MergeInto changes
        /// nothing, the event merged into keeps its own ReportContextId.
        /// </summary>
        public bool CanMergeInto(IMergeableEvent ev)
        {
            return ev is ReportDefinitionChangedMessage && (ev as ReportDefinitionChangedMessage).ReportId == ReportId;
        }

        public void MergeInto(IMergeableEvent ev)
        {
            //Dont need to do anything
        }

        /// <summary>
        /// Id under which report context change events are identified; a static field rather than a
        /// constant, so it can be reassigned.
        /// </summary>
        public static string ReportContextChangeEventId = "ReportContextEvent";
    }

    /// <summary>
    /// Context provider whose root generator gathers filter properties from several wrapped
    /// providers; the cancel, commit and edit-complete calls are passed on to each non-null inner
    /// provider.
    /// </summary>
    internal sealed class ReportFiltersContextProvider : GeneratorBasedContextProvider {
        ReportFiltersCategoryGenerator root;
        internal ReportFiltersContextProvider() {
            this.RootGenerator = root = new ReportFiltersCategoryGenerator();
        }
        /// <summary>
        /// Async as soon as any inner provider is async; false when there are none.
        /// </summary>
        public override bool IsAsync { get { return root.InnerProviders.Any((x) => x != null && x.IsAsync); } }
        public bool CompleteWrappedContexts { get; set; }
        /// <summary>
        /// Base completion always runs; inner providers are completed only when
        /// CompleteWrappedContexts is set.
        /// </summary>
        protected override void InternalEditComplete(EditCompleteType completeType) {
            base.InternalEditComplete(completeType);
            if (CompleteWrappedContexts)
                foreach (IContextProvider provider in root.InnerProviders)
                    if (provider != null) provider.EditComplete(completeType);
        }
        public override bool CanCancel() {
            // True for an empty provider list; a null entry makes the result false.
            return root.InnerProviders.All((x) => x != null && x.CanCancel());
        }
        /// <summary>
        /// Cancel and CommitChanges loop over the array copy from InnerProviders, so changes to the
        /// list during the loop do not affect it.
        /// </summary>
        public override void Cancel() {
            foreach(IContextProvider provider in root.InnerProviders) {
                if(provider != null)
                    provider.Cancel();
            }
        }
        public override void CommitChanges() {
            foreach(IContextProvider provider in root.InnerProviders) {
                if(provider != null)
                    provider.CommitChanges();
            }
        }
        internal void AddProvider(FilteredContextProvider provider) {
            this.root.AddProvider(provider);
        }
        public Dictionary<string, TorveNor.Design.Properties.Internal.IPropertyGenerator> FilterProperties {
            get { return root.FilterPropeties; }
        }
        /// <summary>
        /// Keyed like the generator's properties, "&lt;ContextID&gt;.&lt;path joined by dots&gt;".
        /// </summary>
        public Dictionary<string, IReportFilter> FilterTargets { get { return root.FilterTargets; } }
    }

    internal sealed class ReportFiltersCategoryGenerator : GenericCategoryGenerator {
        static Log log = new Log("Designers");
        /// <summary>
        /// Next base sort index to hand out; each new provider ContextID reserves a block of 10000
        /// in CreateProperty.
        /// </summary>
        int startIndex;
        public List<IContextProvider> providers = new List<IContextProvider>();
        Dictionary<string, int> startIndexes = new Dictionary<string, int>();
        Dictionary<string, TorveNor.Design.Properties.Internal.IPropertyGenerator> properties = new Dictionary<string, TorveNor.Design.Properties.Internal.IPropertyGenerator>();
        Dictionary<string, IReportFilter> filterTargets = new Dictionary<string, IReportFilter>();
        public ReportFiltersCategoryGenerator() : base(string.Empty) { }
        internal IContextProvider[] InnerProviders {
            get { return this.providers.ToArray(); }
        }
        internal Dictionary<string, TorveNor.Design.Properties.Internal.IPropertyGenerator> FilterPropeties {
            get { return this.properties; }
        }
        internal Dictionary<string, IReportFilter> FilterTargets {
            get { return this.filterTargets; }
        }
        protected override void Dispose(bool disposing) { }
        /// <summary>
        /// Example: ContextID "ctx1" with path {"Filter","Name"} gives "ctx1.Filter.Name"; a null
        /// path gives "ctx1.".
        /// </summary>
        string GetKey(IContextProvider provider, string[] path) {
            return string.Format("{0}.{1}", provider.ContextID, string.Join(".", path ?? new string[0]));
        }
        /// <summary>
        /// Breadth-first walk from the root path: category nodes queue their child paths and
        /// property nodes are added directly, so every property lands in the single "All Filters"
        /// category whatever its depth. An exception at one path is logged, that branch is skipped,
        /// and the rest of the queue is still processed.
        /// </summary>
        internal void AddProvider(IContextProvider provider) {
            if(provider == null) throw new ArgumentNullException("provider");
            Queue<string[]> queue = new Queue<string[]>();
            queue.Enqueue(new string[0]);
            while(queue.Count > 0) {
                string[] path = queue.Dequeue();
                try {
                    ContextNode[] nodes = path == null || path.Length == 0 ? provider.GetRootNodes() : provider.GetChildrenNodes(path);
                    if(nodes == null || nodes.Length == 0) continue;
                    foreach(ContextNode node in nodes) {
                        string[] nodePath = (path ?? new string[0]).Concat(new string[] { node.Name }).ToArray();
                        GenericCategoryGenerator catGen = this.EnsureGenericCategory(new string[] { "All Filters" }, 0, null);
                        if(node is ContextCategoryNode) queue.Enqueue(nodePath);
                        else if(node is ContextPropertyNode) AddProperty(provider, (ContextPropertyNode)node, nodePath, catGen);
                    }
                }
                catch(Exception ex) {                        
                    log.Info(ex, "Could not add provider context");
                }
            }
            // Subscribing and adding to providers happen after the walk; OnProviderNodeChanged
            // ignores any sender not yet in providers.
            provider.NodeChanged += OnProviderNodeChanged;
            this.providers.Add(provider);
        }
        void AddProperty(IContextProvider provider, ContextPropertyNode node, string[] nodePath, GenericCategoryGenerator category) {
            string key = GetKey(provider, nodePath);
            // For a duplicate key the first generator is kept and the later node is ignored.
            if(this.properties.ContainsKey(key)) return;
            TorveNor.Design.Properties.Internal.IPropertyGenerator propGen = CreateProperty(provider, nodePath, node, key);
            if(propGen != null) {
                this.properties[key] = propGen;
                this.filterTargets[key] = GetFilterTarget(provider, nodePath);
                category.AddGenerator(propGen);
            }
        }
        /// <summary>
        /// The target is the object behind a reflection provider, after unwrapping one
        /// FilteredContextProvider layer, so every path of one provider maps to the same target; an
        /// empty path or any other provider type gives null.
        /// </summary>
        IReportFilter GetFilterTarget(IContextProvider provider, string[] nodePath) {
            if(nodePath == null || nodePath.Length == 0) return null;
            if(provider is FilteredContextProvider)
                provider = ((FilteredContextProvider)provider).WrappedContext;
            if(!(provider is ReflectionContextProvider)) return null;
            object target = ((ReflectionContextProvider)provider).Target;
            return target as IReportFilter;
        }
        /// <summary>
        /// Sort index is the provider's block start plus the node Index. Example: the first
        /// provider gets block 0 and the second 10000, so node Index 3 of the second becomes 10003,
        /// keeping each provider's properties grouped while indexes stay under 10000.
        /// </summary>
        internal TorveNor.Design.Properties.Internal.IPropertyGenerator CreateProperty(IContextProvider targetProvider, string[] targetPath, ContextPropertyNode targetNode, string overridePropertyName = null) {
            string realPath = TorveNor.Design.Report.Service.Utils.ReportHelper.GetRuntimeEditableName(targetProvider, targetPath);
            if(!this.startIndexes.ContainsKey(targetProvider.ContextID)) {
                this.startIndexes[targetProvider.ContextID] = this.startIndex;
                this.startIndex += 10000;
            }
            var gen = new WrapperPropertyGenerator(
                targetProvider,
                targetPath,
                targetNode,
                realPath,
                overridePropertyName,
                this.startIndexes[targetProvider.ContextID] + targetNode.Index
            );
            return gen;
        }
        /// <summary>
        /// Keeps the generators in step with changes the provider reports after AddProvider.
        /// </summary>
        void OnProviderNodeChanged(IContextProvider sender, ContextProviderEventArgs args) {
            if(!this.providers.Contains(sender)) return;
            if(args.EventType == ContextProviderEventType.Add) {
                if(args.Node is ContextPropertyNode) {
                    GenericCategoryGenerator catGen = this.EnsureGenericCategory(new string[] { "All Filters" }, 0, null);
                    this.AddProperty(sender, (ContextPropertyNode)args.Node, args.Path, catGen);
                }
            }
            else if(args.EventType == ContextProviderEventType.Delete) {
                if(args.Node is ContextPropertyNode) {
                    // Drops the property's generator from the properties map and from its parent
                    // category.
                    string key = GetKey(sender, args.Path ?? new string[0]);
                    if(this.properties.ContainsKey(key)) {
                        TorveNor.Design.Properties.Internal.IPropertyGenerator gen = this.properties[key];
                        this.properties.Remove(key);
                        if(gen.Parent != null && gen.Parent is GenericCategoryGenerator) {
                            ((GenericCategoryGenerator)gen.Parent).RemoveGenerator(gen);
                        }
                    }
                }
                else if(args.Node is ContextCategoryNode) {
                    // Removes every property under the deleted category: deleting "Filter" removes
                    // "ctx1.Filter.Name" but not "ctx1.FilterX.Name", because of the trailing dot.
                    string prefix = GetKey(sender, args.Path) + ".";
                    foreach(string key in this.properties.Keys.ToArray()) {
                        if(!key.StartsWith(prefix)) continue;
                        TorveNor.Design.Properties.Internal.IPropertyGenerator gen = this.properties[key];
                        this.properties.Remove(key);
                        if(gen.Parent != null && gen.Parent is GenericCategoryGenerator) {
                            ((GenericCategoryGenerator)gen.Parent).RemoveGenerator(gen);
                        }
                    }
                }
            }
            else if(args.EventType == ContextProviderEventType.Update) {
                // An update rebuilds nothing; it raises a structure change for the existing
                // generator so listeners refresh it.
                string key = GetKey(sender, args.Path);
                if(this.properties.ContainsKey(key)) {
                    TorveNor.Design.Properties.Internal.IPropertyGenerator gen = this.properties[key];
                    if(gen != null) {
                        this.OnStructureChanged(new CategoryGeneratorEventArgs(gen, ContextProviderEventType.Update));
                    }
                }
            }
            else throw new InvalidOperationException("Unknown context provider event type.");
        }
    }
}
