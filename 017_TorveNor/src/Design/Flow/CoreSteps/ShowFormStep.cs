/*
 * Picks default editors for a form step depending on whether a form registration is set. With a
 * blank RegistrationId, the step offers editor classes and an elementType entry so the user can
 * create or pick a form. Once a registration exists, both editor names are empty.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using System;

namespace TorveNor.Design.Flow.CoreSteps
{
    [Writable]
    [AutoRegisterStep("Show Form", "Designer Entities", "Forms [Interaction]", "Default")]
    public class ShowFormStep : FormWrapperStep, IStepWithDefaultEditor, IStepWithDefaultHtmlEditor
    {
        public string DefaultEditorClass => string.IsNullOrWhiteSpace(this.RegistrationId)
            ? "Silverdark.Designers.Flows.Editors.PickFormDefaultEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"
            : string.Empty;

        /// <summary>
        /// Returns an empty array whether or not a registration is set.
        /// </summary>
        public DataPair[] GetDefaultEditorData()
        {
            return new DataPair[0]; 
        }

        public string DefaultHtmlEditorClass => !string.IsNullOrWhiteSpace(this.RegistrationId)
            ? string.Empty
            : "$DP.Designers.Flows.CreateOrPickEditor";

        public DataPair[] GetDefaultHtmlEditorData()
        {
            if(!string.IsNullOrWhiteSpace(this.RegistrationId))
                return new DataPair[0];

            // ElementType.Form.ToString() yields the enum member name "Form".
            return new DataPair[] { new DataPair("elementType", ElementType.Form.ToString()) };
        }
    }
}
