/*
 * Runs once when a flow completes, showing the flow's end message to the user of the root context.
 * Run keeps the action for any action type other than Complete. On Complete it sends a message-box
 * client event or a pop-up notification to that user's account, or nothing for None, then asks to
 * be removed.
 */
using System.Text;

namespace TorveNor.Design.Flow
{
    public class ShowFlowEndedMessageExecutionAction : IFlowExecutionAction
    {
        public FlowEndedUIBehavior FlowEndedUIBehavior { get; set; }
        public string FlowName { get; set; }
        public string Message { get; set; }

        public ActionResult Run( ActionType typeOfAction )
        {
            if( typeOfAction != ActionType.Complete )
                return ActionResult.Keep;

            // Both sending branches address the account of the root user context, so a root user
            // with an account is required.
            switch( this.FlowEndedUIBehavior )
            {
                case FlowEndedUIBehavior.ShowMessage:
                    TorveNor.ServiceLayer.Services.ClientEvents.ClientEventsService.SendEvent(
                        TorveNor.ServiceLayer.Utilities.UserContextHolder.GetRootUserContext().GetAccount().AccountID,
                        "ShowMessageBoxEvent",
                        new ShowMessageBoxEvent()
                        {
                            Message = this.Message,
                            Title = this.FlowName
                        }
                    );
                    break;
                case FlowEndedUIBehavior.ShowNotification:
                    var notification = new TorveNor.ServiceLayer.Services.Notifications.NotificationMessage();
                    notification.Subject = this.FlowName;

                    var sb = new StringBuilder();
                    // The notification body is HTML with the message inside a span, and FlowName
                    // becomes the subject.
                    sb.Append("<html><body><p>");
                    sb.Append("<span>" + this.Message + "</span></body></html>");
                    notification.Text = sb.ToString();
                    notification.NotificationMessageType = TorveNor.ServiceLayer.Services.Notifications.NotificationMessageType.Information;

                    TorveNor.ServiceLayer.Services.Notifications.NotificationService.Instance.SendNotificationToAccount(
                        TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(),
                        TorveNor.ServiceLayer.Utilities.UserContextHolder.GetRootUserContext().GetAccount().AccountID,
                        TorveNor.ServiceLayer.Utilities.UserIdentifierType.AccountID, 
                        TorveNor.ServiceLayer.Services.Notifications.NotificationCommunicationType.PopUp,
                        notification
                    );
                    break;
                case FlowEndedUIBehavior.None:
                    break;
            }

            // Remove is returned for every behavior, including values with no case here, so the
            // action asks to be dropped after the first Complete.
            return ActionResult.Remove;
        }
    }
}
