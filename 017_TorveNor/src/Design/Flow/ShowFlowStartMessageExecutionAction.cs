/*
 * Shows a flow's start message once a set delay has passed since the flow started. Run returns
 * Keep until the current time reaches FlowStartTime plus Delay, whatever the action type. After
 * that it sends a message-box client event or an HTML pop-up notification to the root user's
 * account, and returns Remove.
 */
using TorveNor.Utilities;
using System;
using System.Text;

namespace TorveNor.Design.Flow
{
    public class ShowFlowStartMessageExecutionAction : IFlowExecutionAction
    {
        public DateTime FlowStartTime { get; set; }
        public TimeSpan Delay { get; set; }
        public string Message { get; set; }
        public FlowRunUIBehavior FlowStartUIBehavior { get; set; }
        public string FlowName { get; set; }

        public ActionResult Run(ActionType typeOfAction)
        {            
            // Example: with a 5-second Delay, every call within 5 seconds of FlowStartTime keeps
            // the action, and the first call at or after that mark shows the message; a zero Delay
            // shows it on the first call at or after the start time.
            if(DateUtilities.Now() < this.FlowStartTime.Add(Delay))
            {
                return ActionResult.Keep;
            }

            switch (FlowStartUIBehavior)
            {
                case FlowRunUIBehavior.ShowMessage:
                    TorveNor.ServiceLayer.Services.ClientEvents.ClientEventsService.SendEvent(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetRootUserContext().GetAccount().AccountID,
                        "ShowMessageBoxEvent",
                        new ShowMessageBoxEvent()
                        {
                            Message = Message,
                            Title = FlowName
                        });
                    break;
                case FlowRunUIBehavior.ShowNotification:
                    TorveNor.ServiceLayer.Services.Notifications.NotificationMessage toSend = new TorveNor.ServiceLayer.Services.Notifications.NotificationMessage();
                    toSend.Subject = FlowName;

                    var sb = new StringBuilder();
                    sb.Append("<html><body><p>");
                    sb.Append("<span>" + Message + "</span></body></html>");
                    toSend.Text = sb.ToString();
                    toSend.NotificationMessageType = TorveNor.ServiceLayer.Services.Notifications.NotificationMessageType.Information;

                    TorveNor.ServiceLayer.Services.Notifications.NotificationService.Instance.SendNotificationToAccount(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), TorveNor.ServiceLayer.Utilities.UserContextHolder.GetRootUserContext().GetAccount().AccountID,
                        TorveNor.ServiceLayer.Utilities.UserIdentifierType.AccountID, TorveNor.ServiceLayer.Services.Notifications.NotificationCommunicationType.PopUp, toSend);
                    break;
            }

            // Any behavior value without a case here shows nothing but still returns Remove.
            return ActionResult.Remove;
        }
    }
}
