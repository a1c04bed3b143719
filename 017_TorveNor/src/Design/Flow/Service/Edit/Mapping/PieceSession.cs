/*
 * Collects what one mapping edit needs: the selected piece, the input name and the expected data
 * description are read from a provider node's editor configuration, while the mapping context,
 * path and editing context id are kept as passed in. SequentialEditSession later reads these
 * values to build the sequence it sends out.
 */
namespace TorveNor.Design.Flow.Service.Edit.Mapping
{
    using Data;
    using TorveNor.Design.Flow.Mapping;
    using TorveNor.Design.Flow.Mapping.SelectValue;
    using ServiceLayer.Services.ContextData;
    using System.Linq;

    public class PieceSession
    {
        public PieceSession(MappingContext mappingContext, Properties.ContextProviderNode providerNode, string[] path, string editingContextId)
        {
            // Each value is found by its configuration name, and the 'as' cast leaves the property
            // null when the stored value has another type.
            var root = providerNode.EditorConfigurationValues.FirstOrDefault(item => item.Name == "piece").OutputValue as SelectValuePiece;
            var inputDataName = providerNode.EditorConfigurationValues.FirstOrDefault(item => item.Name == "inputDataName").OutputValue as string;
            var dataDescription = providerNode.EditorConfigurationValues.FirstOrDefault(item => item.Name == "dataDescription").OutputValue as DataDescription;
            Root = root;
            InputName = inputDataName;
            Path = path;
            EditingContextId = editingContextId;
            MappingContext = mappingContext;
            ExpectedDataDescription = dataDescription;
        }
        public MappingContext MappingContext { get; set; }

        public SelectValuePiece Root { get; set; }

        public string InputName { get; set; }

        public string[] Path { get; set; }

        public string EditingContextId { get; set; }

        public DataDescription ExpectedDataDescription { get; set; }
    }
}
