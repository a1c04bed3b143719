/*
 * Sets up the action that creates a notification flow. It passes the base class fixed labels, the
 * given folder id and a callback that builds the flow. The callback uses a default template when
 * none is set. It then has the configuration storage service create the flow in the notification
 * flow folder for the current user, and returns the new element id.
 */
using TorveNor;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Data.DataTypes;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Notifications
{
    [DataContract]
    public class CreateNotificationFlowAction : SimpleCreateFlowAction
    {
        private const string NOTIFICATION_FLOW_FOLDER = "NOTIFICATION FLOWS";
        private const string NOFIFICATION_TEMPLATE_ID = "f2aaf70b-fc1b-4021-946b-b32879863a7e";

        public CreateNotificationFlowAction(string folderId, string templateId) : base(
            "Create Notification Flow",
            "Creates a new notification flow",
            null,
            "Create Notification Flow",
            folderId,
            (elementInfo) =>
            {
                if (string.IsNullOrEmpty(elementInfo.TemplateId))
                {
                    elementInfo.TemplateId = NOFIFICATION_TEMPLATE_ID;
                }
                var elementId = ConfigurationStorageService.Instance.CreateFlowFromTemplate(UserContextHolder.GetCurrent(), NOTIFICATION_FLOW_FOLDER, elementInfo.Name, elementInfo.TemplateId);
                return elementId;
            },
            "Notification Flow")
        {
            // The callback reads elementInfo.TemplateId and not this preset value, falling back to
            // the default template only when that field is null or empty.
            this.PreSelectedTemplateId = templateId;
        }
    }
}
