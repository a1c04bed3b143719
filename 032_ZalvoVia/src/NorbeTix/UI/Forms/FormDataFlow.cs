using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using NorbeTix.UI.Core.FormDesignerModel;

namespace NorbeTix.UI.Forms
{
    /// <summary>
    /// Form data-flow configuration: names the flow to run, maps form data into its inputs and its
    /// outputs back into form data, and sets when it triggers and how it auto-runs. The settings
    /// themselves are those of every form data flow (BaseFormDataFlow); this class adds the form
    /// rule contract and the run-time links to the form.
    /// </summary>
    [WritableAttribute]
    [ValidationRulesAttribute]
    [CategoryClassification(0, "Flow Data")]
    [CategoryClassification(1, "Flow Excecution")]
    [CategoryClassification(3, "Advanced")]
    public class FormDataFlow : BaseFormDataFlow, IFormRule, TorveNor.Design.ConfigurationStorage.IWritable
    {
        public void Read(TorveNor.Design.ConfigurationStorage.ReadStream stream)
        {
            // Settings stored before Id was persisted have no "Id"; clearing it makes the getter
            // derive a key from the flow name and flow id.
            if (!stream.ContainsValue("Id"))
            {
                // Set the ID to null. This will force Id to recompute based on existing params.
                Id = null;
            }
        }

        public void Save(TorveNor.Design.ConfigurationStorage.WriteStream stream)
        {
        }

        public string FlowStepID { get; set; }

        public ISilverForm FormInstance { get; set; }

        public string[] FormOutcomeScenarioNames { get; set; }
    }
}
