/*
 * The system web hooks: AssignmentCreated and AssignmentComplete.
 */
namespace TorveNor.Design.WebHooks
{
    public enum SystemWebHook
    {
        AssignmentCreated,
        AssignmentComplete
    }
}
