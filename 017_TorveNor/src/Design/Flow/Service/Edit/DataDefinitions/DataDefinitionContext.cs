/*
 * Serializable data contract that carries a mapping context, an array editing context, an item
 * context id and an edit-inputs value together as one object.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Flow.Service.Edit.DataDefinitions;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.Service.Edit.DataDefinitions
{
    [DataContract]
    public class DataDefinitionContext
    {
        public DataDefinitionContext() { }

        [DataMember]
        public MappingContext MappingContext { get; set; }

        [DataMember]
        public ArrayEditingContext EditingContext { get; set; }

        [DataMember]
        public string ItemContextId { get; set; }

        [DataMember]
        public EditInputsType EditInputs { get; set; }
    }
}
