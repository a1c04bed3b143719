using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// This step will run a rule table. Users may select a rule table to be run when this step is used
    /// This step is expected to be used by the favorites functionality.
    /// </summary>
    [Writable]
    [ValidationRules]
    [AutoRegisterStep("Run Rule Table", "Designer Entities", "Rules")]
    public sealed class RunRuleTableFlowStepForFavorites : RunRuleTableFlowStep, IStepWithDefaultEditor
    {
        public RunRuleTableFlowStepForFavorites()
            : base()
        {
        }

        /// <summary>
        /// The create editor takes no extra data.
        /// </summary>
        public DataPair[] GetDefaultEditorData()
        {
            return new DataPair[0];
        }

        /// <summary>
        /// The favorites entry always opens the create-truth-table editor, whatever is selected.
        /// </summary>
        public string DefaultEditorClass
        {
            get
            {
                return "Silverdark.Designers.Flows.Editors.CreateTruthTableDefaultEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
            }
        }
    }
}
