/*
 * Exposes .NET classes and their methods as toolbox steps under Integration > .Net Libraries.
 * Below that root, the nodes form a namespace path ending in a node marked " (Class)".
 * GetSubCategories turns the path after the two fixed roots into a dotted namespace prefix and
 * returns the permitted classes in it, followed by the next namespace segments.
 * GetStepsInformation rebuilds the full class name from the path and lists its permitted methods.
 * CreateStep splits the resulting "class/method/parameters" id into an InvokeMethodStep. The
 * namespace list is fetched once per factory instance and then reused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.Service.StepFactories
{
    internal class InvokeMethodStepFactory : BaseFlowEntityFactory
    {
        const String ROOT = ".Net Libraries";

        /// <summary>
        /// Filled on the first GetAllNamespaces call and not cleared anywhere in this class, so
        /// later namespace changes are not seen by this instance.
        /// </summary>
        private string[] cachedNamespaces;

        private Log log = new Log("FlowStep");

        public InvokeMethodStepFactory() : base()
        {
        }

        public override string[] GetRootCategories(string flowId, string folderId)
        {
            return new string[] { "Integration" };
        }

        /// <summary>
        /// The suffixes tell class nodes and method labels apart from plain namespace segments in
        /// the tree.
        /// </summary>
        const String CLASS_SUFFIX = " (Class)";
        const String METHOD_SUFFIX = " (Method)";

        public override string[] GetSubCategories(string[] nodes, string flowId, string folderId)
        {
            if (nodes == null) return new String[0];
            if (nodes != null)
            {
                if (nodes.Length == 1 && nodes[0] != "Integration") return new String[0];
                if (nodes.Length >= 2 && nodes[1] != ROOT) return new String[0];
            }

            if (nodes.Length == 1) return new String[] { ROOT };
            // A path ending in a class node is a leaf and has no sub-categories.
            if (nodes.Length > 2 && nodes[nodes.Length - 1].EndsWith(CLASS_SUFFIX)) return new string[0];

            // Drops the Integration and .Net Libraries nodes. For example, [Integration, .Net
            // Libraries, System, IO] leaves [System, IO], which gives the prefix "System.IO",
            // while an empty rest gives "".
            List<String> nodesList = new List<String>(nodes);
            nodesList.RemoveAt(0);
            nodesList.RemoveAt(0);
            nodes = nodesList.ToArray();
            
            String prefix;
            if(nodes.Length != 0) prefix = String.Join(".", nodes);
            else prefix = String.Empty;

            List<String> result = new List<String>();

            log.Debug("getting all available classes for namespace '{0}'", prefix);
            AbstractUserContext context = UserContextHolder.GetCurrent();
            String[] allTypes = ConfigurationStorageService.Instance.GetAvailableClassesForInvokeMethodStep(context, prefix) ?? new string[0];

            foreach (String type in allTypes)
            {
                // Only the last dotted segment is shown, so "System.IO.File" becomes "File
                // (Class)".
                String[] typeNameSplited = type.Split('.');
                if (typeNameSplited.Length != 0) result.Add(typeNameSplited[typeNameSplited.Length - 1] + CLASS_SUFFIX);
            }

            log.Debug("getting all available namespaces");
            // Namespace children follow the classes in the same list.
            result.AddRange(this.GetNamespaceSubParts(prefix));

            return result.ToArray();
        }

        public override FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string folderId)
        {
            if (nodes != null)
            {
                if (nodes.Length == 1 && nodes[0] != "Integration") return new FlowStepToolboxInformation[0];
                if (nodes.Length == 2 && nodes[1] != ROOT) return new FlowStepToolboxInformation[0];
            }

            // Steps exist only under a class node, which needs at least three nodes ending in "
            // (Class)".
            if (nodes == null || nodes.Length < 3 || !nodes[nodes.Length - 1].EndsWith(CLASS_SUFFIX)) return new FlowStepToolboxInformation[0];

            List<String> nodesList = new List<String>(nodes);
            nodesList.RemoveAt(0);
            nodesList.RemoveAt(0);
            nodes = nodesList.ToArray();

            // For example, [System, IO, File (Class)] becomes "System.IO.File (Class)", and
            // removing the suffix gives "System.IO.File".
            String className = String.Join(".", nodes);
            className = className.Remove(className.Length - CLASS_SUFFIX.Length, CLASS_SUFFIX.Length);
            log.Debug("getting methods for class '{0}'", className);

            MethodInfo[] methods =
            ConfigurationStorageService.GetAvailableMethods(
                TypeUtilities.FindTypeByFullName(className, true));
                
            List<FlowStepToolboxInformation> result = new List<FlowStepToolboxInformation>();

            foreach (MethodInfo method in methods)
            {
                var customAttributes = method.GetCustomAttributes<ShapeImageAndColorProviderAttribute>(true) ??
                                       method.DeclaringType.GetCustomAttributes<ShapeImageAndColorProviderAttribute>(true);
                
                // Falls back to the generic flow step image when no attribute supplies one.
                ImageInfo image = customAttributes?.FirstOrDefault()?.Image ?? 
                                  new ImageInfo() {ImageId = "flow step images|general.svg"};
                
                // The label is the MethodInfo text plus " (Method)". The id is
                // class/method/parameter string, which CreateStep splits on '/'. The nodes passed
                // here are the trimmed namespace path, not the full toolbox path.
                result.Add( new FlowStepToolboxInformation(method + METHOD_SUFFIX, nodes, className + "/" + method.Name + "/" + InvokeMethodStep.GetParmString(method))
                {
                    Image = image
                });
            }
            return result.ToArray();
        }

        public override IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo)
        {
            if (!String.IsNullOrEmpty(stepId))
            {
                String[] splited = stepId.Split('/');
                // Ids must have exactly three slash-separated parts. The nodes argument is
                // ignored.
                if (splited.Length != 3) return null;
                return new InvokeMethodStep(splited[0], splited[1], splited[2]);
            }

            return null;
        }

        public override FlowStepToolboxInformation[] SearchSteps(string flowId, string folderId, string searchString, int maxRecords)
        {
            return new FlowStepToolboxInformation[0];
        }

        public override FlowStepToolboxInformation[] GetFavoriteSteps(string flowId, string folderId)
        {
            return new FlowStepToolboxInformation[0];
        }

        String[] GetAllNamespaces()
        {
            if (this.cachedNamespaces == null)
            {
                AbstractUserContext context = UserContextHolder.GetCurrent();
                this.cachedNamespaces = ConfigurationStorageService.Instance.GetAvailableNamespacesForInvokeMethodStep(context) ?? new string[0];
            }

            return this.cachedNamespaces;
        }

        String[] GetNamespacesByPrefix(string prefix)
        {
            // A plain string prefix test, so "Sys" also matches "System". An empty prefix matches
            // every namespace.
            return this.GetAllNamespaces().Where(x => x != null && x.StartsWith(prefix)).ToArray();
        }

        /// <summary>
        /// Returns, for each matching namespace, the first segment after the prefix. With prefix
        /// "System", "System.IO.Compression" yields "IO". Each match adds one entry, so "System.IO"
        /// and "System.IO.Compression" both add "IO".
        /// </summary>
        String[] GetNamespaceSubParts(String prefix)
        {
            List<String> result = new List<String>();
            foreach (String ns in this.GetNamespacesByPrefix(prefix))
            {
                // Requires at least one character beyond "prefix." so a namespace equal to the
                // prefix contributes nothing. With an empty prefix, the namespace must be longer
                // than one character.
                if (ns.Length > prefix.Length + 1)
                {
                    String[] splited;
                    if (prefix.Length == 0) splited = ns.Split('.');    // fix issue with dropping the first part if no prefix 
                    else
                    {
                        // If the namespace does not continue with a dot right after the prefix,
                        // only the prefix length is cut off.
                        int length = ns.StartsWith(prefix + ".") ? prefix.Length + 1 : prefix.Length;
                        splited = ns.Substring(length).Split('.');
                    }

                    if (ns.Length != 0) result.Add(splited[0]);
                }
            }

            return result.ToArray();
        }
    }
}
