/*
 * Builds and queries a shared registry of flow-backed merge data factories for text merges.
 * LoadMergeDataFactories walks the text-merge flows folder and its sub-folders under a system user
 * context. It fills the factories array and flowFactoriesTree, which maps each dotted folder path
 * to its child folder names. The static constructor runs it first, and LoadMergeDataFactoriesJob
 * runs it again later. Lookups keep the factories whose Applies accepts the merge and try deeper
 * folders first. GetValue and GetFactoriesDataDescription stop at the first non-null answer, while
 * GetFactoriesDataDescriptions gathers results from every matching factory.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using static TorveNor.Design.Report.Service.DaltaBex;
using TorveNor.Utilities.Data;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;

namespace TorveNor.Design.Text
{
    public static class CompositeMergeDataFactory
    {
        private static Log log = new Log(typeof(CompositeMergeDataFactory));
        private static Object lockObject = new Object();
        /// <summary>
        /// Maps each loaded folder path (the root is the empty string) to the names of its
        /// text-merge sub-folders; GetFactoryCategories walks it to build the category tree.
        /// </summary>
        private static Dictionary<string, string[]> flowFactoriesTree = new Dictionary<string, string[]>();        
        /// <summary>
        /// Replaced as a whole array on each reload, so a reader holding the old reference keeps a
        /// complete set.
        /// </summary>
        private static IMergeDataFactory[] factories;

        static CompositeMergeDataFactory()
        {
            LoadMergeDataFactories();
        }

        internal static void LoadMergeDataFactories()
        {
            // Reloads can come from the static constructor, the Factories getter and queued jobs,
            // and each one rebuilds the shared tree and array, so they are serialised here.
            lock (lockObject)
            {
                // FlowMergeDataFactory's constructor fetches its flow with
                // UserContextHolder.GetCurrent(), so a system context stays registered for the
                // whole load and is unregistered in finally even if loading throws.
                var userContext = new SystemUserContext();
                UserContextHolder.Register(userContext);
                try
                {
                    log.LogDebug(typeof (CompositeMergeDataFactory), "Loading text merge flows.");
                    var factoryList = new List<IMergeDataFactory>();
                    // Starting from an empty dictionary drops entries for folders that no longer
                    // exist.
                    flowFactoriesTree = new Dictionary<string, string[]>();         
                    // The root folder maps to the empty path, so its flows get FolderPath "" and
                    // match any variable path.
                    factoryList.AddRange(LoadFlowFactoriesInFolder(userContext, string.Empty, "SYSTEM/FLOW MANAGEMENT/TEXTMERGE FLOWS FOLDER").Select(f => f as IMergeDataFactory));
                    factories = factoryList.ToArray();
                }
                finally { UserContextHolder.UnRegister(userContext); }
            }
        }

        /// <summary>
        /// Recursively creates a factory for each flow registration in the folder and its
        /// text-merge sub-folders, and records the child names in flowFactoriesTree. Paths are
        /// dotted: the root "" with sub-folder Orders gives "Orders", and its child Lines gives
        /// "Orders.Lines". An exception is logged and the factories gathered so far are returned. A
        /// flow that cannot be found therefore ends the rest of that folder, including its
        /// sub-folders, but not its siblings or its parent.
        /// </summary>
        private static FlowMergeDataFactory[] LoadFlowFactoriesInFolder(AbstractUserContext userContext, string folderPath, string folderId)
        {
            var flowMergeDataFactories = new List<FlowMergeDataFactory>();
            try
            {
                var flowRegistrations = ConfigSerivce.GetByFolderID(userContext, folderId);
                if (flowRegistrations != null && flowRegistrations.Length > 0)
                {
                    var registrations = flowRegistrations.Where(e => e.ElementAttribute.Contains(ElementType.Flow)).ToArray();
                    foreach (var registration in registrations)
                    {
                        flowMergeDataFactories.Add(new FlowMergeDataFactory(registration.ComponentRegistrationId, folderPath));
                    }
                }

                // This is set before sub-folders are listed, so a folder without text-merge
                // sub-folders still appears in the tree as a leaf.
                flowFactoriesTree[folderPath] = new string[0];
                // Only sub-folders whose behavior type is TextMergeFlowsSubFolderBehavior are
                // descended into.
                var folders = FolderService.Instance.GetFoldersByBehaviorType(userContext, folderId, typeof(TextMergeFlowsSubFolderBehavior).FullName);
                if (folders != null && folders.Length > 0)
                {
                    var childFactories = new List<string>();
                    foreach (var folder in folders)
                    {
                        childFactories.Add(folder.EntityName);                        
                        flowMergeDataFactories.AddRange(LoadFlowFactoriesInFolder(userContext,
                            folderPath == string.Empty ? folder.EntityName : folderPath + "." + folder.EntityName,
                            folder.FolderID));
                    }

                    flowFactoriesTree[folderPath] = childFactories.ToArray();
                }
            }
            catch (Exception ex) {
                log.LogError(typeof(CompositeMergeDataFactory), ex);
            }
            return flowMergeDataFactories.ToArray();            
        }

        public static IMergeDataFactory[] Factories
        {
            get
            {
                if (factories == null) LoadMergeDataFactories();
                return factories;
            }
        }

        internal static IEnumerable<IMergeDataFactory> GetFactoriesForTextMerge(AbstractTextMerge textMerge)
        {
            return Factories.Where(mergeDataFactory => mergeDataFactory.Applies(textMerge)).ToArray();
        }

        internal static IEnumerable<FlowMergeDataFactory> GetFlowMergeDataFactories(AbstractTextMerge textMerge)
        {
            var flowFactoryList = new List<FlowMergeDataFactory>();
            foreach (var factory in GetFactoriesForTextMerge(textMerge))
            {
                var flowFactory = factory as FlowMergeDataFactory;
                if (flowFactory != null)
                    flowFactoryList.Add(flowFactory);
            }
            // Longest folder path first, so the deepest matching folder wins: for
            // "Orders.Lines.Total", a factory in "Orders.Lines" (length 12) is tried before one in
            // "Orders" (6), and root factories (0) come last. OrderByDescending is stable, so ties
            // keep load order.
            var flowFactories = flowFactoryList.OrderByDescending(ff => ff.FolderPath.Length);
            return flowFactories;
        }
                
        /// <summary>
        /// Returns true only for a non-null value; exceptions from GetValue still propagate.
        /// </summary>
        public static bool TryGetValue(AbstractTextMerge textMerge, DataPair[] inputData, string path, out object value)
        {
            value = GetValue(textMerge, inputData, path);
            return (value != null);
        }

        /// <summary>
        /// Each candidate runs its flow through GetDataByPath, so one lookup may execute several
        /// flows before one yields a non-null value; null means none did.
        /// </summary>
        public static object GetValue(AbstractTextMerge textMerge, DataPair[] inputData, string path)
        {            
            object value = null;

            foreach (var flowMergeDataFactory in GetFlowMergeDataFactories(textMerge))
            {
                try
                {
                    if (string.IsNullOrEmpty(flowMergeDataFactory.FolderPath) || path.StartsWith(flowMergeDataFactory.FolderPath))
                    {
                        value = flowMergeDataFactory.GetDataByPath(textMerge, inputData, path);
                        if (value != null)
                        {
                            break;
                        }
                    }
                }
                catch(Exception e)
                {
                    log.LogError(typeof(CompositeMergeDataFactory), e, string.Format("Error getting data from factory '{0}' by path '{1}'", flowMergeDataFactory.Name, path));
                    // A failure in any factory ends the search and is rethrown with the factory
                    // name and path, instead of moving on to the next factory.
                    throw new Exception(String.Format("Error getting data from factory '{0}' by path '{1}'", flowMergeDataFactory.Name, path), e);
                }
            }
            return value;            
        }

        /// <summary>
        /// Uses the same candidate order as GetValue but reads only output definitions, so no flow
        /// runs; exceptions are not wrapped.
        /// </summary>
        public static DataDescription GetFactoriesDataDescription(AbstractTextMerge textMerge, string path)
        {
            if (string.IsNullOrEmpty(path)) throw new ArgumentNullException("path");
            DataDescription dataDesc = null;

            foreach (var flowMergeDataFactory in GetFlowMergeDataFactories(textMerge))
            {
                if (string.IsNullOrEmpty(flowMergeDataFactory.FolderPath) || path.StartsWith(flowMergeDataFactory.FolderPath))
                {
                    dataDesc = flowMergeDataFactory.GetDataDefinitionByPath(textMerge, path);
                    if (dataDesc != null)
                    {
                        break;
                    }
                }
            }

            return dataDesc;
        }
        
        /// <summary>
        /// Unlike GetFactoriesDataDescription, this collects from every matching factory, including
        /// all root factories, and concatenates the results without removing duplicates.
        /// </summary>
        public static DataDescription[] GetFactoriesDataDescriptions(AbstractTextMerge textMerge, string path)
        {
            var dataDescs = new List<DataDescription>();
                        
            foreach (var flowMergeDataFactory in GetFlowMergeDataFactories(textMerge))
            {
                if (string.Equals(flowMergeDataFactory.FolderPath, path) || path.StartsWith(flowMergeDataFactory.FolderPath))
                {                    
                    dataDescs.AddRange(flowMergeDataFactory.GetDataDefinitionsByPath(textMerge, path));
                }
            }

            return dataDescs.ToArray();
        }

        /// <summary>
        /// Returns the child categories of path that lead to data. A sub-folder is kept if it has
        /// data descriptions or, recursively, a kept category below it. A path that is not in the
        /// tree gives an empty array.
        /// </summary>
        internal static string[] GetFactoryCategories(AbstractTextMerge textMerge, string path)
        {
            path = path ?? string.Empty;
            if (flowFactoriesTree.ContainsKey(path))
            {
                var subCategories = new List<string>();
                foreach (var category in flowFactoriesTree[path] ?? new string[0])
                {
                    // The recursive call finds the child's entry only if ConcatCategories produces
                    // the same dotted key that LoadFlowFactoriesInFolder stored.
                    var categoryPath = TextMergeVariableTreeHelper.ConcatCategories(new string[] { path, category });
                    var dataDescs = GetFactoriesDataDescriptions(textMerge, categoryPath) ?? new DataDescription[0];
                    var childFactoryCategories = GetFactoryCategories(textMerge, categoryPath);
                    if (childFactoryCategories.Length > 0 || dataDescs.Length > 0) subCategories.Add(category);
                }
                return subCategories.ToArray();
            }
            else return new string[0];
        }
    }
}
