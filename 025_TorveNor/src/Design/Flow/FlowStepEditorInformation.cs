using System;
using System.Runtime.Serialization;

using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This class is an extension of the base class to include flow step specific information
    /// </summary>
    [DataContract]
    [KnownType(typeof(ElementRegistrationEditorInformation))]
    [KnownType(typeof(TorveNor.Design.Flow.Service.Edit.OpenUrlEditorInformation))]
    [KnownType(typeof(FlowStepMappingEditorInformation))]
    public class FlowStepEditorInformation : EditorInformation
    {
        [DataMember]
        public string FlowSessionId { get; set; }

        /// <summary>
        /// The ID of the Flow 
        /// </summary>
        [DataMember]
        public string FlowId { get; set; }
        [DataMember]
        public string FlowStepId { get; set; }
        [DataMember]
        public Boolean IsFlow { get; set; }

        public FlowStepEditorInformation()
        {
            // New instances describe a workflow by default; callers set IsFlow false for other
            // editors.
            this.IsFlow = true;
        }
    }

    /// <summary>
    /// This class is an extension of the base class to include flow step specific information
    /// </summary>
    [DataContract]
    public class FlowStepMappingEditorInformation : FlowStepEditorInformation
    {

        /// <summary>
        /// ForInput tells whether the mapping being edited is on the input side.
        /// </summary>
        [DataMember]
        public string FlowStepName { get; set; }
        [DataMember]
        public bool ForInput { get; set; }

        public FlowStepMappingEditorInformation()
        {            
        }
    }
}
