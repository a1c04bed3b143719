using System.Runtime.Serialization;
using TorveNor.Design.Flow.Service.Edit.DataDefinitions;

namespace TorveNor.Design.Flow.Service.Edit
{
    /// <summary>
    /// What the data definition editor shows for the selected definition: the definition itself
    /// (name, type, list flag and inline value mapping) and the editing context of its other
    /// attributes.
    /// </summary>
    [DataContract]
    public class EditDataDefinitionContext
    {
        public EditDataDefinitionContext()
        {
        }

        public EditDataDefinitionContext(DataDefinitionContext context)
        {
            this.DataDefinition = context.GetDataDefinition();
            this.AdditionalEditContextId = context.GetAdditionalEditContext();
        }

        [DataMember]
        public DataDefinitionForEdit DataDefinition { get; set; }

        [DataMember]
        public string AdditionalEditContextId { get; set; }
    }
}
