using System.Diagnostics.CodeAnalysis;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using System.Xml.Serialization;

namespace NorbeTix.UI.Forms
{
    /// <summary>
    /// Links a form instance to a flow step along with its outcomes, visible inputs and mappings.
    /// </summary>
    public class FormDataFlow
    {
        public string FlowStepID { get; set; }
        public ISilverForm FormInstance { get; set; }

        public string[] FormOutcomeScenarioNames { get; set; }
        public DataRetrievalRecord[] VisibleFormInputs { get; set; }

        /// <summary>
        /// Contains the mapping information that defines which of the outcome paths will invoke the FormStepDef
        /// </summary>
        public PathMappingDataPair[] DataInputMappings { get; set; }
    }
}
