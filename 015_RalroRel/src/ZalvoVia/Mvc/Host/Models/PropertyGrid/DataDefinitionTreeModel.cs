using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using ZalvoVia.Mvc.Host.Models.Tree;

namespace ZalvoVia.Mvc.Host.Models.PropertyGrid
{
    /// <summary>
    /// Children of a data definition node: one node per data description the flow edit session
    /// offers at dataPath (an empty path gives the flow's top-level data), readable or writable as
    /// descriptionType says. A description with sub elements of that kind becomes an expandable
    /// DataDefinitionNodeModel at the path "dataPath.Name", the others leaf nodes. The descriptions
    /// are read from the flow edit service on the first read of Nodes, with the current user's
    /// context.
    /// </summary>
    public sealed class DataDefinitionTreeModel : IHtmlTreeModel
    {
        private readonly string sessionId;
        private readonly string dataPath;
        private readonly DataDescriptionType descriptionType;
        private IHtmlNodeModel[] nodes;

        public DataDefinitionTreeModel(string sessionId, string dataPath, DataDescriptionType descriptionType)
        {
            this.sessionId = sessionId;
            this.dataPath = dataPath;
            this.descriptionType = descriptionType;
        }

        public IHtmlNodeModel[] Nodes
        {
            get
            {
                if (nodes == null)
                {
                    DataDescription[] data = FlowEditService.Instance.GetFlowDataDescriptions(UserContextHolder.GetCurrent(), sessionId, dataPath, descriptionType) ?? new DataDescription[0];
                    nodes = data.Where(d => d != null).Select(d =>
                    {
                        string childPath = string.IsNullOrEmpty(dataPath) ? d.Name : dataPath + "." + d.Name;
                        bool hasSubElements = descriptionType == DataDescriptionType.Write ? d.HasWritableSubElements : d.HasReadableSubElements;
                        return hasSubElements
                            ? (IHtmlNodeModel)new DataDefinitionNodeModel(d, sessionId, childPath, descriptionType)
                            : new DataDefinitionLeafNodeModel(d, childPath);
                    }).ToArray();
                }
                return nodes;
            }
        }
    }
}
