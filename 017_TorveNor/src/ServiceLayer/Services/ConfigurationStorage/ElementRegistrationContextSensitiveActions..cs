/*
 * Defines a serializable event that names a context and one changed property, plus three actions
 * on a CellsMerge element registration. Each action passes its display name, description, a third
 * value and the registration ID to RegistrationElementAction. It then sets
 * SilverLightActionHandler to the type name resolved for a named client handler.
 */
using System;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions.Handlers;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    [DataContract]
    public sealed class ElementContextInfoEvent : IPlatformEvent
    {
        /// <summary>
        /// Both values are settable DataMember properties, so they are carried with the event when
        /// it is serialized.
        /// </summary>
        public ElementContextInfoEvent(String contextId, String changedPropertyName)
        {
            ContextId = contextId;
            ChangedPropertyName = changedPropertyName;
        }

        [DataMember]
        public String ContextId { get; set; }

        [DataMember]
        public String ChangedPropertyName { get; set; }
    }

    [DataContract]
    public sealed class EditCellsMergeAction : RegistrationElementAction
    {
        public EditCellsMergeAction(String elementRegistrationId) 
            : base("Edit CellsMerge", "Edits the CellsMerge", null, elementRegistrationId)
        {
            // Editing reuses the text-merge edit handler instead of a CellsMerge-specific one.
            this.SilverLightActionHandler =
                SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName(
                     "EditTextMergeActionHandler");
        }
    }

    [DataContract]
	public class PreviewCellsMergeAction : RegistrationElementAction
    {
        public PreviewCellsMergeAction(String elementRegistrationId) 
            : base("Preview", "Previews the CellsMerge", "Preview", elementRegistrationId)
        {
            this.SilverLightActionHandler =
                SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName(
                     "PreviewCellsMergeActionHandler");
        }
	}

    [DataContract]
    public sealed class PreviewCellsMergeAsHTMLAction : RegistrationElementAction
	{
        public PreviewCellsMergeAsHTMLAction(String elementRegistrationId) 
            : base("Preview As HTML", "Previews CellsMerge as HTML", "Preview", elementRegistrationId)
        {
            // Both preview actions resolve to the same PreviewCellsMergeActionHandler; they differ
            // only in name, description and class.
            this.SilverLightActionHandler =
                SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName(
                     "PreviewCellsMergeActionHandler");
        }
	}
}
