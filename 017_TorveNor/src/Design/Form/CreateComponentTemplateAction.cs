/*
 * Runs a "Save as Template" dialog that stores one component of an open form design as a reusable
 * toolbox template. GetValue hands the dialog a fresh input object, and SetValue then finds the
 * designer session and component, serializes the component and writes it under the chosen toolbox
 * category. Afterward it sends a toolbox notification event to that session.
 */
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Linq;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Design.Properties;
using System.Runtime.Serialization;
using NorbeTix.UI.Forms;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.ConfigurationStorage;

namespace TorveNor.Design.Form
{
    [DataContract]
    public sealed class CreateComponentTemplateAction : EditObjectAction
    {

        string formSessionId;
        string formComponentId;

        public CreateComponentTemplateAction(string formSessionId, string formComponentId)
            : base("Save as Template", "", "", "Save Component as Template")
        {
            this.formSessionId = formSessionId;
            this.formComponentId = formComponentId;
            this.OkActionName = "SAVE TEMPLATE";
            // With no cancel action name set, the dialog offers only the save action.
            this.CancelActionName = null;
        }

        protected override object GetValue(AbstractUserContext userContext)
        {
            return new CreateComponentTemplateActionObject();
        }
        protected override void SetValue(AbstractUserContext userContext, object value)
        {
            var editInfo = value as CreateComponentTemplateActionObject;
            // A missing input object, session or component ends the save without creating
            // anything.
            if(editInfo == null)
            {
                return;
            }

            FormDesignerInfo info = FormDesignerService.GetFormDesignerInfo(formSessionId);
            if(info == null)
            {
                return;
            }

            IFormComponent component = info.GetComponentById(formComponentId);
            if(component == null)
            {
                return;
            }

            byte[] _Data = ObjectGraphSerializer.Serialize(component);

            // The category path is joined with slashes and created under "COMPONENTS FOLDER", so
            // the default ["Templates"] becomes the subpath "Templates".
            string newTemplateFolderPath = FolderService.CreateSubPath(userContext, "COMPONENTS FOLDER", string.Join("/", editInfo.FolderPath));
            // The element type is parsed case-insensitively from the designer's type plus
            // "Element", so "Form" maps to FormElement; a name with no matching member makes
            // Enum.Parse throw.
            ConfigurationStorageService.Instance.CreateDesignerElementTemplate(userContext, newTemplateFolderPath, (ElementType)Enum.Parse(typeof(ElementType), info.ElementType.ToString() + "Element", true), string.Empty, editInfo.TemplateName, _Data);
            // After the template is stored, the session is notified so its toolbox can reflect the
            // new entry.
            ClientEventsService.SendEvent(formSessionId, new FormServiceToolboxNotification(formSessionId));
        }

        [ValidationRules]
        internal class CreateComponentTemplateActionObject
        {
            /// <summary>
            /// An empty template name or an empty category path is a fatal validation error.
            /// </summary>
            [DataMember, EmptyStringRule(BreakLevel.Fatal), PropertyClassification(10, "Template Name", "Settings")]
            public string TemplateName { get; set; }
            [ArrayEmptyRule(BreakLevel.Fatal), PropertyClassification(20, "Toolbox Category", "Settings")]
            public string[] FolderPath { get; set; } = new[] { "Templates" };
        }
    }
}
