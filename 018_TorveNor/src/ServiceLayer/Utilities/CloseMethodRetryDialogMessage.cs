/*
 * This message carries no data; creating an instance is the whole message.
 */
namespace TorveNor.ServiceLayer.Utilities
{
    public class CloseMethodRetryDialogMessage
    {
        public CloseMethodRetryDialogMessage()
        {
        }
    }
}
