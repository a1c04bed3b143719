using System.Runtime.Serialization;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.Service.Edit
{
    /// <summary>
    /// One declared input data definition as the editor shows it: its name, type and list flag,
    /// and the inline mapping that gives its value.
    /// </summary>
    [DataContract]
    public class DataDefinitionForEdit
    {
        public DataDefinitionForEdit()
        {
        }

        public DataDefinitionForEdit(PlaceholderData data, InlineMapping inlineMapping)
        {
            this.DataName = data.DataName;
            this.DataType = data.DataType;
            this.IsArray = data.IsArray;
            this.CanBeNull = data.CanBeNull;
            this.InlineMapping = inlineMapping;
        }

        [DataMember]
        public string DataName { get; set; }

        [DataMember]
        public DecisionsType DataType { get; set; }

        [DataMember]
        public bool IsArray { get; set; }

        [DataMember]
        public bool CanBeNull { get; set; }

        [DataMember]
        public InlineMapping InlineMapping { get; set; }
    }
}
