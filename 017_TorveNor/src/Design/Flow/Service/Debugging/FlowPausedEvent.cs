using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.Service.Debugging
{
    /// <summary>
    /// A debugged flow pauses with its data open for editing in a context; on resume the edited
    /// data is read back from that context.
    /// </summary>
    public class FlowPausedEvent
    {
        /// <summary>
        /// The values of the context's top-level properties, as flow data. Categories are walked
        /// into, so a property keeps its own name whatever category shows it.
        /// </summary>
        public static FlowStateData GetFlowStateDataFromContext(string contextId)
        {
            IContextProvider provider = ContextProviderRegistration.Get(contextId, true);
            List<DataPair> values = new List<DataPair>();
            AddValues(provider, new string[0], provider.GetRootNodes(), values);
            return new FlowStateData(values.ToArray());
        }

        private static void AddValues(IContextProvider provider, string[] path, ContextNode[] nodes, List<DataPair> values)
        {
            foreach (ContextNode node in nodes ?? new ContextNode[0])
            {
                string[] nodePath = path.Concat(new[] { node.Name }).ToArray();
                if (node is ContextCategoryNode)
                {
                    AddValues(provider, nodePath, provider.GetChildrenNodes(nodePath), values);
                }
                else if (node is ContextPropertyNode)
                {
                    values.Add(new DataPair(node.Name, provider.GetValue(nodePath)));
                }
            }
        }
    }
}
