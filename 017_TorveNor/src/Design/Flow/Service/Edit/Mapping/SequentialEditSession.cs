/*
 * Builds a serializable snapshot of an edit session from a PieceSession. The input data is
 * resolved from the mapping context, and a SequenceBuilder over the root piece turns it into DTOs
 * for the current selection and for the sub-items that may follow it. The other fields copy the
 * piece session's input name, expected type name and ids.
 */
namespace TorveNor.Design.Flow.Service.Edit.Mapping
{
    using Data;
    using TorveNor.Design.Flow.Mapping;
    using TorveNor.Design.Flow.Mapping.SelectValue;
    using ServiceLayer.Services.ContextData;
    using System.Linq;
    using System.Runtime.Serialization;

    [DataContract]
    public class SequentialEditSession
    {
        public SequentialEditSession(PieceSession item, string sessionId)
        {
            var mappingContext = item.MappingContext;
            FlowStateData stateData = ResolveDataUtility.GetInputData(mappingContext);
            // One builder and one state data value feed both calls, so Sequence and NextItems
            // describe the same selection.
            SequenceBuilder builder = new SequenceBuilder(item.Root, item.MappingContext);
            Sequence = builder.ToDtos(item.ExpectedDataDescription, stateData).ToArray();
            NextItems = builder.GetLastSubItems(item.ExpectedDataDescription, stateData);

            SessionId = sessionId;
            // A null root gives an empty SelectedPath rather than null.
            SelectedPath = item.Root?.ToString() ?? "";
            ForInput = item.InputName;
            ExpectedInputType = item.ExpectedDataDescription.FormattedTypeName;
            PropertyGridSessionId = item.EditingContextId;
            IsEditableAsString = SequenceBuilder.IsEditableAsString(item.Root);
        }
        [DataMember]
        public string SessionId { get; set; }
        [DataMember]
        public string PropertyGridSessionId { get; set; }
        [DataMember]
        public SelectValuePieceDto[] Sequence { get; set; }
        [DataMember]
        public SubProperty[] NextItems { get; set; }
        [DataMember]
        public string SelectedPath { get; set; }
        [DataMember]
        public string ForInput { get; set; }
        [DataMember]
        public string ExpectedInputType { get; set; }
        [DataMember]
        public bool IsEditableAsString { get; set; }
    }
}
