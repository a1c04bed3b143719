/*
 * Supplies the flow designer's toolbox with steps for external entity types. It collects public
 * IExternalPlatformEntity types that have a BaseExternalPlatformEntityFetcher and arranges them
 * into a category tree from each fetcher's GetStepCategory path. For each type it lists Get, Get
 * All, Save, Delete, Exists and Validate entries according to the fetcher's Can* checks. Each
 * entry carries a step ID of the form prefix|last node plus the target type name, which CreateStep
 * turns back into the matching step class. The tree and the path-to-type map are cached per
 * instance and rebuilt when DataCaches.UnloadedAssemblyCount changes.
 */
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TorveNor.ServiceLayer
{
    public class ExternalEntityStepFactory : BaseFlowEntityFactory
    {
        /// <summary>
        /// Every prefix begins with EXTERNAL:, which CreateStep tests first. CreateStep matches
        /// prefixes with StartsWith, so the text after the '|' does not affect which step is built.
        /// </summary>
        public static string GET_ID = "EXTERNAL:GETSTEP";
        public static string GET_ALL = "EXTERNAL:GETALL";
        public static string SAVE_STEP = "EXTERNAL:SAVESTEP";
        public static string DELETE_STEP = "EXTERNAL:DELETESTEP";
        public static string EXISTS_STEP = "EXTERNAL:EXISTSSTEP";
        public static string VALIDATE_STEP = "EXTERNAL:VALIDATESTEP";


        const string SUB = "User Defined Types";
        const string ROOT = "External Entities";

        /// <summary>
        /// Root level of the cached category tree. generation holds the UnloadedAssemblyCount value
        /// from when the tree was built.
        /// </summary>
        private List<TypeTree> nodes;
        private int generation = 0;
        /// <summary>
        /// dictGeneration does the same job for nodesToTypes, so the tree and the map are
        /// invalidated independently.
        /// </summary>
        private int dictGeneration = 0;

        private ConcurrentDictionary<string, Type> nodesToTypes;

        /// <summary>
        /// Joins the path with '&gt;' and looks it up in a map built from every external entity's
        /// category path; for example, ["A","B"] becomes the key "A&gt;B". A path that stops at an
        /// intermediate category, or is unknown, returns null. When two types share a path, the one
        /// later in GetExternalEntities wins.
        /// </summary>
        internal Type GetTypeFromNodes(string[] nodes)
        {
            string node = string.Join(">", nodes);
            Type toret = null;
            if (nodesToTypes != null && dictGeneration == DataCaches.UnloadedAssemblyCount)
            {
                nodesToTypes.TryGetValue(node, out toret);
                return toret;
            }
            dictGeneration = DataCaches.UnloadedAssemblyCount;
            nodesToTypes = new ConcurrentDictionary<string, Type>();
            foreach (Type currentType in GetExternalEntities())
            {
                BaseExternalPlatformEntityFetcher fetcher = PlatformEntityFetcher.Instance.GetObject(currentType) as BaseExternalPlatformEntityFetcher;
                if (fetcher != null)
                {
                    nodesToTypes[string.Join(">", fetcher.GetStepCategory(currentType))] = currentType;
                }
            }
            nodesToTypes.TryGetValue(node, out toret);
            return toret;
        }

        /// <summary>
        /// Walks each type's category path and reuses an existing node with the same name at each
        /// level; for example, paths [A,B] and [A,C] give one root A with children B and C. Once
        /// the cache is built, the types argument is ignored until the assembly count changes. The
        /// returned array is a copy of the root list, but the nodes themselves are shared.
        /// </summary>
        internal TypeTree[] GetTree(Type[] types)
        {
            if (nodes != null && generation == DataCaches.UnloadedAssemblyCount)
                return nodes.ToArray();
            generation = DataCaches.UnloadedAssemblyCount;
            nodes = new List<TypeTree>();
            foreach (Type currentType in types)
            {
                BaseExternalPlatformEntityFetcher fetcher = PlatformEntityFetcher.Instance.GetObject(currentType) as BaseExternalPlatformEntityFetcher;
                if (fetcher != null)
                {
                    TypeTree lastNode = null;
                    string[] cats = fetcher.GetStepCategory(currentType);
                    for (int i = 0; i < cats.Length; i++)
                    {
                        string currentCat = cats[i];
                        if (lastNode == null)
                        {
                            //root
                            lastNode = nodes.FirstOrDefault(n => n.Node == currentCat);
                            if(lastNode == null)
                            {
                                lastNode = new TypeTree(currentCat);
                                nodes.Add(lastNode);
                            }
                        }
                        else
                        {
                            TypeTree find = lastNode.SubNodes.FirstOrDefault(sub => sub.Node == currentCat);
                            if (find != null)
                            {
                                lastNode = find;
                            }
                            else
                            {
                                find = new TypeTree(currentCat);
                                lastNode.SubNodes.Add(find);
                                lastNode = find;
                            }
                        }
                    }
                }
            }
            return nodes.ToArray();
        }

        public Type[] GetExternalEntities()
        {
            // Scans all public IExternalPlatformEntity types on every call and keeps only those
            // whose fetcher is a BaseExternalPlatformEntityFetcher.
            Type[] types = TypeUtilities.FindAllPublicTypes(typeof(IExternalPlatformEntity), true, false);
            List<Type> toReturn = new List<Type>();
            foreach (var item in types)
            {
                BaseExternalPlatformEntityFetcher fetcher = PlatformEntityFetcher.Instance.GetObject(item) as BaseExternalPlatformEntityFetcher;
                if(fetcher != null)
                {
                    toReturn.Add(item);
                }
            }
            return toReturn.ToArray();
        }

        public override string[] GetRootCategories(string flowId, string folderId)
        {
            // flowId and folderId are ignored. Roots are the same for every flow and folder.
            return GetTree(GetExternalEntities()).Select(t => t.Node).ToArray();
        }

        /// <summary>
        /// Follows the path from the root one segment at a time. Any segment with no matching node
        /// yields an empty array. Example: ["A"] on the tree above returns ["B","C"].
        /// </summary>
        public override string[] GetSubCategories(string[] nodes, string flowId, string folderId)
        {
            if (nodes == null || nodes.Length == 0)
                return new string[0];

            TypeTree[] tree = GetTree(GetExternalEntities());
            TypeTree nodeHolder = null;
            foreach (var node in nodes)
            {
                if (nodeHolder == null)
                {
                    nodeHolder = tree.FirstOrDefault(n => n.Node == node);
                    if (nodeHolder == null)
                        return new string[0];
                }
                else
                {
                    nodeHolder = nodeHolder.SubNodes.FirstOrDefault(sub => sub.Node == node);
                    if (nodeHolder == null)
                        return new string[0];
                }
            }
            return nodeHolder.SubNodes.Select(toReturn => toReturn.Node).ToArray();
        }

        /// <summary>
        /// Only a path that resolves to a type yields steps, so intermediate categories show none.
        /// Each label uses the text after the last '.' in the final segment, while the step ID
        /// keeps the whole segment. Example: the final segment 'Sales.Order' gives the label 'Get
        /// [Order]' and the ID 'EXTERNAL:GETSTEP|Sales.Order'.
        /// </summary>
        public override FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string folderId)
        {
            if (nodes == null || nodes.Length == 0)
                return new FlowStepToolboxInformation[0];

            // An unknown root category is rejected before the path-to-type map is consulted.
            if (GetTree(GetExternalEntities()).FirstOrDefault(n => n.Node == nodes[0]) == null)
                return new FlowStepToolboxInformation[0];
            Type type = GetTypeFromNodes(nodes);
            if (type == null)
                return new FlowStepToolboxInformation[0];
            List<FlowStepToolboxInformation> toret = new List<FlowStepToolboxInformation>();
            BaseExternalPlatformEntityFetcher fetcher = PlatformEntityFetcher.Instance.GetObject(type) as BaseExternalPlatformEntityFetcher;
            if(fetcher != null)
            {
                // Entries always appear in the order Get, Get All, Save, Delete, Exists, Validate,
                // each only if the fetcher reports that capability.
                if(fetcher.CanFetchById(type))
                {
                    toret.Add(new FlowStepToolboxInformation("Get [" + nodes.LastOrDefault().Split('.').LastOrDefault() + "]", new string[0], GET_ID + "|" + nodes.LastOrDefault()) { AdditionalData = new StepCreationInfo() { TargetTypeName = type.FullName, DefaultName = "Get [" + nodes.LastOrDefault().Split('.').LastOrDefault() + "]" } });
                }
                if (fetcher.CanFetchAll(type))
                {
                    toret.Add(new FlowStepToolboxInformation("Get All [" + nodes.LastOrDefault().Split('.').LastOrDefault() + "]", new string[0], GET_ALL + "|" + nodes.LastOrDefault()) { AdditionalData = new StepCreationInfo() { TargetTypeName = type.FullName, DefaultName = "Get All [" + nodes.LastOrDefault().Split('.').LastOrDefault() + "]" } });
                }
                if (fetcher.CanStore(type))
                {
                    toret.Add(new FlowStepToolboxInformation("Save [" + nodes.LastOrDefault().Split('.').LastOrDefault() + "]", new string[0], SAVE_STEP + "|" + nodes.LastOrDefault()) { AdditionalData = new StepCreationInfo() { TargetTypeName = type.FullName, DefaultName = "Save [" + nodes.LastOrDefault().Split('.').LastOrDefault() + "]" } });
                }
                if (fetcher.CanDelete(type))
                {
                    toret.Add(new FlowStepToolboxInformation("Delete [" + nodes.LastOrDefault().Split('.').LastOrDefault() + "]", new string[0], DELETE_STEP + "|" + nodes.LastOrDefault()) { AdditionalData = new StepCreationInfo() { TargetTypeName = type.FullName, DefaultName = "Delete [" + nodes.LastOrDefault().Split('.').LastOrDefault() + "]" } });
                }
                if(fetcher.CanCallExists(type))
                {
                    toret.Add(new FlowStepToolboxInformation("Exists [" + nodes.LastOrDefault().Split('.').LastOrDefault() + "]", new string[0], EXISTS_STEP + "|" + nodes.LastOrDefault()) { AdditionalData = new StepCreationInfo() { TargetTypeName = type.FullName, DefaultName = "Exists [" + nodes.LastOrDefault().Split('.').LastOrDefault() + "]" } });
                }
                if(fetcher.CanValidate(type))
                {
                    toret.Add(new FlowStepToolboxInformation("Validate [" + nodes.LastOrDefault().Split('.').LastOrDefault() + "]", new string[0], VALIDATE_STEP + "|" + nodes.LastOrDefault()) { AdditionalData = new StepCreationInfo() { TargetTypeName = type.FullName, DefaultName = "Validate [" + nodes.LastOrDefault().Split('.').LastOrDefault() + "]" } });
                }
            }
            return toret.ToArray();
        }

        /// <summary>
        /// The target type comes from additionalInfo.TargetTypeName, not from nodes or the ID
        /// suffix. The method returns null when the ID lacks the EXTERNAL: prefix, the type name is
        /// missing or cannot be resolved, or no known prefix matches.
        /// </summary>
        public override IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo)
        {
            if (stepId.StartsWith("EXTERNAL:"))
            {
                if (additionalInfo == null || String.IsNullOrEmpty(additionalInfo.TargetTypeName))
                    return null;
                Type type = TypeUtilities.FindTypeByFullName(additionalInfo.TargetTypeName, true);
                if (type == null)
                    return null;

                if (stepId.StartsWith(GET_ID))
                    return new GetExternalEntityStep(type);
                else if (stepId.StartsWith(GET_ALL))
                    return new GetAllExternalEntityStep(type);
                else if (stepId.StartsWith(SAVE_STEP))
                    return new SaveExternalEntityStep(type);
                else if (stepId.StartsWith(DELETE_STEP))
                    return new DeleteExternalEntityStep(type);
                else if (stepId.StartsWith(EXISTS_STEP))
                    return new ExternalEntityExistsStep(type);
                else if (stepId.StartsWith(VALIDATE_STEP))
                    return new ValidateExternalEntityStep(type);
            }
            return null;
        }

        /// <summary>
        /// This factory offers no search results and no favorites; steps are reached only through
        /// the category tree.
        /// </summary>
        public override FlowStepToolboxInformation[] SearchSteps(string flowId, string folderId, string searchString, int maxRecords)
        {
            return new FlowStepToolboxInformation[0];
        }

        public override FlowStepToolboxInformation[] GetFavoriteSteps(string flowId, string folderId)
        {
            return new FlowStepToolboxInformation[0];
        }
    }

    /// <summary>
    /// A named category node with its child nodes. It holds no type, so types are resolved
    /// separately from the joined path.
    /// </summary>
    internal class TypeTree
    {
        private string node;
        private List<TypeTree> subNodes = new List<TypeTree>();

        public TypeTree(string node)
        {
            this.node = node;
        }

        public string Node { get => node; set => node = value; }
        public List<TypeTree> SubNodes { get => subNodes; }
    }
}
