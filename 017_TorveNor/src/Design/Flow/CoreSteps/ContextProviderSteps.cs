/*
 * Wraps any object in a context provider registered under a string id, so flow steps can address
 * its values by property path. CreateContextProvider chooses the provider kind from the target's
 * type and returns the id from registration, which the other two methods use to look the provider
 * up. When setting a value fails, the rethrown message lists every valid path, found by a
 * breadth-first walk of the provider's node tree.
 */
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace TorveNor.Design.Flow.CoreSteps
{
    [ShapeImageAndColorProvider((string)null, "flow step images|system.svg")]
    [AutoRegisterMethodsOnClass(true, "System", "Advanced", "Context Providers")]
    public sealed class ContextProviderSteps
    {
        internal static Log log = new Log(typeof(ContextProviderSteps));

        [ExcludeMethodAsDefault]
        public string CreateContextProvider(object target)
        {
            // Dynamic objects get a dedicated provider, and every other target falls back to
            // reflection.
            IContextProvider contextProvider = null;
            if (target is Mapping.DynamicObject)
            {
                contextProvider = new DynamicObjectContextProvider((Mapping.DynamicObject)target);
            }
            else
            {
                contextProvider = new ReflectionContextProvider(target);
            }
            return ContextProviderRegistration.RegisterContext(contextProvider);
        }

        public void SetContextProviderValue(string contextProviderId, string[] propertyPath, object value)
        {
            IContextProvider contextProvider = ContextProviderRegistration.Get(contextProviderId, true, true, false);
            try
            {
                contextProvider.SetValue(propertyPath, value);
            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception, and its message is
                // extended with the valid paths separated by HTML line breaks.
                var sb = new StringBuilder();
                sb.Append(ex.Message);
                sb.Append("<br/>Valid property paths:<br/>");
                sb.Append(string.Join("<br/>", GetContextProviderPropertyPaths(contextProviderId)));
                throw new InvalidOperationException(sb.ToString(), ex);
            }
        }

        public static string[] GetContextProviderPropertyPaths(string contextProviderId)
        {
            IContextProvider contextProvider = ContextProviderRegistration.Get(contextProviderId, true, true, false);
            var ret = new List<string>();
            var queue = new Queue<string[]>();
            // Every root node is queued as a one-element path whatever its node type, and a null
            // root list counts as empty.
            foreach (ContextNode node1 in contextProvider.GetRootNodes() ?? new ContextNode[0])
            {
                queue.Enqueue(new string[] { node1.Name });
            }
            while (queue.Count > 0)
            {
                var path = queue.Dequeue();
                var children = contextProvider.GetChildrenNodes(path);
                foreach (ContextNode child in children ?? new ContextNode[0])
                {
                    // Property nodes are leaves and are recorded, category nodes are queued for
                    // deeper expansion, and any other node kind is skipped. For example, root
                    // "Order" with property "Id" and category "Customer" holding "Name" yields
                    // "Order / Id" and then "Order / Customer / Name".
                    if (child is ContextPropertyNode)
                    {
                        ret.Add(string.Join(" / ", path.Concat(new string[] { child.Name })));
                    }
                    else if (child is ContextCategoryNode)
                    {
                        queue.Enqueue(path.Concat(new string[] { child.Name }).ToArray());
                    }
                }
            }
            return ret.ToArray();
        }
    }
}
