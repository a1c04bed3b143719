/*
 * The HTTP method for a web hook request: Post or Get.
 */
namespace TorveNor.Design.WebHooks
{
    public enum RequestType
    {
        Post,
        Get
    }
}
