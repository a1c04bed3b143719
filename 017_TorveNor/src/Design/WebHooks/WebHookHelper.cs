/*
 * Looks up webhook triggers, which are stored as the ExtensionData of folders whose folder id is
 * the trigger id. GetSystemTrigger maps the two SystemWebHook values to their fixed ids and calls
 * GetTrigger without throwError, so it can return null.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.WebHooks;
using System;

namespace TorveNor.Design.WebHooks
{
    public static class WebHookHelper
    {
        internal static readonly Log Log = new Log(typeof(WebHookHelper));

        public static WebHookTrigger GetSystemTrigger(SystemWebHook systemWebHook)
        {
            string triggerId;
            switch (systemWebHook)
            {
                case SystemWebHook.AssignmentCreated:
                    triggerId = WebHookConstants.ASSIGNMENT_CREATED_WEBHOOK_ID;
                    break;
                case SystemWebHook.AssignmentComplete:
                    triggerId = WebHookConstants.ASSIGNMENT_COMPLETE_WEBHOOK_ID;
                    break;
                default:
                    // Any other enum value throws rather than returning null.
                    throw new LoggedException(string.Format("Unknown system webhook {0}", systemWebHook));
            }

            return GetTrigger(triggerId);
        }
        /// <summary>
        /// A null or empty id throws ArgumentNullException. A missing folder, or extension data of
        /// another type, yields null, or a LoggedException when throwError is set.
        /// </summary>
        public static WebHookTrigger GetTrigger(String triggerId, bool throwError = false)
        {
            if (string.IsNullOrEmpty(triggerId))
                throw new ArgumentNullException("triggerId");

            WebHookTrigger webHook = null;

            var triggerFolder = new ORM<Folder>().Fetch(triggerId);
            var webHookTrigger = triggerFolder?.ExtensionData as WebHookTrigger;

            if (webHookTrigger != null)
                webHook = webHookTrigger;

            if (webHook == null && throwError)
                throw new LoggedException("WebHook Trigger is not found by id: " + triggerId);

            return webHook;
        }
    }
}
