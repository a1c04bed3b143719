/*
 * Folder ids under which the two built-in assignment webhook triggers are stored.
 */
namespace TorveNor.Design.WebHooks
{
    public class WebHookConstants
    {
        public const string ASSIGNMENT_CREATED_WEBHOOK_ID = "ASSIGNMENT CREATED WEBHOOK ID";
        public const string ASSIGNMENT_COMPLETE_WEBHOOK_ID = "ASSIGNMENT COMPLETE WEBHOOK ID";
    }
}
