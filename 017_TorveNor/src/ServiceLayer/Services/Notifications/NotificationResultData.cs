/*
 * Holds one notification's display text, state flags and folder data as plain settable properties.
 * The empty constructor sets nothing, so the strings and IncludeTypes start null and the flags
 * start false.
 */
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System;

namespace TorveNor.ServiceLayer.Services.Notifications
{
    public class NotificationResultData
    {
        public NotificationResultData()
        {
        }

        public string DisplayText { get; set; }
        public bool IsEnabled { get; set; }
        public string NotificationID { get; set; }
        public bool IsNotifyToMe { get; set; }
        public bool CanEnableDisable { get; set; }
        public string EntityFolderID { get; set; }
        public string[] IncludeTypes { get; set; }
        public string Type { get; set; }
    }
}
