/*
 * Turns a context provider's node hierarchy into a tree of ContextProviderNode results, with one
 * child per category or property node. Category nodes are recursed into with the path extended by
 * the node name. The two walkers differ in where values and validation come from.
 * GetDynamicObjectNodes sorts nodes by name and reads the provider's Target through reflection,
 * while GetContextProviderNode keeps the provider's order and asks the provider itself by path.
 * Both skip null nodes, nodes named ExtensionData and nodes of any other kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using NorbeTix.UI.Forms;
using TorveNor;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;

namespace ZalvoVia.Mvc.Host.Models
{
    public class Helpers
    {
        /// <summary>
        /// Returns an empty string for every model.
        /// </summary>
        public static string GetTypedComponentStyle(object model)
        {
            return string.Empty;
        }
		
		
        public static ContextProviderNode GetDynamicObjectNodes(ReflectionContextProvider provider, string[] path)
        {
			// A null or empty path means the root level; otherwise the path names the category
			// whose children are listed.
			ContextNode[] nodes = (path == null || path.Length == 0) ? provider.GetRootNodes() : provider.GetChildrenNodes(path);
			
			ContextProviderNode result = new ContextProviderNode();
			List<ContextProviderNode> children = new List<ContextProviderNode>();

			if (nodes != null && nodes.Length > 0)
			{
				nodes = nodes.OrderBy(p => p.Name).ToArray();
				
				foreach (ContextNode childNode in nodes)
				{
					if (childNode == null || string.Equals(childNode.Name, "ExtensionData"))
					{
						continue;
					}

					// Example: path {"Address"} and child City give {"Address","City"}; a null
					// path counts as empty and gives {"City"}.
					string[] childnodepath = ( path ?? new string[0] ).Concat(new[] { childNode.Name }).ToArray();

					ContextProviderNode childNodeResult;
					
					if (childNode is ContextCategoryNode)
					{
						childNodeResult = GetDynamicObjectNodes(provider, childnodepath);
					}
					else if (childNode is ContextPropertyNode)
					{
						// Every property node reruns all validation rules on the whole Target and
						// keeps the issues whose ReferenceProperty equals this node's name. The
						// cast requires the provider to be a GeneratorBasedContextProvider at
						// runtime.
						childNodeResult = new ContextProviderNode()
						{
							ValidationIssues = (ValidationEngine.RunRulesOnObject(provider.Target) ?? new ValidationIssue[0]).Where(vi => vi != null && vi.ReferenceProperty == childNode.Name).ToArray(),
							EditorConfigurationValues = ((GeneratorBasedContextProvider)provider).GetEditorConfigurationValue(childnodepath).ToDataPairArray()
						};
						
						// List properties get no Value; the others read the Target's public
						// property with the node's name, which must exist on the Target's type.
						if (!(childNode is ContextListPropertyNode))
						{
							object value = provider.Target.GetType().GetProperty(childNode.Name).GetValue(provider.Target, null);

							childNodeResult.Value = new DataPair("value", value);
						}
					}
					else
					{
						continue;
					}

					// Overwrites the ContextRootNode set by the recursive call, so nested results
					// carry their real category node and only the top result keeps a root node.
					childNodeResult.Node = childNode;
                    children.Add(childNodeResult);
				}
			}
			
			result.Children = children.ToArray();
			result.Node = new ContextRootNode();

			return result;
		}


        public static ContextProviderNode GetContextProviderNode(IContextProvider provider, string[] path, bool? canCancel = null)
        {
            ContextProviderNode result = new ContextProviderNode();
            ContextNode[] nodes = (path == null || path.Length == 0) ? provider.GetRootNodes() : provider.GetChildrenNodes(path);

            List<ContextProviderNode> children = new List<ContextProviderNode>();

            if (nodes != null && nodes.Length > 0)
            {
                foreach (ContextNode childNode in nodes)
                {
                    if (childNode == null || string.Equals(childNode.Name, "ExtensionData"))
                    {
                        continue;
                    }

                    string[] childnodepath = (path ?? new string[0]).Concat(new[] { childNode.Name }).ToArray();

                    ContextProviderNode childNodeResult;

                    if (childNode is ContextCategoryNode)
                    {
                        childNodeResult = GetContextProviderNode(provider, childnodepath);
                    }
                    else if (childNode is ContextPropertyNode)
                    {
                        // Here the validation issues, editor settings and value all come from the
                        // provider by full path rather than through reflection.
                        childNodeResult = new ContextProviderNode()
                        {
                            ValidationIssues = provider.GetInvalidReasons(childnodepath),
                            EditorConfigurationValues = provider.GetEditorConfigurationValue(childnodepath).ToDataPairArray()
                        };

                        if (!(childNode is ContextListPropertyNode))
                        {
                            childNodeResult.Value = new DataPair("value", provider.GetValue(childnodepath));
                        }
                    }
                    else
                    {
                        continue;
                    }

                    childNodeResult.Node = childNode;
                    children.Add(childNodeResult);
                }
            }

            result.Children = children.ToArray();
            result.Node = new ContextRootNode();

            return result;
        }
    }
}
